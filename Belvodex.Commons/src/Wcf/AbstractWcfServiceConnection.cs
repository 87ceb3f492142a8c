using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Belvodex.Commons.Wcf
{
    /// <summary>
    /// Client side of an <see cref="AbstractWcfService" />: creates clients bound to its named-pipe address.
    /// </summary>
    public abstract class AbstractWcfServiceConnection<TClient>
    {
        private readonly string _address;
        private readonly Func<Binding, EndpointAddress, TClient> _clientFactory;

        protected AbstractWcfServiceConnection(string address, Func<Binding, EndpointAddress, TClient> clientFactory)
        {
            _address = address;
            _clientFactory = clientFactory;
        }

        /// <summary>
        /// A new client over a <see cref="NetNamedPipeBinding" /> to the address; the caller disposes it.
        /// </summary>
        protected TClient CreateClientInstance()
        {
            return _clientFactory(new NetNamedPipeBinding(), new EndpointAddress(_address));
        }
    }
}
