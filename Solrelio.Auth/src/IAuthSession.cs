/*
 * Declares a signed-in session: email and password login, access-token refresh, logout, the
 * current user and tokens, and a LoginStateChanged event. UserCollectionsCollection reads User.Id
 * from it when creating or renaming collections.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Solrelio.Auth.Models;

namespace Solrelio.Auth
{
    public interface IAuthSession
    {
        event EventHandler<LoginStateChangeEventArgs> LoginStateChanged;

        IAuthSessionDelegate Delegate { get; set; }

        UserModel User { get; }
        string RefreshToken { get; }
        string AccessToken { get; }

        string StoredEmailAddress { get; }
        bool IsLoggedIn { get; }
        bool IsRefreshToken { get; }

        Task<AuthResult> LoginAsync(string email, string password, CancellationToken cancellationToken = default(CancellationToken));
        Task<AuthResult> RefreshAccessTokenAsync(string refreshToken = null, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns only a success flag, unlike the login and refresh calls, which return an
        /// AuthResult.
        /// </summary>
        Task<bool> EnsureLoggedInAsync(bool showLoginDialog = true);

        bool IsCurrentUser(string userId);

        void Logout(bool updateOptions = true, LoginStateChangeReason logoutReason = LoginStateChangeReason.Logout);
    }
}
