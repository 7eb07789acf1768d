/*
 * Connects a native SDK component to Lua game code in both directions. SDKManager.bind must run
 * first: it attaches a CQuickSDK component to GameData.root, keeps the Lua table that handles
 * results, and creates a "SDKReceiver" object carrying an SDKReceiver component. Game requests go
 * through SDKManager to the ISDK, with a null Data replaced by Data.empty. Results come back as
 * strings to SDKReceiver, which deserializes them and passes them to GameData.sdkManager. Its
 * callback then calls the Lua function of the same name. Config holds settings returned by
 * getConfig.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using LuaInterface;
using DG.Tweening;
using DG.Tweening.Core.Easing;

namespace sdk
{
    public class SDKManager
    {
        private ISDK sdk;
        private LuaTable luaReceiver;
        private GameObject sdkReceiverNode;
        private SDKReceiver sdkReceiver;
        /// <summary>
        /// Every other member reads the fields set here, so calling any of them before bind throws
        /// a NullReferenceException.
        /// </summary>
        public void bind(LuaTable _luaReceiver)
            {
            sdk = GameData.root.gameObject.AddComponent<CQuickSDK>();
            this.luaReceiver = _luaReceiver;
            this.sdkReceiverNode = new GameObject("SDKReceiver");
            this.sdkReceiver = this.sdkReceiverNode.AddComponent<SDKReceiver>();
         }
        #region SDK接口
        public Config getConfig()
        {
            return sdk.getConfig();
        }

        /// <summary>
        /// Each request forwards to the matching ISDK method, so the SDK never receives a null
        /// Data.
        /// </summary>
        public void init(Data data = null)
        {
            sdk.init(data == null ? Data.empty : data);
        }

        public void login(Data data = null)
        {
            sdk.login(data == null ? Data.empty : data);
        }

        public void logout(Data data = null)
        {
            sdk.logout(data == null ? Data.empty : data);
        }

        public void pay(Data data = null)
        {
            sdk.pay(data == null ? Data.empty : data);
        }

        public void create(Data data = null)
        {
            sdk.create(data == null ? Data.empty : data);
        }

        public void upgrade(Data data = null)
        {
            sdk.upgrade(data == null ? Data.empty : data);
        }

        public void enter(Data data = null)
        {
            sdk.enter(data == null ? Data.empty : data);
        }

        public void exit(Data data = null)
        {
            sdk.exit(data == null ? Data.empty : data);
        }
        #endregion 

        #region SDK回调

        /// <summary>
        /// The Lua handler is found by enum member name, so Event.onPaySuccess calls the Lua
        /// function onPaySuccess. Renaming a member stops its handler being called.
        /// </summary>
        public void callback(Event e, Data data = null)
		{
			Debug.Log ("callback*************************" + Enum.GetName(typeof(Event), e));
            callback(Enum.GetName(typeof(Event), e), data == null ? Data.empty : data);
        }

        public void callback(string name, Data data = null)
        {
            LuaFunction func = luaReceiver.GetLuaFunction(name);
            Debug.Log("callback*****************" + name);
            if (func != null)
            {
                // The table is passed first so a Lua function defined with a colon receives it as
                // self.
                func.Call(luaReceiver, data == null ? Data.empty : data);
            }
            else
            {
				// A missing handler is only logged, and the event is dropped without throwing.
				Logger.logError("error in sdk : undealed sdk callback " + name);
            }
        }
       
        #endregion
    }

    /// <summary>
    /// Each method takes one string, deserializes it with Data.deserialize and raises the Event of
    /// the same name. It relies on GameData.sdkManager being the manager that was bound.
    /// </summary>
    public class SDKReceiver : MonoBehaviour
    {
        public void onInitSuccess(string args)
        {
			GameData.sdkManager.callback (Event.onInitSuccess, Data.deserialize (args));
        }

        public void onInitFailed(string args)
        {
			GameData.sdkManager.callback (Event.onInitFailed, Data.deserialize (args));
        }

        public void onLoginSuccess(string args)
        {
			GameData.sdkManager.callback (Event.onLoginSuccess, Data.deserialize (args));
        }

        public void onLoginFailed(string args)
        {
			GameData.sdkManager.callback (Event.onLoginFailed, Data.deserialize (args));
        }

        public void onLogout(string args)
        {
			GameData.sdkManager.callback (Event.onLogout, Data.deserialize (args));
        }

        public void onSwitchAccount(string args)
        {
			GameData.sdkManager.callback (Event.onSwitchAccount, Data.deserialize (args));
        }

        public void onPaySuccess(string args)
        {
			GameData.sdkManager.callback (Event.onPaySuccess, Data.deserialize (args));
        }

        public void onPayCancel(string args)
        {
			GameData.sdkManager.callback (Event.onPayCancel, Data.deserialize (args));
        }

        public void onPayFailed(string args)
        {
			GameData.sdkManager.callback (Event.onPayFailed, Data.deserialize (args));
        }

        public void onExit(string args)
        {
			GameData.sdkManager.callback (Event.onExit, Data.deserialize (args));
        }

        public void onDefaultExit(string args)
        {
			GameData.sdkManager.callback (Event.onDefaultExit, Data.deserialize (args));
        }
    }

    #region 静态数据

    /// <summary>
    /// Fields other than deviceID and bundleID start as null. Those two are read from the device
    /// and the app when an instance is created.
    /// </summary>
    public class Config
    {
        public string name = null;

        public string ip = null;
        public string port = null;

        public string gameID = null;
        public string packageID = null;

        public string channelID = null;
        public string subChannelID = null;
        public string gameChannelID = null;

        public string serverGroupID = null;
        public string subServerGroupID = null;

        public string sdkConfigID = null;
        public string deviceID = SystemInfo.deviceUniqueIdentifier;
        public string bundleID = Application.identifier;
    }

    #endregion
}
