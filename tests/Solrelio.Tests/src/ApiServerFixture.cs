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
            Server = new ApiServer(FreeLocalPrefix()) { EmbedFoundries = false };
            Server.Start();
        }

        /// <summary>
        /// An http prefix on a 127.0.0.1 port that is free now.
        /// </summary>
        public static string FreeLocalPrefix()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return $"http://127.0.0.1:{port}/";
        }

        public void Dispose() => Server.Dispose();
    }
}
