/*
 * Passes clicks on a UI element to a Lua function, with the click point converted to coordinates
 * relative to the element. bind must be called first, and clicks are ignored until a function is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using LuaInterface;

public class UIClicker : MonoBehaviour, IPointerClickHandler
{
    private RectTransform rt;
    private float screenDesignWidth;
    private float screenDesignHeight;
    private float screenRuntimeWidth;
    private float screenRuntimeHeight;
    private LuaTable luaTable;
    private LuaFunction luaOnClick;

    public void Awake()
    {
        rt = GetComponent<RectTransform>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (luaOnClick != null)
        {
            // Each axis is scaled from screen pixels to runtime UI units, then shifted by half the
            // gap between design and runtime sizes and by the anchored position. For example,
            // runtime width 720 on a 1080-pixel screen maps mouse x 540 to 360.
            float ratioScreen2Runtime = screenRuntimeWidth / Screen.width;

            float xScreen = Input.mousePosition.x * ratioScreen2Runtime;

            float ratioScreen2RuntimeY = screenRuntimeHeight / Screen.height;

            float yScreen = Input.mousePosition.y * ratioScreen2RuntimeY;

            float offsetX = (screenDesignWidth - screenRuntimeWidth) / 2;

            float offsetY = (screenDesignHeight - screenRuntimeHeight) / 2;

            int x = (int)(xScreen + offsetX - rt.anchoredPosition.x);
            int y = (int)(yScreen + offsetY - rt.anchoredPosition.y);

            luaOnClick.Call(luaTable, x, y);
        }
    }

    public void bind(float _screenDesignWidth, float _screenDesignHeight, float _screenRuntimeWidth, float _screenRuntimeHeight, LuaTable table, LuaFunction onClick)
    {
        screenDesignWidth = _screenDesignWidth;
        screenDesignHeight = _screenDesignHeight;
        screenRuntimeWidth = _screenRuntimeWidth;
        screenRuntimeHeight = _screenRuntimeHeight;
        luaTable = table;
        luaOnClick = onClick;
    }
}
