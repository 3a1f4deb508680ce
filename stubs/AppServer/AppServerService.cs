// Stand-in for the Kactus application server: serves the IAppServerService contract over net.tcp on this machine,
// with each session's login and company, and a table of providers (lists of string records) kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmNciprBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        public static readonly List<string> Salidas = new List<string>();
        private static readonly Dictionary<string, List<string>> providers = new Dictionary<string, List<string>>();
        private string user;
        private object company;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            Open(port);
            Console.WriteLine("Servidor de aplicaciones escuchando en net.tcp://localhost:" + port + "/KNmNciprWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + port + "/KNmNciprWCF");
            host.Open();
            return host;
        }

        private void VerificaSesion()
        {
            if (user == null) throw new FaultException("Sesión no iniciada");
        }

        private List<string> Provider(string name)
        {
            VerificaSesion();
            if (!providers.TryGetValue(name, out var records)) providers[name] = records = new List<string>();
            return records;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null; pStError = "";
            string name = Convert.ToString(pDataIN[0]);
            if (name == "") { pStError = "Usuario o contraseña no válidos"; return 1; }
            user = name;
            pDataOUT = new object[] { user };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            VerificaSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            VerificaSesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            VerificaSesion();
            lock (Salidas) Salidas.Add(pStCodProg);
            Console.WriteLine("Salida del programa " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            VerificaSesion();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe" + (string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            VerificaSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            VerificaSesion();
            company = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            VerificaSesion();
            pDataOUT = null; pStError = "";
            string statement = Convert.ToString(pDataIN[0]);
            if (statement == "") { pStError = "Sentencia SQL vacía"; return 1; }
            pDataOUT = new object[] { statement, company };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (providers) Provider(ProviderName).Add(Convert.ToString(Delta));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            lock (providers)
            {
                var records = Provider(ProviderName);
                var taken = Count < 0 ? records : records.Take(Count).ToList();
                RecsOut = taken.Count;
                return string.Join("\n", taken);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            VerificaSesion();
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            VerificaSesion();
            lock (providers) return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (providers) return Provider(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            VerificaSesion();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (providers) Provider(ProviderName).Clear();
        }
    }
}
