// Stand-in for the application server that serves IKGnModulWCF, which is not part of this project:
// a per-session service over NetTcpBinding whose answers come from what each call sends and what
// its session holds. It has no database and runs no SQL.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KGnModulBD.ServiceReference;

namespace AppServer
{
    // Under Mono only with IncludeExceptionDetailInFaults does a FaultException's own text reach the client.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KGnModulService : IKGnModulWCF
    {
        /// <summary>
        /// Deltas kept by provider name for as long as the server runs, across sessions.
        /// </summary>
        static readonly ConcurrentDictionary<string, object> providers = new ConcurrentDictionary<string, object>();

        string user;
        string company;

        void RequireLogin(string operation)
        {
            if (user == null)
                throw new FaultException("Debe iniciar sesion antes de llamar a " + operation);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string login = Convert.ToString(pDataIN[0]), password = Convert.ToString(pDataIN[1]);
            pDataOUT = null;
            pStError = "";
            if (login == "" || password == "")
            {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            user = login;
            pDataOUT = new object[] { user };
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RequireLogin("AsignaEmpresa");
            company = Convert.ToString(pDataIN[0]);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            RequireLogin("Generic");
            pDataOUT = new object[] { user, company }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            RequireLogin("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            RequireLogin("ActualizarSalidas");
            Console.WriteLine("ActualizarSalidas: usuario " + user + ", programa " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            RequireLogin("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(codigo => (object)(codigo + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            RequireLogin("GenerarRMT");
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            RequireLogin("EjecutarSQL");
            pDataOUT = null;
            pStError = "";
            if (Convert.ToString(pDataIN[0]) == "")
            {
                pStError = "La sentencia SQL esta vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            RequireLogin("AS_ApplyUpdates");
            providers[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            RequireLogin("AS_GetRecords");
            RecsOut = Params.Length;
            object delta;
            return providers.TryGetValue(ProviderName, out delta) ? delta : null;
        }

        public object AS_GetProviderNames()
        {
            RequireLogin("AS_GetProviderNames");
            return string.Join(",", providers.Keys);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            RequireLogin("AS_DataRequest");
            return string.Join(",", Data);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            RequireLogin("AS_GetParams");
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            RequireLogin("AS_RowRequest");
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            RequireLogin("AS_Execute");
            OwnerData = CommandText;
        }
    }

    public static class Program
    {
        public static ServiceHost Open(string address)
        {
            var host = new ServiceHost(typeof(KGnModulService));
            host.AddServiceEndpoint(typeof(IKGnModulWCF), new NetTcpBinding(SecurityMode.None), address);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "net.tcp://localhost:1495/KGnModulWCF";
            Open(address);
            Console.WriteLine("AppServer stand-in listening at " + address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
