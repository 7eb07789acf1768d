// Stand-in for quicksdk (QuickSDK sign-in and billing): a local guest account; pay always answers unpaid.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace quicksdk
{
    public class UserInfo
    {
        public string uid, userName, token;
    }

    public class ErrorMsg
    {
    }

    public class PayResult
    {
        public string orderId, cpOrderId, extraMessage;
    }

    public class GameRoleInfo
    {
        public string gameRoleID, gameRoleName, gameRoleLevel, vipLevel, gameRoleBalance, partyName, serverID, serverName,
            roleCreateTime, gameRoleGender, gameRolePower, partyId, professionId, profession, partyRoleId, partyRoleName, friendlist;
    }

    public class OrderInfo
    {
        public string goodsID, goodsName, goodsDesc, quantifier, extrasParams, callbackUrl, cpOrderID;
        public int count;
        public double amount, price;
    }

    // Gets the answers, at once on the caller's thread.
    public abstract class QuickSDKListener : MonoBehaviour
    {
        public abstract void onInitSuccess();
        public abstract void onInitFailed(ErrorMsg errMsg);
        public abstract void onLoginSuccess(UserInfo userInfo);
        public abstract void onLoginFailed(ErrorMsg errMsg);
        public abstract void onSwitchAccountSuccess(UserInfo userInfo);
        public abstract void onLogoutSuccess();
        public abstract void onPaySuccess(PayResult payResult);
        public abstract void onPayCancel(PayResult payResult);
        public abstract void onPayFailed(PayResult payResult);
        public abstract void onExitSuccess();
        public abstract void onSucceed(string infos);
        public abstract void onFailed(string infos);
    }

    public class QuickSDK
    {
        static QuickSDK instance;
        QuickSDKListener listener;

        public static QuickSDK getInstance() => instance ?? (instance = new QuickSDK());

        public void setListener(QuickSDKListener listener) => this.listener = listener;

        // The listener, or null (with a warning) when none is set or it was destroyed.
        QuickSDKListener To(string call)
        {
            Debug.Log("QuickSDK." + call + (listener == null ? ": no listener" : ""));
            return listener == null ? null : listener;
        }

        public void init()
        {
            To("init")?.onInitSuccess();
        }

        public void login()
        {
            byte[] id = Encoding.UTF8.GetBytes("guest:" + SystemInfo.deviceUniqueIdentifier);
            string hash = Convert.ToHexString(SHA256.HashData(id)).ToLowerInvariant();
            To("login")?.onLoginSuccess(new UserInfo { uid = "guest_" + hash.Substring(0, 16), userName = "Guest " + hash.Substring(0, 6), token = hash });
        }

        public void logout()
        {
            To("logout")?.onLogoutSuccess();
        }

        // Role reports only log the role they got, one field a comma.
        static string Text(GameRoleInfo r) => string.Join(",", r.gameRoleID, r.gameRoleName, r.gameRoleLevel, r.vipLevel, r.gameRoleBalance,
            r.partyName, r.serverID, r.serverName, r.roleCreateTime, r.gameRoleGender, r.gameRolePower);

        public void createRole(GameRoleInfo role) => To("createRole " + Text(role));

        public void enterGame(GameRoleInfo role) => To("enterGame " + Text(role));

        public void updateRole(GameRoleInfo role) => To("updateRole " + Text(role));

        // No billing service here: every order answers unpaid.
        public void pay(OrderInfo order, GameRoleInfo role)
        {
            To("pay " + order.cpOrderID + " " + order.goodsID + " " + order.goodsDesc + " " + order.extrasParams + " " + order.count + "x" + order.price
                + "=" + order.amount + " " + Text(role) + " (unpaid)")?.onPayFailed(new PayResult { orderId = "", cpOrderId = order.cpOrderID, extraMessage = order.extrasParams });
        }

        public void exit()
        {
            To("exit")?.onExitSuccess();
        }

        public void exitGame() => Application.Quit();

        /// <summary>
        /// Fixed to false in this stub; the real SDK answers for the channel in use.
        /// </summary>
        public bool isChannelHasExitDialog() => false;

        /// <summary>
        /// Gives null for every key here; the real SDK looks the key up in the channel's
        /// configuration.
        /// </summary>
        public string getConfigValue(string key) => null;
    }
}
