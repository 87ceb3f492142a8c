namespace Solrelio.Services.SolrelioControlServiceReference
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Threading.Tasks;

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class SolrelioControlClient : ClientBase<ISolrelioControl>, ISolrelioControl
    {
        public SolrelioControlClient()
        {
        }

        public SolrelioControlClient(string endpointConfigurationName) :
            base(endpointConfigurationName)
        {
        }

        public SolrelioControlClient(string endpointConfigurationName, string remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public SolrelioControlClient(string endpointConfigurationName, EndpointAddress remoteAddress) :
            base(endpointConfigurationName, remoteAddress)
        {
        }

        public SolrelioControlClient(System.ServiceModel.Channels.Binding binding, EndpointAddress remoteAddress) :
            base(binding, remoteAddress)
        {
        }

        public void ProcessRequestUri(string requestUri)
        {
            this.Channel.ProcessRequestUri(requestUri);
        }

        public Task ProcessRequestUriAsync(string requestUri)
        {
            return this.Channel.ProcessRequestUriAsync(requestUri);
        }
    }
}
