using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KGnModulBD;
using Xunit;

namespace KGnModulBD.Tests
{
    /// <summary>
    /// Each test joins a KGnModul to its own stand-in server on a free loopback port.
    /// </summary>
    public class KGnModulTests : IDisposable
    {
        readonly string address;
        ServiceHost host;
        readonly KGnModul modul = new KGnModul();

        public KGnModulTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            address = "net.tcp://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/KGnModulWCF";
            listener.Stop();
            host = AppServer.Program.Open(address);
            modul.Set_Appserver(address, "");
        }

        public void Dispose()
        {
            modul.Dispose();
            host.Abort();
        }

        int Login(string password, out object dataOut, out string error)
        {
            return modul.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
        }

        [Fact]
        public void ProgramLogin_ReturnsUser_OrOneWithTheServersText()
        {
            object dataOut;
            string error;
            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Equal("Usuario y clave son obligatorios", error);

            Assert.Equal(0, Login("secreta", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        }
    }
}
