namespace QuataNor.Interfaces
{
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Threading.Tasks;

    using QuataNor.Interfaces.WcfObjects;

    /// <summary>
    /// The agent's service as the application sees it: sign-in, font synchronization and termination.
    /// </summary>
    [ServiceContract(Namespace = "http://windows.typeshop.example")]
    public interface IQuataNor
    {
        [OperationContract]
        Task<WcfAuthResponse> LoginAsync(string email, string password);

        /// <summary>
        /// A null refresh token makes the agent use the one it has stored.
        /// </summary>
        [OperationContract]
        Task<WcfAuthResponse> RefreshAccessTokenAsync(string refreshToken);

        [OperationContract]
        void Logout();

        [OperationContract]
        Task SynchronizeFontsAsync(bool force = false);

        [OperationContract]
        IEnumerable<WcfFontRecord> GetInstalledFonts();

        /// <summary>
        /// Asks the agent to end; one-way, as the agent may be gone before a reply could be sent.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Terminate(TerminationReasons reason);
    }
}
