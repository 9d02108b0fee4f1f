// Stand-in for the application server that KNmRdeps talks to: a plain net.tcp host of
// IAppServerService that keeps each session's user and company and prints every call.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KNmRdepsBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        private static readonly List<string> providers = new List<string>();
        private string user;
        private string company = "";

        static void Main(string[] args)
        {
            string service = args.Length > 1 ? args[1] : "KNmRdepsWCF";
            Start(int.Parse(args[0]), service);
            Console.WriteLine("Escuchando en net.tcp://localhost:" + args[0] + "/" + service);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Start(int port, string service)
        {
            ServiceHost oHost = new ServiceHost(typeof(AppServerService));
            oHost.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/" + service);
            oHost.Open();
            return oHost;
        }

        private static string Text(object value)
        {
            object[] oArreglo = value as object[];
            if (value == null) return "null";
            return oArreglo == null ? Convert.ToString(value) : "{ " + string.Join(", ", Array.ConvertAll(oArreglo, Text)) + " }";
        }

        private static string Join(object[] first, object[] rest)
        {
            List<object> oItems = new List<object>(first);
            if (rest != null) oItems.AddRange(rest);
            return string.Join("|", oItems.ConvertAll(Text));
        }

        /// <summary>
        /// Prints the call, then refuses it when the session has not logged in.
        /// </summary>
        private void Log(string operation, params object[] args)
        {
            Console.WriteLine(operation + "(" + string.Join(", ", Array.ConvertAll(args, Text)) + ")");
            if (user == null) throw new FaultException("Sesión no iniciada");
        }

        private string Provider(string ProviderName)
        {
            if (string.IsNullOrEmpty(ProviderName)) throw new FaultException("El nombre del proveedor está vacío");
            lock (providers) if (!providers.Contains(ProviderName)) providers.Add(ProviderName);
            return ProviderName;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Provider(ProviderName);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Count;
            return Join(new object[] { Provider(ProviderName), user, company, CommandText }, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data);
            return Join(new object[] { Provider(ProviderName) }, Data);
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            lock (providers) return string.Join(";", providers.ToArray());
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName, OwnerData);
            return Join(new object[] { Provider(ProviderName), OwnerData }, null);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Join(new object[] { Provider(ProviderName), Row, RequestType, OwnerData }, null);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Provider(ProviderName);
            OwnerData = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin(" + Text(pDataIN) + ")");
            pDataOUT = null;
            pStError = "";
            if (pDataIN == null || pDataIN.Length < 2 || Convert.ToString(pDataIN[0]) == "" || Convert.ToString(pDataIN[1]) == "")
            {
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            user = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = Array.ConvertAll(pArrPrograma, p => (object)Join(new object[] { p, pStParams, pStTipUsua, pStCodUsua }, null));
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", (object)pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", (object)pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            if (pDataIN.Length > 0 && Convert.ToString(pDataIN[0]) != "") return 0;
            pDataOUT = null;
            pStError = "Sentencia SQL vacía";
            return 1;
        }

        public int GenericMethod(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Log("GenericMethod", (object)pDataIn);
            pDataOut = pDataIn;
            pStError = "";
            return 0;
        }
    }
}
