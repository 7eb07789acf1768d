/*
 * Stands in for an SDK when no real channel SDK is present. init, login, logout, pay and exit
 * immediately send an event back to GameData.sdkManager with the same Data they were given. Login,
 * pay and exit use the onDefault* events. create, upgrade and enter do nothing.
 */
using UnityEngine;

namespace sdk
{
    public class DefaultSDK : ISDK
    {
        /// <summary>
        /// Builds a new Config on every call instead of caching it.
        /// </summary>
        public Config getConfig()
        {
            return new Config
            {
                ip = "gate.example",
                port = "7501",
                gameID = "1136",
                packageID = "1",
                channelID = "ixrorix",
                subChannelID = "local_test",
                serverGroupID = "1",
                subServerGroupID = "1",
                deviceID = SystemInfo.deviceUniqueIdentifier,
                bundleID = Application.identifier,
                sdkConfigID = "0",
            };
        }

        public void init(Data data)
        {
            GameData.sdkManager.callback(Event.onInitSuccess, data);
        }

        public void login(Data data)
        {
            GameData.sdkManager.callback(Event.onDefaultLogin, data);
        }

        public void logout(Data data)
        {
            GameData.sdkManager.callback(Event.onLogout, data);
        }

        public void pay(Data data)
        {
            GameData.sdkManager.callback(Event.onDefaultPay, data);
        }

        public void create(Data data)
        {
        }

        public void upgrade(Data data)
        {
        }

        public void enter(Data data)
        {
        }

        public void exit(Data data)
        {
            GameData.sdkManager.callback(Event.onDefaultExit, data);
        }
    }
}
