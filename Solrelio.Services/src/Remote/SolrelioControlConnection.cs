namespace Solrelio.Services.Remote
{
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    using Belvodex.Commons.Wcf;

    /// <summary>
    /// Client side: sends a URI over the named pipe to the process that is hosting
    /// SolrelioControlService.
    /// </summary>
    public sealed class SolrelioControlConnection : AbstractWcfServiceConnection<SolrelioControlServiceReference.SolrelioControlClient>, ISolrelioControl
    {
        /// <summary>
        /// Uses the same address the service opens, so the two must change together.
        /// </summary>
        public SolrelioControlConnection() : base(SolrelioControlService.CONTROL_ENDPOINT_ADDRESS_URI, (binding, address) => new SolrelioControlServiceReference.SolrelioControlClient(binding, address))
        {

        }

        public void ProcessRequestUri(string requestUri)
        {
            // Closed after a call that succeeded, aborted after one that failed, so that the call's own
            // exception reaches the caller rather than Close's on a faulted channel.
            SolrelioControlServiceReference.SolrelioControlClient client = this.CreateClientInstance();
            try
            {
                client.ProcessRequestUri(requestUri);
                client.Close();
            }
            catch
            {
                client.Abort();
                throw;
            }
        }
    }
}
