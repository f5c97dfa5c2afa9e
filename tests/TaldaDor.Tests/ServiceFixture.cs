using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using TaldaDor.ServiceStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TaldaDor.Tests
{
    /// <summary>
    /// The service stand-in, started once on a free loopback port with stubs/Server/seed.json.
    /// </summary>
    public class ServiceFixture : IDisposable
    {
        public ServiceFixture()
        {
            Port = FreePort();
            Server = new StubServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json"));
            Server.Start(Port);
        }

        public int Port { get; }

        /// <summary>A loopback port that nothing listens on.</summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Base address for DalvovioRestApiProxy and the add-in's registry value Url.</summary>
        public string BaseAddress => $"http://127.0.0.1:{Port}/API.aspx/";

        public StubServer Server { get; }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<ServiceFixture>
    {
    }
}
