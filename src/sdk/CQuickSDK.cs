/*
 * Connects the game's generic SDK calls to QuickSDK. Calls go out through the QuickSDK singleton,
 * and results come back through the overridden listener callbacks. Outgoing role and order calls
 * turn a key/value Data bag into QuickSDK's GameRoleInfo and OrderInfo. The callbacks pack results
 * into Data, or pass null, and forward them to GameData.sdkManager.callback under matching Event
 * values. Start must register this object as the listener before any result can come back.
 */
using System;
using quicksdk;
using UnityEngine;
using Event = sdk.Event;

namespace sdk
{
    public class CQuickSDK : QuickSDKListener, ISDK
    {
        public static CQuickSDK instance;

        public static bool isInited = false;

        public Config config;

        /// <summary>
        /// Builds the Config on the first call and stores it in the config field, so every later
        /// call returns that same object until the field is replaced.
        /// </summary>
        public Config getConfig()
        {
            if (config == null)
            {
                config = new Config
                {
                    ip = "gate.example",
                    port = "7501",
                    gameID = "1213",
                    packageID = "1",
                    channelID = "quick",
                    subChannelID = "quick",
                    serverGroupID = "1",
                    subServerGroupID = "1",
                    deviceID = SystemInfo.deviceUniqueIdentifier,
                    bundleID = Application.identifier,
                    sdkConfigID = "0",
                };
            }

            return config;
        }

        void Start()
        {
            // Registers this instance as QuickSDK's listener so the override callbacks below
            // receive the SDK's results.
            QuickSDK.getInstance().setListener(this);
        }

        public void init(Data data)
        {
            Debug.Log("CQuickSDK init quicksdk");
            QuickSDK.getInstance().init();
        }

        public void login(Data data)
        {
            Debug.Log("CQuickSDK login quicksdk");
            QuickSDK.getInstance().login();
        }

        public void logout(Data data)
        {
            Debug.Log("CQuickSDK logout quicksdk");
            QuickSDK.getInstance().logout();
        }

        /// <summary>
        /// Copies role fields out of the Data bag, so every key read here must be present in data,
        /// or Data.get throws.
        /// </summary>
        GameRoleInfo getRoleInfo(Data data)
        {
            // roleCreateTime keeps only its first 10 characters, so a 13-digit millisecond value
            // becomes its 10-digit seconds part. The value must therefore have at least 10
            // characters.
            GameRoleInfo info = new GameRoleInfo();
            // 设置角色id，必须
            info.gameRoleID = data.get(Key.roleID);
            // 设置角色名，必须
            info.gameRoleName = data.get(Key.roleName);
            // 设置角色等级，必须
            info.gameRoleLevel = data.get(Key.roleLevel);
            // 设置VIP登记，必须
            info.vipLevel = data.get(Key.roleVipLevel);
            // 设置玩家当前金币数量
            info.gameRoleBalance = data.get(Key.roleGold);
            // 设置所属帮派名称，必须，没有的话，为空字符串""
            info.partyName = data.get(Key.partyName);
            // 设置区服id，必须
            info.serverID = data.get(Key.serverID);
            // 设置区服名称，必须
            info.serverName = data.get(Key.serverName);
            // 设置角色创建时间，为10位数的秒级时间戳，必须
            info.roleCreateTime = data.get(Key.roleCreateTime).Substring(0, 10);
            // 设置角色性别，必须传男/女
            info.gameRoleGender = data.get(Key.roleGender);
            // 设置角色战力，为整数字符串，必须
            info.gameRolePower = data.get(Key.rolePower);

            // The party, profession, social-relation and friend-list fields are always sent as
            // empty strings, whatever data holds.
            info.partyId = "";
            // 设置职业id，没有传空字符串""
            info.professionId = "";
            // 设置职业名，没有传空字符串""
            info.profession = "";
            // 设置社会关系id，没有传空字符串""
            info.partyRoleId = "";
            // 设置社会关系名，没有传空字符串""
            info.partyRoleName = "";
            // 设置好友关系列表：好友id，好友名，好友关系，必须
            info.friendlist = "";

            return info;
        }
        
        /// <summary>
        /// Reports role creation with the same role fields that enter and upgrade send.
        /// </summary>
        public void create(Data data)
        {
            Debug.Log("CQuickSDK createRole send GameRoleInfo quicksdk");
            GameRoleInfo info = getRoleInfo(data);
            QuickSDK.getInstance().createRole(info);
        }

        /// <summary>
        /// Reports entering the game with the role built by getRoleInfo.
        /// </summary>
        public void enter(Data data)
        {
            Debug.Log("CQuickSDK enterGame send GameRoleInfo quicksdk");
            GameRoleInfo info = getRoleInfo(data);
            QuickSDK.getInstance().enterGame(info);
        }
        
        /// <summary>
        /// Reports a role change, such as a level-up, through updateRole with a freshly built role.
        /// </summary>
        public void upgrade(Data data)
        {
            Debug.Log("CQuickSDK roleUpgrade send GameRoleInfo quicksdk");
            GameRoleInfo info = getRoleInfo(data);
            QuickSDK.getInstance().updateRole(info);
        }
        
        public void pay(Data data)
        {
            Debug.Log("CQuickSDK *****orderInfo.goodsID: " + data);
            // 设置订单信息
            OrderInfo info = new OrderInfo();
            // Logs every key/value pair in the request before the order is built.
            for (var i = 0; i < data.keys.Length; i++)
            {
                string k = data.keys[i];
                Debug.Log("CQuickSDK **************: " + k + ":" + data.get(k));
            }

            // The pay request must carry all role keys as well as the order keys, because the role
            // is rebuilt from the same Data.
            GameRoleInfo role = getRoleInfo(data);
            info.goodsID = data.get(Key.goodsID);
            info.goodsName = data.get(Key.goodsName);
            // The description is the order count text followed by the goods name, so "60" and
            // "Gems" give "60Gems".
            info.goodsDesc = data.get(Key.orderCount) + info.goodsName;
            info.quantifier = "";
            // Server and role ids joined by an underscore, so server "3" and role "1001" give
            // "3_1001".
            info.extrasParams = role.serverID + "_" + role.gameRoleID;
            info.count = 1;
            info.amount = Convert.ToDouble(data.get(Key.orderAmount));
            info.price = info.amount;
            info.callbackUrl = "";
            // The game's own order id is passed through unchanged.
            info.cpOrderID = data.get(Key.orderID);
            // 调用支付, 支付过程关闭游戏界面会影响结果回调
            QuickSDK.getInstance().pay(info, role);
        }

        public void exit(Data data)
        {
            QuickSDK.getInstance().exit();
        }

        /// <summary>
        /// 渠道是否有退出界面
        /// </summary>
        /// <returns></returns>
        public static bool IsChannelHasExitDialog()
        {
            // When the channel supplies its own exit dialog, exit is started right away. A true
            // result tells the caller not to show its own dialog.
            bool hasExitDialog = QuickSDK.getInstance().isChannelHasExitDialog();
            if (hasExitDialog)
            {
                QuickSDK.getInstance().exit();
            }

            return hasExitDialog;
        }

        /// <summary>
        /// 获取config配置
        /// </summary>
        /// <param name="key"></param>
        public static string GetConfigValue(string key)
        {
            return QuickSDK.getInstance().getConfigValue(key);
        }

        public override void onInitSuccess()
        {
            Debug.Log("CQuickSDK onInitSuccess quicksdk");
            // Init success carries no payload to the manager.
            GameData.sdkManager.callback(Event.onInitSuccess, null);
        }

        public override void onInitFailed(ErrorMsg errMsg)
        {
            // The error message is dropped, and the manager only learns that init failed.
            GameData.sdkManager.callback(Event.onInitFailed, null);
        }

        public override void onLoginSuccess(UserInfo userInfo)
        {
            Debug.Log("CQuickSDK onLoginSuccess quicksdk: " + userInfo.uid + "; " + userInfo.userName);
            // Packs uid, user name and token, with an empty ext, into Data for the manager.
            Data data = new Data();
            data.set(Key.userID, userInfo.uid);
            data.set(Key.userName, userInfo.userName);
            data.set(Key.userToken, userInfo.token);
            data.set(Key.ext, "");
            GameData.sdkManager.callback(Event.onLoginSuccess, data);
        }

        public override void onLoginFailed(ErrorMsg errMsg)
        {
            Debug.Log("CQuickSDK onLoginFailed, so login again quicksdk");
            GameData.sdkManager.callback(Event.onLoginFailed, null);
        }

        public override void onSwitchAccountSuccess(UserInfo userInfo)
        {
            // Uses the same Data shape as login success, under the onSwitchAccount event.
            Data data = new Data();
            data.set(Key.userID, userInfo.uid);
            data.set(Key.userName, userInfo.userName);
            data.set(Key.userToken, userInfo.token);
            data.set(Key.ext, "");
            Debug.Log("CQuickSDK onSwitchAccount quicksdk: " + userInfo.uid + "; " + userInfo.userName);
            GameData.sdkManager.callback(Event.onSwitchAccount, data);
        }

        public override void onLogoutSuccess()
        {
            Debug.Log("CQuickSDK onLogoutSuccess quicksdk");
            GameData.sdkManager.callback(Event.onLogout, null);
        }

        public override void onPaySuccess(PayResult payResult)
        {
            Debug.Log("CQuickSDK 支付成功 quicksdk");
            // Pay result details are not forwarded, and each of the three pay outcomes sends only
            // its event with null.
            GameData.sdkManager.callback(Event.onPaySuccess, null);
        }

        public override void onPayCancel(PayResult payResult)
        {
            Debug.Log("CQuickSDK 支付取消 quicksdk");
            GameData.sdkManager.callback(Event.onPayCancel, null);
        }

        public override void onPayFailed(PayResult payResult)
        {
            Debug.Log("CQuickSDK 支付失败 quicksdk");
            GameData.sdkManager.callback(Event.onPayFailed, null);
        }
        
        /// <summary>
        /// Runs after the exit flow succeeds and ends the game process through QuickSDK.
        /// </summary>
        public override void onExitSuccess()
        {
            //退出游戏进程
            QuickSDK.getInstance().exitGame();
        }

        /// <summary>
        /// Generic success and failure infos are only logged and are not forwarded to the manager.
        /// </summary>
        public override void onSucceed(String infos)
        {
            Debug.Log("CQuickSDK onSucceed quicksdk: " + infos);
        }

        public override void onFailed(String infos)
        {
            Debug.Log("CQuickSDK onFailed quicksdk: " + infos);
        }
    }
}
