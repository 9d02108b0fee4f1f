using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmRdepsBD;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each test runs KNmRdeps as the COM client does, against the stand-in's service hosted on a
    /// free loopback port.
    /// </summary>
    public class KNmRdepsTests : IDisposable
    {
        private const string Servicio = "KNmRdepsWCF";
        private readonly int port;
        private ServiceHost host;
        private object oData;
        private string stError;

        public KNmRdepsTests()
        {
            TcpListener oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            port = ((IPEndPoint)oListener.LocalEndpoint).Port;
            oListener.Stop();
            host = AppServerService.Start(port, Servicio);
        }

        public void Dispose()
        {
            host.Abort();
        }

        [Fact]
        public void ProgramLoginReturnsTheUserOrTheReason()
        {
            KNmRdeps oServer = new KNmRdeps();
            oServer.Set_Appserver("localhost:" + port, Servicio);
            Assert.Equal(0, oServer.ProgramLogin(new object[] { "juan", "clave" }, out oData, out stError));
            Assert.Equal(new object[] { "juan" }, (object[])oData);
            Assert.Equal(1, oServer.ProgramLogin(new object[] { "juan", "" }, out oData, out stError));
            Assert.Equal("Usuario o clave no válidos", stError);
        }
    }
}
