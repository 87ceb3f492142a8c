namespace Solrelio.Services.Remote
{
    using System.ServiceModel;
    using System.ServiceModel.Channels;

    using Belvodex.Commons.Wcf;

    public sealed class SolrelioControlConnection : AbstractWcfServiceConnection<SolrelioControlServiceReference.SolrelioControlClient>, ISolrelioControl
    {
        public SolrelioControlConnection() : base("net.pipe://localhost/SolrelioControlService", (binding, address) => new SolrelioControlServiceReference.SolrelioControlClient(binding, address))
        {

        }

        public void ProcessRequestUri(string requestUri)
        {
            using (SolrelioControlServiceReference.SolrelioControlClient client = this.CreateClientInstance())
            {
                client.ProcessRequestUri(requestUri);
            }
        }
    }
}
