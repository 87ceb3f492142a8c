/*
 * Hosts the ISolrelioControl endpoint on a local named pipe. Each URI string it receives is
 * logged, then parsed into a Uri and handed to the assigned delegate. StartupAsync and
 * ShutdownAsync open and close the host through the base class.
 */
namespace Solrelio.Services.Remote
{
    using System;
    using System.ServiceModel;
    using System.Threading.Tasks;

    using log4net;

    using Belvodex.Commons.Wcf;

    /// <summary>
    /// One service object handles every call, and Multiple lets those calls run concurrently, so
    /// the delegate can be invoked on several threads at once.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public sealed class SolrelioControlService : AbstractWcfService, ISolrelioControl, ISolrelioControlService
    {
        public const string CONTROL_ENDPOINT_ADDRESS_URI = "net.pipe://localhost/SolrelioControlService";

        public ISolrelioControlDelegate Delegate { get; set; }

        public async Task StartupAsync()
        {
            await this.OpenWcfHostAsync().ConfigureAwait(false);
        }

        public async Task ShutdownAsync()
        {
            await this.CloseWcfHostAsync().ConfigureAwait(false);
        }

        public void ProcessRequestUri(string requestUri)
        {
            Logger.Debug("Received request URI: " + requestUri);
            // With a null Delegate, the null-conditional call skips argument evaluation, so
            // nothing is parsed; otherwise a relative or malformed string makes the Uri
            // constructor throw.
            this.Delegate?.HandleSolrelioControlProcessRequestUri(new Uri(requestUri));
        }

        #region Logging infrastructure

        private static readonly ILog Logger = LogManager.GetLogger(typeof(SolrelioControlService));

        #endregion
    }
}
