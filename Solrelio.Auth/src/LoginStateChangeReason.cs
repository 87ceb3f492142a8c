/*
 * Enumerates the reasons that can accompany a login state change.
 */
namespace Solrelio.Auth
{
    public enum LoginStateChangeReason
    {
        Login,
        RefreshToken,
        InvalidRefreshToken,
        Logout,
        Uninstall,
        AppStart,
        InvalidAccessToken
    }
}
