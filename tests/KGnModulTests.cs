using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using Xunit;

namespace KGnModulBD.Tests
{
    /// <summary>
    /// Each test joins a KGnModul to its own stand-in server on a free loopback port.
    /// </summary>
    public class KGnModulTests : IDisposable
    {
        /// <summary>
        /// The address is shared by the constructor, RestartServer and TimeOutAfterTheServerRuns,
        /// so a reopened host listens exactly where KGnModul already points.
        /// </summary>
        readonly string address;
        /// <summary>
        /// Not readonly because RestartServer and TimeOutAfterTheServerRuns replace it with a new
        /// host.
        /// </summary>
        ServiceHost host;
        readonly KGnModul modul = new KGnModul();

        public KGnModulTests()
        {
            // Binding port 0 lets the OS choose a free port, and the listener is stopped right
            // after it is read so the ServiceHost can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            address = "net.tcp://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/KGnModulWCF";
            listener.Stop();
            host = AppServer.Program.Open(address);
            modul.Set_Appserver(address, "");
        }

        public void Dispose()
        {
            // Abort drops the host at once instead of waiting for open sessions to end gracefully.
            modul.Dispose();
            host.Abort();
        }

        int Login(string password, out object dataOut, out string error)
        {
            return modul.ProgramLogin(new object[] { "ana", password }, out dataOut, out error);
        }

        void Login()
        {
            object dataOut;
            string error;
            // Asserting success here means a later failure in a test cannot come from a failed
            // login.
            Assert.Equal(0, Login("secreta", out dataOut, out error));
        }

        void RestartServer()
        {
            // Closing the host ends the per-session service instance, so the session KGnModul
            // holds is lost, and the new host's sessions start with no user.
            host.Close();
            host = AppServer.Program.Open(address);
        }

        /// <summary>
        /// Serves the stand-in again with every reply held back for 1.5 s, joins it anew and logs in,
        /// then gives the channel a 1 s timeout, so each later call times out after the server ran it.
        /// </summary>
        SlowReplies TimeOutAfterTheServerRuns()
        {
            host.Close();
            host = new ServiceHost(typeof(AppServer.KGnModulService));
            var replies = new SlowReplies();
            // The behavior registers SlowReplies as a dispatch inspector on this endpoint, so
            // every request is recorded and every reply is delayed.
            host.AddServiceEndpoint(typeof(ServiceReference.IKGnModulWCF), new NetTcpBinding(SecurityMode.None), address).EndpointBehaviors.Add(replies);
            host.Open();
            // KGnModul must join again because its session closed with the old host.
            modul.Set_Appserver(address, "");
            // The login runs before the 1 s timeout is set, so its 1.5 s delay does not make it
            // fail.
            Login();
            // KGnModul's private field "com" is read by reflection and cast to IContextChannel,
            // whose OperationTimeout can be lowered below the 1.5 s reply delay.
            var channel = (IContextChannel)typeof(KGnModul).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(modul);
            channel.OperationTimeout = TimeSpan.FromSeconds(1);
            return replies;
        }

        class SlowReplies : IEndpointBehavior, IDispatchMessageInspector
        {
            /// <summary>
            /// Holds the Action header of each request the server received, and the timeout tests
            /// count these to see whether a call was sent again; the lock guards against dispatch
            /// threads adding at the same time.
            /// </summary>
            public readonly List<string> Actions = new List<string>();

            public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
            {
                lock (Actions)
                    Actions.Add(request.Headers.Action);
                return null;
            }

            public void BeforeSendReply(ref Message reply, object correlationState)
            {
                // The sleep happens after the operation has run and before its reply leaves, so
                // the client times out on work already done.
                Thread.Sleep(1500);
            }

            public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
            {
                endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
            }

            public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }
            public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }
            public void Validate(ServiceEndpoint endpoint) { }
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

        [Fact]
        public void Calls_BeforeLogin_EndInTheServersFault()
        {
            var e = Assert.Throws<COMException>(() => modul.BuscarFechaServidor());
            Assert.Equal("Debe iniciar sesion antes de llamar a BuscarFechaServidor", e.Message);
        }

        [Fact]
        public void Generic_SendsItemsAfterUserAndCompany_AndDBNullAsEmptyString()
        {
            Login();
            modul.AsignaEmpresa(new object[] { "EMP01" });
            object dataOut;
            Assert.Equal(2, modul.Generic(new object[] { "uno", 2 }, out dataOut));
            Assert.Equal(new object[] { "ana", "EMP01", "uno", 2 }, (object[])dataOut);

            // DBNull.Value stands where an array is expected; a count of 1 and a trailing "" mean
            // it must travel as a one-item array holding an empty string.
            Assert.Equal(1, modul.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "ana", "EMP01", "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersClock()
        {
            Login();
            // Server and test read the same machine clock, and the ±1 minute window only absorbs
            // call latency.
            Assert.InRange(modul.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_ReachesTheServer()
        {
            Login();
            var console = Console.Out;
            var written = new StringWriter();
            Console.SetOut(written);
            try
            {
                modul.ActualizarSalidas("NMCONTRA");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("NMCONTRA", written.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsOnePathPerProgram()
        {
            Login();
            object dataOut;
            modul.BuscarPathProgramaArreglo(new object[] { "NMCONTRA", "NMLIQUID" }, "", "U", "ana", out dataOut);
            Assert.Equal(new object[] { "NMCONTRA.exe", "NMLIQUID.exe" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT_ReturnsTheCount_AndRefusesANonArray()
        {
            Login();
            Assert.Equal(3, modul.GenerarRMT(new object[] { 1, 2, 3 }));
            // A string where an array is expected must end in a COMException.
            Assert.Throws<COMException>(() => modul.GenerarRMT("1"));
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheData_OrOneWithTheServersText()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(0, modul.EjecutarSQL(new object[] { "SELECT 1", 7 }, out dataOut, out error));
            Assert.Equal(new object[] { "SELECT 1", 7 }, (object[])dataOut);

            Assert.Equal(1, modul.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("La sentencia SQL esta vacia", error);
        }

        [Fact]
        public void EjecutarSQL_AfterATimeout_IsNotSentAgain()
        {
            var replies = TimeOutAfterTheServerRuns();
            object dataOut;
            string error;
            Assert.Throws<COMException>(() => modul.EjecutarSQL(new object[] { "INSERT INTO salidas VALUES (1)" }, out dataOut, out error));
            // Exactly one EjecutarSQL request may reach the server; a resend after the timeout
            // would run the INSERT twice.
            Assert.Single(replies.Actions, action => action.EndsWith("/EjecutarSQL"));
        }

        [Fact]
        public void AS_ApplyUpdates_GetRecords_GetProviderNames_ShareAProvider()
        {
            Login();
            object ownerData = "";
            int errorCount;
            Assert.Equal(DBNull.Value, modul.AS_ApplyUpdates("dspClientes", new byte[] { 1, 2, 3 }, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);

            object parameters = 5;
            int recsOut;
            // The stored delta comes back, and the non-array Params value 5 is expected back as {
            // 5 }, so RecsOut is its length, 1.
            Assert.Equal(new byte[] { 1, 2, 3 }, modul.AS_GetRecords("dspClientes", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal(new object[] { 5 }, (object[])parameters);

            // Provider names outlive sessions and tests because the dictionary is static, so the
            // check is Contains rather than an exact list.
            Assert.Contains("dspClientes", ((string)modul.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_ApplyUpdates_AfterATimeout_IsNotSentAgain()
        {
            var replies = TimeOutAfterTheServerRuns();
            object ownerData = "";
            int errorCount;
            Assert.Throws<COMException>(() => modul.AS_ApplyUpdates("dspClientes", new byte[] { 1 }, 0, out errorCount, ref ownerData));
            Assert.Single(replies.Actions, action => action.EndsWith("/AS_ApplyUpdates"));
        }

        [Fact]
        public void AS_DataRequest_SendsTheItems_AndDBNullAsEmptyString()
        {
            Login();
            Assert.Equal("a,1", modul.AS_DataRequest("dspClientes", new object[] { "a", 1 }));
            // DBNull becomes one empty string, which string.Join turns into "".
            Assert.Equal("", modul.AS_DataRequest("dspClientes", DBNull.Value));
        }

        [Fact]
        public void AS_GetParams_RowRequest_Execute_ReturnWhatTheServerSends()
        {
            Login();
            object ownerData = "datos";
            Assert.Equal("datos", modul.AS_GetParams("dspClientes", ref ownerData));
            Assert.Equal("fila", modul.AS_RowRequest("dspClientes", "fila", 0, ref ownerData));

            object parameters = "";
            modul.AS_Execute("dspClientes", "UPDATE clientes", ref parameters, ref ownerData);
            Assert.Equal("UPDATE clientes", ownerData);
        }

        [Fact]
        public void Calls_AfterDispose_EndInACOMException()
        {
            Login();
            modul.Dispose();
            Assert.Throws<COMException>(() => modul.BuscarFechaServidor());
        }

        [Fact]
        public void AS_GetRecords_AfterALostSession_ReconnectsAndLogsInAgain()
        {
            Login();
            RestartServer();
            object parameters = 5, ownerData = "";
            int recsOut;
            // After the restart the new session has no user, so this call only succeeds if
            // KGnModul reconnects and logs in again; "dspSinDatos" is never stored, so the result
            // is null and RecsOut is 1 from the wrapped Params.
            Assert.Null(modul.AS_GetRecords("dspSinDatos", -1, out recsOut, 0, null, ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
        }

        [Fact]
        public void ProgramLogin_OnALostSession_ReturnsOneWithTheError()
        {
            Login();
            RestartServer();
            object dataOut;
            string error;
            // On a lost session ProgramLogin is expected to report failure as 1 with a non-empty
            // error rather than throw.
            Assert.Equal(1, Login("secreta", out dataOut, out error));
            Assert.NotEmpty(error);
        }
    }
}
