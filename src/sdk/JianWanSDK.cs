using UnityEngine;

namespace sdk
{
    /// <summary>
    /// Forwards each SDK operation to the current Android activity by calling a Java method of the
    /// same name. pay, create, upgrade and enter pass the request as the serialize string, in
    /// "k=v;k=v" form. init, login and logout pass no arguments. Every call looks up
    /// UnityPlayer.currentActivity anew, and when it is null it only logs. Update polls the Escape
    /// key each frame, which is how Unity reports the Android back button, and routes it to the
    /// activity's exit method.
    /// </summary>
    public class JianWanSDK : MonoBehaviour, ISDK
    {
        /// <summary>
        /// Unlike the default wrapper, this Config also sets gameChannelID. A new object is built
        /// on each call.
        /// </summary>
        public Config getConfig()
        {
            return new Config
            {
                ip = "center.example",
                port = "9801",
                gameID = "1136",
                packageID = "1",
                channelID = "Jianwan",
                subChannelID = "jianwanbt1",
                gameChannelID = "jianwanbt1",
                serverGroupID = "zm_jw_xiyou",
                subServerGroupID = "testgroup",
                deviceID = SystemInfo.deviceUniqueIdentifier,
                bundleID = Application.identifier,
                sdkConfigID = "0",
            };
        }

        /// <summary>
        /// Runs every frame. A back or Escape press goes straight to exitGame without asking the
        /// game first.
        /// </summary>
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                this.exitGame();
            }
        }

        public void exitGame()
        {
            Debug.Log("exitGame == ");
            // Reads the static currentActivity field from Unity's UnityPlayer class to reach the
            // running Android activity.
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            if (null != activity)
            {
                // Hands exiting to the Java side, and nothing is reported back to the game here.
                activity.Call("exit");
            }
            else
            {
                Debug.Log("currentActivity is null");
            }
        }

        /// <summary>
        /// Java-side init is called with no arguments, so data is ignored.
        /// </summary>
        public void init(Data data)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            if (null != activity)
            {
                activity.Call("init");
            }
            else
            {
                Debug.Log("currentActivity is null");
            }
        }

        public void login(Data data)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            if (null != activity)
            {
                activity.Call("login");
            }
            else
            {
                Debug.Log("currentActivity is null");
            }
        }

        public void logout(Data data)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            if (null != activity)
            {
                activity.Call("logout");
            }
            else
            {
                Debug.Log("currentActivity is null");
            }
        }

        /// <summary>
        /// The order fields reach Java as one serialized string. Values containing ';' or '=' would
        /// not split back into the same pairs.
        /// </summary>
        public void pay(Data data)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            if (null != activity)
            {
                activity.Call("pay", data.serialize());
            }
            else
            {
                Debug.Log("currentActivity is null");
            }
        }

        /// <summary>
        /// Role creation, upgrade and enter all send the whole Data bag in the same serialized
        /// form.
        /// </summary>
        public void create(Data data)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            if (null != activity)
            {
                activity.Call("create",data.serialize());
            }
            else
            {
                Debug.Log("currentActivity is null");
            }
        }

        public void upgrade(Data data)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            if (null != activity)
            {
                activity.Call("upgrade",data.serialize());
            }
            else
            {
                Debug.Log("currentActivity is null");
            }
        }

        public void enter(Data data)
        {
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            if (null != activity)
            {
                activity.Call("enter",data.serialize());
            }
            else
            {
                Debug.Log("currentActivity is null");
            }
        }

        /// <summary>
        /// Ignores data and uses the same activity exit path as the Escape key.
        /// </summary>
        public void exit(Data data)
        {
            exitGame();
        }
    }
}
