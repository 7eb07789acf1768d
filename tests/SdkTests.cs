/*
 * Drives the SDK layer through a Lua receiver. Bind starts a Lua state whose receiver table
 * records each event it gets and binds it to GameData.sdkManager. The tests then call the manager,
 * the QuickSDK bridge, the SDKReceiver node, DefaultSDK and JianWanSDK, and read back the recorded
 * calls, the last data object and the Unity log. Log entries are kept as "type message" strings
 * through Application.logMessageReceived. Dispose removes that hook and clears
 * Player.quitRequested, so a test that exits does not pass the flag to the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LuaInterface;
using quicksdk;
using sdk;
using UnityEngine;
using Xunit;
using Event = sdk.Event;

public class SdkTests : IDisposable
{
    /// <summary>
    /// Role holds every role key the role reports read. RoleText is the comma-joined form the log
    /// lines are expected to show, in the same key order. In it roleCreateTime 1700000000123
    /// appears as 1700000000, and the empty partyName is an empty field.
    /// </summary>
    const string Role = "roleID=1001;roleName=Ann;roleLevel=7;roleVipLevel=2;roleGold=50;partyName=;serverID=3;serverName=S3;roleCreateTime=1700000000123;roleGender=F;rolePower=900";
    const string RoleText = "1001,Ann,7,2,50,,3,S3,1700000000,F,900";
    readonly List<string> logs = new List<string>();
    readonly Application.LogCallback onLog;
    LuaState lua;

    public SdkTests()
    {
        onLog = (m, s, t) => logs.Add(t + " " + m);
        Application.logMessageReceived += onLog;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= onLog;
        Player.quitRequested = false;
    }

    // A receiver with a recording function for every event but onLogoutSuccess.
    SDKManager Bind()
    {
        // onLogoutSuccess is left out so the tests can check what the manager does with an event
        // that has no receiver function.
        string names = string.Join(",", Enum.GetNames(typeof(Event)).Where(n => n != "onLogoutSuccess").Select(n => "'" + n + "'"));
        // Each receiver function appends its event name and a semicolon to calls and keeps its
        // data argument in last. It also sets same to whether it was called with the receiver as
        // self.
        lua = TestGame.startLua("function start() end\nfunction update() end\ncalls = ''\nreceiver = {}\nfor _, n in ipairs({" + names + "}) do\n"
            + "receiver[n] = function(self, d) calls = calls .. n .. ';'; last = d; same = self == receiver end\nend");
        GameData.sdkManager.bind(lua.GetTable("receiver"));
        // The frame runs before the log list is cleared, so messages from start-up do not count in
        // Logged.
        TestGame.frames(1);
        logs.Clear();
        return GameData.sdkManager;
    }

    string Calls() => (string)lua.DoString("return calls")[0];

    object Last() => lua.DoString("return last")[0];

    /// <summary>
    /// Matches on prefix, since each entry starts with the log type name followed by the message.
    /// </summary>
    bool Logged(string start) => logs.Any(l => l.StartsWith(start));

    [Fact]
    public void BindAddsTheBridgeAndCallbackDispatchesToTheReceiverFunctionOfTheEventsName()
    {
        var m = Bind();
        Assert.NotNull(GameData.root.GetComponent<CQuickSDK>());
        Assert.NotNull(GameObject.Find("SDKReceiver").GetComponent<SDKReceiver>());
        var d = new Data();
        m.callback(Event.onPayCancel, d);
        // The callback hands the very same Data object through, and calls the function as a method
        // on the receiver table.
        Assert.Same(d, Last());
        Assert.Equal(true, lua.DoString("return same")[0]);
        m.callback(Event.onExit);
        // With no data argument, the receiver gets the shared Data.empty instance.
        Assert.Same(Data.empty, Last());
        m.callback(Event.onLogoutSuccess, d);
        Assert.Equal("onPayCancel;onExit;", Calls());
        // An event with no receiver function makes no call and is reported as an error log
        // instead.
        Assert.True(Logged("Error error in sdk : undealed sdk callback onLogoutSuccess"));
        // pay with no argument fails on the missing roleID key.
        Assert.Equal("key roleID not exist in SDK Data", Assert.ThrowsAny<Exception>(() => m.pay()).Message);
    }

    [Fact]
    public void QuickSdkSignsInAnswersOrdersUnpaidAndExitQuits()
    {
        var m = Bind();
        var quick = GameData.root.GetComponent<CQuickSDK>();
        m.init();
        m.login();
        var user = (Data)Last();
        // login answers at once with a guest user: a userID starting with guest_ and an empty ext.
        Assert.Equal(new[] { "userID", "userName", "userToken", "ext" }, user.keys);
        Assert.StartsWith("guest_", user[Key.userID]);
        Assert.Equal("", user[Key.ext]);
        quick.onSwitchAccountSuccess(new UserInfo { uid = "u2", userName = "Bo", token = "t2" });
        Assert.Equal(new[] { "u2", "Bo", "t2", "" }, ((Data)Last()).values);
        m.logout();
        // In the expected log line, orderCount 60 and goodsName Gems join as 60Gems, and serverID
        // 3 and roleID 1001 join as 3_1001. orderAmount 30 shows as 1x30=30. The order is logged
        // as unpaid and reported as onPayFailed.
        m.pay(Data.deserialize(Role + ";goodsID=g1;goodsName=Gems;orderCount=60;orderAmount=30;orderID=o9"));
        Assert.True(Logged("Log QuickSDK.pay o9 g1 60Gems 3_1001 1x30=30 " + RoleText + " (unpaid)"));
        quick.onPaySuccess(new PayResult());
        // The names follow the calls above in order: init, login, the switch, logout, the unpaid
        // pay, then the pay success pushed through the bridge.
        Assert.Equal("onInitSuccess;onLoginSuccess;onSwitchAccount;onLogout;onPayFailed;onPaySuccess;", Calls());
        Assert.Same(m.getConfig(), m.getConfig());
        m.exit();
        // exit only asks the player to quit. The flag is cleared again here and in Dispose.
        Assert.True(Player.quitRequested);
        Player.quitRequested = false;
    }

    [Theory]
    [InlineData("create", "createRole")]
    [InlineData("enter", "enterGame")]
    [InlineData("upgrade", "updateRole")]
    public void QuickSdkReportsEveryRoleKeyAndFailsOnAMissingOne(string call, string reported)
    {
        // Binds the manager method named by the inline data, so one body covers create, enter and
        // upgrade.
        var send = (Action<Data>)Delegate.CreateDelegate(typeof(Action<Data>), Bind(), call);
        send(Data.deserialize(Role));
        Assert.True(Logged("Log QuickSDK." + reported + " " + RoleText));
        // Dropping only the last key, rolePower, still fails, so the report reads the keys through
        // to the last one.
        var e = Assert.ThrowsAny<Exception>(() => send(Data.deserialize(Role.Replace(";rolePower=900", ""))));
        Assert.Equal("key rolePower not exist in SDK Data", e.Message);
    }

    [Fact]
    public void NativeMessagesByNameReachTheReceiverAndAMalformedRowIsDropped()
    {
        Bind();
        var node = GameObject.Find("SDKReceiver");
        string[] names = { "onInitSuccess", "onInitFailed", "onLoginSuccess", "onLoginFailed", "onLogout", "onSwitchAccount", "onPaySuccess", "onPayCancel", "onPayFailed", "onExit", "onDefaultExit" };
        foreach (string n in names)
        {
            // Each native callback name is sent as a message with a serialized row, and the
            // receiver gets the same pairs back in order.
            node.SendMessage(n, "a=1;b=" + n);
            Assert.Equal("a=1;b=" + n, ((Data)Last()).serialize());
        }
        Assert.False(Logged("Error"));
        // A pair with no equals sign ends parsing in a logged IndexOutOfRangeException. No
        // receiver function runs, so calls stays as it was.
        node.SendMessage("onLogout", "a=1;broken");
        Assert.Equal(string.Concat(names.Select(n => n + ";")), Calls());
        Assert.True(Logged("Exception IndexOutOfRangeException"));
    }

    [Fact]
    public void DataKeepsPairsByKeyAndNameAndSerializesBack()
    {
        var d = new Data();
        // A Key and its string name address the same pair. Setting an existing key overwrites it
        // in place rather than adding a second entry.
        d.set(Key.roleID, "7");
        d["roleName"] = "Ann";
        d[Key.roleName] = "Bo";
        d.set("x", "");
        Assert.Equal("7", d.get("roleID"));
        Assert.Equal("7", d["roleID"]);
        Assert.Equal("Bo", d.get(Key.roleName));
        // keys and values hand out arrays whose changes do not reach the Data, as the next two
        // asserts show.
        d.keys[0] = "changed";
        d.values[0] = "changed";
        Assert.Equal(new[] { "roleID", "roleName", "x" }, d.keys);
        Assert.Equal(new[] { "7", "Bo", "" }, d.values);
        // A round trip through serialize keeps keys, values and order, including the empty value
        // of x.
        var back = Data.deserialize(d.serialize());
        Assert.Equal(d.keys, back.keys);
        Assert.Equal(d.values, back.values);
        Assert.Empty(Data.deserialize("").keys);
        // Reading a missing key with the indexer throws rather than returning a default.
        Assert.Equal("key roleGender not exist in SDK Data", Assert.ThrowsAny<Exception>(() => d[Key.roleGender]).Message);
    }

    [Fact]
    public void DefaultSdkReportsAtOnceWithTheCallersDataAndRoleReportsDoNothing()
    {
        Bind();
        var sdk = new DefaultSDK();
        var d = Data.deserialize("a=1");
        // Each call reports straight back with the caller's Data object. last is cleared first, so
        // a stale value cannot pass the Same check.
        foreach (var call in new Action<Data>[] { sdk.init, sdk.login, sdk.logout, sdk.pay, sdk.exit })
        {
            lua.DoString("last = nil");
            call(d);
            Assert.Same(d, Last());
        }
        sdk.create(d);
        sdk.upgrade(d);
        sdk.enter(d);
        // create, upgrade and enter add nothing to calls.
        Assert.Equal("onInitSuccess;onDefaultLogin;onLogout;onDefaultPay;onDefaultExit;", Calls());
        Assert.Equal("local_test", sdk.getConfig().subChannelID);
    }

    [Fact]
    public void JianWanSdkCallsTheActivityAndEscapeRunsTheExitPath()
    {
        Player.Reset();
        var jw = new GameObject("jw").AddComponent<JianWanSDK>();
        var d = Data.deserialize("a=1;b=2");
        // Substring(27) strips the 27-character prefix "Log AndroidJavaObject.Call ", leaving the
        // Java method name and any serialized argument.
        Func<string[]> java = () => logs.Where(l => l.StartsWith("Log AndroidJavaObject.Call ")).Select(l => l.Substring(27)).ToArray();
        foreach (var call in new Action<Data>[] { jw.init, jw.login, jw.logout, jw.pay, jw.create, jw.upgrade, jw.enter, jw.exit })
        {
            call(d);
        }
        // Calls that carry data pass its serialized form. init, login, logout and exit pass none.
        Assert.Equal(new[] { "init", "login", "logout", "pay a=1;b=2", "create a=1;b=2", "upgrade a=1;b=2", "enter a=1;b=2", "exit" }, java());
        logs.Clear();
        TestGame.frames(1);
        Assert.Empty(java());
        // Escape pressed during a frame runs the exit path, which makes one more exit call.
        Input.SetKeyDown(KeyCode.Escape);
        TestGame.frames(1);
        Assert.Equal(new[] { "exit" }, java());
    }
}
