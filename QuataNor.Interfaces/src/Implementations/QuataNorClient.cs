/*
 * Implements the IQuataNor contract on the client side by passing each call unchanged to the
 * channel that ClientBase builds from the given binding and address. No state is kept and no
 * errors are handled here, so channel exceptions and faults reach the caller as they are.
 */
namespace QuataNor.Implementations
{
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.Threading.Tasks;

    using QuataNor.Interfaces;
    using QuataNor.Interfaces.WcfObjects;

    /// <summary>
    /// WCF client of the agent's <see cref="IQuataNor" /> service; one instance per call, disposed after it.
    /// </summary>
    public sealed class QuataNorClient : ClientBase<IQuataNor>, IQuataNor
    {
        public QuataNorClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress)
        {
        }

        public Task<WcfAuthResponse> LoginAsync(string email, string password) => Channel.LoginAsync(email, password);

        public Task<WcfAuthResponse> RefreshAccessTokenAsync(string refreshToken) => Channel.RefreshAccessTokenAsync(refreshToken);

        public void Logout() => Channel.Logout();

        public Task SynchronizeFontsAsync(bool force = false) => Channel.SynchronizeFontsAsync(force);

        public IEnumerable<WcfFontRecord> GetInstalledFonts() => Channel.GetInstalledFonts();

        /// <summary>
        /// The contract marks this call one-way, so it returns once the message is sent, and no
        /// agent-side failure comes back.
        /// </summary>
        public void Terminate(TerminationReasons reason) => Channel.Terminate(reason);
    }
}
