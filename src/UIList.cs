/*
 * Keeps a scrollable grid or row of data elements and gives scene objects only to those that
 * overlap the visible view, recycling objects through a stack of hidden copies of a template
 * child. Adding, removing or clearing only marks the layout dirty. refresh then lays out every
 * element's rectangle and the content size, swaps objects in and out by overlap with the viewport,
 * and renames and reorders the shown ones. Lua callbacks set through bind or setProxy receive the
 * bound table, the element and its argument when an element is shown, hidden or refreshed. The
 * scroll listener calls refresh by itself once enough scrolling has built up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LuaInterface;

public class UIList : MonoBehaviour {
	
	/// <summary>
	/// One data entry: arg is the caller's value, rect is its layout box in content space with y
	/// growing downward, and go is the recycled object while the element is visible, null
	/// otherwise.
	/// </summary>
	public class Element {
		public GameObject go;
		public Rect rect;
		public object arg;
	}

	/// <summary>
	/// Vertical types fill rows across the view width and wrap downward. Horizontal types put all
	/// elements in one row at the top, centre or bottom and scroll sideways.
	/// </summary>
	public enum Type {
		VerticalLeft,
		VerticalRight,
		HorizontalTop,
		HorizontalCenter,
		HorizontalBottom,
	}

	public Type type;
	public RectOffset padding;
	public Vector2 spacing;
	/// <summary>
	/// Start adds this many placeholder elements with a null argument to preview the layout, and
	/// bind throws while it is above zero.
	/// </summary>
	public int debugs;
	private Stack<GameObject> caches = new Stack<GameObject>();
	private List<Element> elements = new List<Element>();
	private Queue<Element> showQueue = new Queue<Element>();
	private Queue<Element> hideQueue = new Queue<Element>();

	private RectTransform view;
	private RectTransform content;
	private RectTransform prefab;
	private ScrollRect scroller;
	
	private float scrolls; // scroll delta, skip refresh when too small
	private Vector2 scrollPos; // last reported scroll position
	private float vw, vh; // view width, height
	private float w, h; // item width, height
	private int xCapacity; // x count of content
	private int yCapacity; // y count of content
	private bool resized; // resize content before reposition while any item add or remove or clear

	private LuaTable luaTable;
	private LuaFunction luaOnShow;
	private LuaFunction luaOnHide;
	private LuaFunction luaOnRefresh;

	private void Awake() {
		// The ScrollRect may sit on this object or on its first child; the view's first child is
		// the content, and the content's first child is the item template.
		if (GetComponent<ScrollRect>() != null) {
			view = GetComponent<RectTransform>();
			scroller = GetComponent<ScrollRect>();
		} else {
			view = transform.GetChild(0).GetComponent<RectTransform>();
			scroller = transform.GetChild(0).GetComponent<ScrollRect>();
		}
		content = view.GetChild(0).GetComponent<RectTransform>();
		content.anchorMin = new Vector2(0, 1);
		content.anchorMax = new Vector2(0, 1);
		content.pivot = new Vector2(0, 1);
		prefab = content.GetChild(0).GetComponent<RectTransform>();
		prefab.gameObject.SetActive(false);
		prefab.anchorMin = new Vector2(0, 1);
		prefab.anchorMax = new Vector2(0, 1);
		prefab.pivot = new Vector2(0, 1);

		var vertical = (type == Type.VerticalLeft || type == Type.VerticalRight);
		// config scroller
		scroller.content = content;
		scroller.viewport = view;
		scroller.vertical = vertical;
		scroller.horizontal = !vertical;
		scroller.onValueChanged.AddListener((Vector2 pos) => {
			scrolls += (pos - scrollPos).magnitude;
			scrollPos = pos;
			// Moves of the normalised position must add up to 0.1 before a refresh, so small scroll
			// moves don't relayout every frame.
			if (scrolls >= 0.1f) {
				scrolls = 0;
				refresh();
			}
		});

		vw = view.rect.width;
		vh = view.rect.height;
		w = prefab.rect.width;
		h = prefab.rect.height;
		// Counts how many items fit across and down, where n items need n*w + (n-1)*spacing.
		// Example: view width 500, padding 10 on each side, spacing 10 and item width 110 give
		// floor(490 / 120) = 4.
		xCapacity = (int)Mathf.Floor((vw - padding.left - padding.right + spacing.x) / (spacing.x + w));
		yCapacity = (int)Mathf.Floor((vh - padding.top - padding.bottom + spacing.y) / (spacing.y + h));
		if (xCapacity == 0 || yCapacity == 0) {
			throw new System.Exception("Prefab of element/item is too small to layout int UIList");
		}
	}

	private void Start() {
		if (debugs > 0) {
			for (int i = 0; i != debugs; ++i) {
				add(null); 
			}
			refresh();
		}
	}

	private void pushCache(GameObject cache) {
		cache.SetActive(false);
		cache.name = "_element";
		caches.Push(cache);
	}

	private GameObject popCache() {
		var go = (caches.Count > 0) ? caches.Pop() : Instantiate(prefab.gameObject);
		go.transform.SetParent(content, false);
		go.SetActive(true);
		return go;
	}

	private void resize() {
		if (!resized) {
			return;
		}

		switch (type) {
		case Type.VerticalLeft:
			if (xCapacity > 0) {
				var x = padding.left;
				var y = padding.top;
				foreach (var element in elements) {
					// Wraps when the next item would cross the right padding. With the numbers
					// above, items sit at x 10, 130, 250 and 370, and x 490 wraps because 490 +
					// 110 + 10 > 500.
					if (x + w + padding.right > vw) {
						x = padding.left;
						y = y + spacing.y + h;
					}
					element.rect = new Rect(x, y, w, h);
					x = x + w + spacing.x;
				}
				content.sizeDelta = new Vector2(vw, y + h + padding.bottom);
			}
			break;
		case Type.VerticalRight:
			if (xCapacity > 0) {
				var x = vw - padding.right - w;
				var y = padding.top;
				foreach (var element in elements) {
					if (x - padding.left < 0) {
						x = vw - padding.right - w;
						y = y + spacing.y + h;
					}
					element.rect = new Rect(x, y, w, h);
					x = x - w - spacing.x;
				}
				content.sizeDelta = new Vector2(vw, y + h + padding.bottom);
			}
			break;
		case Type.HorizontalTop:
			if (yCapacity > 0) {
				var x = padding.left;
				var y = padding.top;
				foreach (var element in elements) {
					element.rect = new Rect(x, y, w, h);
					x = x + spacing.x + w;
				}
				// After the loop x is one step past the last item, so the trailing spacing is
				// taken back before the right padding is added.
				content.sizeDelta = new Vector2(x - spacing.x + padding.right, vh);
			}
			break;
		case Type.HorizontalBottom:
			if (yCapacity > 0) {
				var x = padding.left;
				var y = vh - padding.bottom - h;
				foreach (var element in elements) {
					element.rect = new Rect(x, y, w, h);
					x = x + spacing.x + w;
				}
				content.sizeDelta = new Vector2(x - spacing.x + padding.right, vh);
			}
			break;
		case Type.HorizontalCenter:
			if (yCapacity > 0) {
				var x = padding.left;
				var y = vh / 2 - h / 2;
				foreach (var element in elements) {
					element.rect = new Rect(x, y, w, h);
					x = x + spacing.x + w;
				}
				content.sizeDelta = new Vector2(x - spacing.x + padding.right , vh);
			}
			break;
		default:
			break;
		}
	}

	private void reposition() {
		// Visible area in content space: scrolling right makes the content's x negative and
		// scrolling down makes its y positive, which matches the downward y of the element
		// rectangles.
		var rect = new Rect(-content.anchoredPosition.x, content.anchoredPosition.y, vw, vh);
		foreach (var element in elements) {
			if (rect.Overlaps(element.rect)) {
				if (element.go == null) {
					showQueue.Enqueue(element);
				} else {
					element.go.GetComponent<RectTransform>().anchoredPosition = new Vector2(element.rect.x, -element.rect.y);
				}
			} else {
				if (element.go != null) {
					hideQueue.Enqueue(element);
				}
			}
		}

		// Hiding runs before showing so that released objects are back in the cache and can be
		// reused for elements that just came into view.
		foreach (var element in hideQueue) {
			if (luaOnHide != null) {
				luaOnHide.Call<LuaTable, Element, object>(luaTable, element, element.arg);
			}
			pushCache(element.go);
			element.go = null;
		}

		foreach (var element in showQueue) {
			element.go = popCache();
			element.go.GetComponent<RectTransform>().anchoredPosition = new Vector2(element.rect.x, -element.rect.y);
			if (luaOnShow != null) {
				luaOnShow.Call<LuaTable, Element, object>(luaTable, element, element.arg);
			}
		}
		showQueue.Clear();
		hideQueue.Clear();
	}

	/// <summary>
	/// Names each shown object after its element index and moves it to the end of the sibling list
	/// in element order, so hierarchy order follows list order.
	/// </summary>
	private void review() {
		for (var i = 0; i != elements.Count; ++i) {
			var element = elements[i];
			if (element.go != null) {
				element.go.name = "element" + i;
				element.go.transform.SetAsLastSibling();
				if (luaOnRefresh != null) {
					luaOnRefresh.Call<LuaTable, Element, object>(luaTable, element, element.arg);
				}
			}
		}
	}

	public void clear() {
		foreach (var element in elements) {
			if (element.go != null) {
				if (luaOnHide != null) {
					luaOnHide.Call<LuaTable, Element, object>(luaTable, element, element.arg);
				}
				pushCache(element.go);
			}
		}
		elements.Clear();
		resized = true;
	}

	/// <summary>
	/// Order matters: reposition reads the rectangles that resize writes, and review sees only the
	/// objects that reposition has assigned.
	/// </summary>
	public void refresh() {
		resize();
		reposition();
		review();
	}

	public Element add(object arg) {
		return add(arg, false);
	}

	/// <summary>
	/// The new element gets no object until a refresh finds it inside the view, so many adds can
	/// share one refresh.
	/// </summary>
	public Element add(object arg, bool redraw) {
		Element element = new Element();
		element.go = null;
		element.arg = arg;
		elements.Add(element);
		resized = true;
		if (redraw) {
			refresh();
		}
		return element;
	}

	public Element remove(int index) {
		return remove(index, false);
	}
	public Element remove(int index, bool redraw) {
		Element element = elements[index];
		if (element.go != null) {
			if (luaOnHide != null) {
				luaOnHide.Call<LuaTable, Element, object>(luaTable, element, element.arg);
			}
			pushCache(element.go);
		}
		elements.RemoveAt(index);
		resized = true;
		if (redraw) {
			refresh();
		}
		return element;
	}

	public void reset() {
		content.anchoredPosition = Vector2.zero;
	}

	public void offset(float x, float y) {
		content.anchoredPosition += new Vector2(x, y);
	}

	public void bind(LuaTable table, LuaFunction onShow) {
		bind(table, onShow, null, null);
	}

	public void bind(LuaTable table, LuaFunction onShow, LuaFunction onHide) {
		bind(table, onShow, onHide, null);
	}

	public void bind(LuaTable table, LuaFunction onShow, LuaFunction onHide, LuaFunction onRefresh) {
		if (debugs > 0) {
			throw new System.Exception("UIList can't be initilized with debugsize != 0");
		}
		luaTable = table;
		luaOnShow = onShow;
		luaOnHide = onHide;
		luaOnRefresh = onRefresh;
	}

	/// <summary>
	/// Picks the callback by name and always replaces the bound table, even when the name matches
	/// no case.
	/// </summary>
	public void setProxy(LuaTable table, string name, LuaFunction func) {
		luaTable = table;
		switch (name) {
		case "onItemShow":
			luaOnShow = func;
			break;
		case "onItemHide":
			luaOnHide = func;
			break;
		case "onItemRefresh":
			luaOnRefresh = func;
			break;
		default:
			break;
		}
	}

	public void addItem(object arg) {
		add(arg);
	}

	public void addItem(object arg, bool redraw) {
		add(arg, redraw);
	}
}
