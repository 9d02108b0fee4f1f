using System;
using System.IO;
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
        /// <summary>
        /// Expected end of the message after the server drops the session; tests match it with
        /// EndsWith, so any prefix is accepted.
        /// </summary>
        private const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        private readonly int port;
        private ServiceHost host;
        /// <summary>
        /// oParams starts as an empty array, so AS_GetRecords in tests that leave it alone adds
        /// nothing after the command text, as in "Nomina|juan|01|q".
        /// </summary>
        private object oData, oOwner, oParams = new object[0];
        private string stError;
        private int iCount;

        public KNmRdepsTests()
        {
            // Listening on port 0 makes the OS pick a free port; the listener is stopped at once
            // so the service host can bind that same port.
            TcpListener oListener = new TcpListener(IPAddress.Loopback, 0);
            oListener.Start();
            port = ((IPEndPoint)oListener.LocalEndpoint).Port;
            oListener.Stop();
            host = AppServerService.Start(port, Servicio);
        }

        public void Dispose()
        {
            // Abort ends the host at once, without waiting for open sessions to close as Close
            // would.
            host.Abort();
        }

        /// <summary>
        /// Ignores the login's return code and leaves its outputs in oData and stError, so a test
        /// can log in with bad credentials and still get a client.
        /// </summary>
        private KNmRdeps Conectar(string user = "juan", string password = "clave")
        {
            KNmRdeps oServer = new KNmRdeps();
            oServer.Set_Appserver("localhost:" + port, Servicio);
            oServer.ProgramLogin(new object[] { user, password }, out oData, out stError);
            return oServer;
        }

        /// <summary>
        /// Same port and service name, so clients keep a valid address but lose their server
        /// session, which is what forces KNmRdeps to reconnect.
        /// </summary>
        private void Reiniciar()
        {
            host.Close();
            host = AppServerService.Start(port, Servicio);
        }

        [Fact]
        public void CallsBeforeSetAppserverAndAfterDisposeFailAsCOMException()
        {
            KNmRdeps oServer = new KNmRdeps();
            // Before Set_Appserver there is no server to reach, and the test expects a
            // COMException rather than any other exception type.
            Assert.Throws<COMException>(() => oServer.Generic(new object[] { 1 }, out oData));
            oServer = Conectar();
            Assert.Equal(1, oServer.Generic(new object[] { 1 }, out oData));
            oServer.Dispose();
            Assert.Throws<COMException>(() => oServer.Generic(new object[] { 1 }, out oData));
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

        [Fact]
        public void AS_GetRecordsSendsNullTextAsEmptyAndScalarParamsAsArrayThenResetsParams()
        {
            KNmRdeps oServer = Conectar();
            oParams = 5;
            Assert.Equal("Empleados|juan|||5", oServer.AS_GetRecords("Empleados", 3, out iCount, 0, null, ref oParams, ref oOwner));
            Assert.Equal(3, iCount);
            Assert.Equal("", oParams);
        }

        [Fact]
        public void AS_ApplyUpdatesReturnsDBNullForANullResult()
        {
            Assert.Same(DBNull.Value, Conectar().AS_ApplyUpdates("Empleados", "delta", 0, out iCount, ref oOwner));
            Assert.Equal(0, iCount);
        }

        [Fact]
        public void ProviderRequestsAnswerAndSendDBNullDataAsOneEmptyItem()
        {
            KNmRdeps oServer = Conectar();
            oOwner = "dueño";
            Assert.Equal("Nomina|dueño", oServer.AS_GetParams("Nomina", ref oOwner));
            Assert.Equal("Nomina|fila|2|dueño", oServer.AS_RowRequest("Nomina", "fila", 2, ref oOwner));
            // DBNull data reaches the server as one empty item, hence the trailing separator in
            // "Nomina|".
            Assert.Equal("Nomina|", oServer.AS_DataRequest("Nomina", DBNull.Value));
            Assert.Contains("Nomina", ((string)oServer.AS_GetProviderNames()).Split(';'));
        }

        [Fact]
        public void AS_ExecuteReturnsOwnerDataAndIsNotRetriedAfterARestart()
        {
            KNmRdeps oServer = Conectar();
            oParams = "p";
            oServer.AS_Execute("Nomina", "UPDATE NOMINA", ref oParams, ref oOwner);
            Assert.Equal("UPDATE NOMINA", oOwner);
            Reiniciar();
            // After the restart, AS_Execute is expected to fail instead of being sent again on a
            // new session.
            Assert.Throws<COMException>(() => oServer.AS_Execute("Nomina", "UPDATE NOMINA", ref oParams, ref oOwner));
        }

        [Fact]
        public void GenericSendsDBNullAsOneEmptyItemAndGenericMethodHandsItsInputBack()
        {
            KNmRdeps oServer = Conectar();
            // DBNull arrives as { "" }, so Generic counts 1 item and echoes that array back.
            Assert.Equal(1, oServer.Generic(DBNull.Value, out oData));
            Assert.Equal(new object[] { "" }, (object[])oData);
            Assert.Equal(0, oServer.GenericMethod(new object[] { "metodo" }, out oData, out stError));
            Assert.Equal(new object[] { "metodo" }, (object[])oData);
        }

        [Fact]
        public void BuscarFechaServidorReturnsTheServersClock()
        {
            // The one-minute margin each side allows for the time between the server reading its
            // clock and the test reading its own.
            Assert.InRange(Conectar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramBookkeepingIsForwardedAsArrays()
        {
            KNmRdeps oServer = Conectar();
            oServer.ActualizarSalidas("NOMINA");
            oServer.BuscarPathProgramaArreglo(new object[] { "NOMINA" }, "p", "A", "U01", out oData);
            // One joined string per program entry: the program, then the three parameters.
            Assert.Equal(new object[] { "NOMINA|p|A|U01" }, (object[])oData);
            Assert.Equal(2, oServer.GenerarRMT(new object[] { "a", "b" }));
        }

        [Fact]
        public void AsignaEmpresaSetsTheSessionsCompany()
        {
            KNmRdeps oServer = Conectar();
            oServer.AsignaEmpresa(new object[] { "01" });
            // The company set by AsignaEmpresa stays in the server session and fills the third
            // field.
            Assert.Equal("Nomina|juan|01|q", oServer.AS_GetRecords("Nomina", 1, out iCount, 0, "q", ref oParams, ref oOwner));
        }

        [Fact]
        public void EjecutarSQLReturnsCodeRowsAndError()
        {
            KNmRdeps oServer = Conectar();
            Assert.Equal(0, oServer.EjecutarSQL(new object[] { "SELECT 1" }, out oData, out stError));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])oData);
            Assert.Equal(1, oServer.EjecutarSQL(new object[] { "" }, out oData, out stError));
            Assert.Equal("Sentencia SQL vacía", stError);
        }

        /// <summary>
        /// Counts the stand-in's printed calls to one operation, and drops the server's session
        /// after the first has run, before its answer goes out.
        /// </summary>
        private class Corte : StringWriter
        {
            private readonly string operation;
            /// <summary>
            /// Counts matching lines; the test reads it afterwards.
            /// </summary>
            public int iVeces;

            public Corte(string operation) { this.operation = operation; }

            public override void WriteLine(string value)
            {
                if (value.StartsWith(operation + "(") && iVeces++ == 0) OperationContext.Current.Channel.Abort();
            }
        }

        [Fact]
        public void AWriteWhoseAnswerIsLostIsNotSentTwice()
        {
            // Console.Out is process-wide, so it is restored in finally even when an assertion
            // fails.
            TextWriter oConsola = Console.Out;
            try
            {
                KNmRdeps oServer = Conectar();
                Corte oCorte = new Corte("EjecutarSQL");
                Console.SetOut(oCorte);
                Assert.Throws<COMException>(() => oServer.EjecutarSQL(new object[] { "UPDATE NOMINA" }, out oData, out stError));
                // A count of 1 shows the write reached the server once and was not resent after
                // its answer was lost.
                Assert.Equal(1, oCorte.iVeces);
                oCorte = new Corte("AS_ApplyUpdates");
                Console.SetOut(oCorte);
                Assert.Throws<COMException>(() => oServer.AS_ApplyUpdates("Nomina", "delta", 0, out iCount, ref oOwner));
                Assert.Equal(1, oCorte.iVeces);
            }
            finally { Console.SetOut(oConsola); }
        }

        [Fact]
        public void AfterARestartAS_GetRecordsRetriesAndEjecutarSQLReconnectsWithoutResending()
        {
            KNmRdeps oServer = Conectar("ana");
            Reiniciar();
            // The new session has no user until someone logs in, so "ana" in the result shows the
            // login was replayed and the read retried. The company is "" because the new session
            // starts empty.
            Assert.Equal("Nomina|ana||q", oServer.AS_GetRecords("Nomina", 1, out iCount, 0, "q", ref oParams, ref oOwner));
            Reiniciar();
            // The first EjecutarSQL after the restart fails without being resent; the next one
            // succeeds on the reconnected session.
            Assert.Throws<COMException>(() => oServer.EjecutarSQL(new object[] { "SELECT 1" }, out oData, out stError));
            Assert.Equal(0, oServer.EjecutarSQL(new object[] { "SELECT 1" }, out oData, out stError));
        }

        [Fact]
        public void AReplayedLoginThatFailsRaisesItsText()
        {
            // The empty password makes this login return 1, which Conectar ignores. After the
            // restart, the replayed login fails too, and its error text is expected as the
            // exception message.
            KNmRdeps oServer = Conectar("ana", "");
            Reiniciar();
            Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => oServer.AS_GetRecords("Nomina", 1, out iCount, 0, "q", ref oParams, ref oOwner)).Message);
        }

        [Fact]
        public void FaultsReachTheCallerAsCOMExceptionWithTheServersText()
        {
            KNmRdeps oServer = new KNmRdeps();
            oServer.Set_Appserver("localhost:" + port, Servicio);
            Assert.Equal("Sesión no iniciada", Assert.Throws<COMException>(() => oServer.GenerarRMT(new object[] { 1 })).Message);
            Assert.Equal("El nombre del proveedor está vacío", Assert.Throws<COMException>(() => Conectar().AS_GetParams("", ref oOwner)).Message);
        }

        [Fact]
        public void AfterADropGenericGivesTheIdleMessageAndProgramLoginReturnsZeroWithTheError()
        {
            // Both clients are logged in; host.Close without a restart leaves nothing listening on
            // the port.
            KNmRdeps oServer = Conectar(), oOther = Conectar();
            host.Close();
            Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => oServer.Generic(new object[] { 1 }, out oData)).Message);
            // After the drop, ProgramLogin is expected to return 0 and report the failure only
            // through stError.
            Assert.Equal(0, oOther.ProgramLogin(new object[] { "juan", "clave" }, out oData, out stError));
            Assert.NotEmpty(stError);
        }
    }
}
