/*
 * Lists result names for init, login, logout, account switching, payment and exit, plus three
 * default-handling cases.
 */
namespace sdk
{
    public enum  Event
    {
        onInitSuccess,
        onInitFailed,
        onLoginSuccess,
        onLoginFailed,
        onLogout,
        onLogoutSuccess,
        onSwitchAccount,
        onPaySuccess,
        onPayCancel,
        onPayFailed,
        onExit,
        onDefaultLogin,
        onDefaultPay,
        onDefaultExit
    }
}
