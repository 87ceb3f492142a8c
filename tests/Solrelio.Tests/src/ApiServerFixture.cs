using System;
using System.Net;
using System.Net.Sockets;
using SolrelioApiServer;

namespace Solrelio.Tests
{
    /// <summary>
    /// The stand-in API server on a free 127.0.0.1 port, with fresh state, serving no foundry
    /// objects (Mono cannot deserialise them).
    /// </summary>
    public sealed class ApiServerFixture : IDisposable
    {
        public const string Email = "demo@solrelio.test";
        public const string Password = "solrelio-demo";

        public ApiServer Server { get; }

        public string Url => Server.HostUrl;

        public ApiServerFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Server = new ApiServer($"http://127.0.0.1:{port}/") { EmbedFoundries = false };
            Server.Start();
        }

        public void Dispose() => Server.Dispose();
    }
}
