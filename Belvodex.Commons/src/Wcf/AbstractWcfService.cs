using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Belvodex.Commons.Wcf
{
    /// <summary>
    /// A WCF service that hosts its own instance on a named pipe at "net.pipe://localhost/" + its type name, for the
    /// [ServiceContract] interface it implements. Derived classes need InstanceContextMode.Single.
    /// </summary>
    public abstract class AbstractWcfService
    {
        private ServiceHost _host;

        protected Task OpenWcfHostAsync()
        {
            var contract = GetType().GetInterfaces().First(i => i.IsDefined(typeof(ServiceContractAttribute), false));
            _host = new ServiceHost(this);
            _host.AddServiceEndpoint(contract, new NetNamedPipeBinding(), "net.pipe://localhost/" + GetType().Name);
            return Task.Factory.FromAsync(_host.BeginOpen, _host.EndOpen, null);
        }

        protected Task CloseWcfHostAsync()
        {
            ServiceHost host = _host;
            _host = null;
            return host == null ? Task.CompletedTask : Task.Factory.FromAsync(host.BeginClose, host.EndClose, null);
        }
    }
}
