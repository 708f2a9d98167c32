// Stand-in for the application server, a host program that can't be had here. It answers the
// IKSoPaconWCF contract from its own state: a login pair, one in-memory SQLite database and one
// store of provider packets, both shared by all sessions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Mono.Data.Sqlite;
using KSoPaconBD.ServiceReference;

namespace AppServer
{
    // Mono sends a fault's own message only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKSoPaconWCF
    {
        static string user, password;
        static readonly SqliteConnection db = new SqliteConnection("Data Source=:memory:");
        static readonly Dictionary<string, object> providers = new Dictionary<string, object>();

        string sesion, salida;
        object[] empresa;

        public static ServiceHost Start(int port, string pUser, string pPassword)
        {
            user = pUser;
            password = pPassword;
            ServiceHost host = new ServiceHost(typeof(AppServer));
            host.AddServiceEndpoint(typeof(IKSoPaconWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/KSoPaconWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            using (ServiceHost host = Start(int.Parse(args[0]), args[1], args[2]))
            {
                Console.WriteLine("Servidor escuchando en el puerto " + args[0]);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }

        void Sesion()
        {
            if (sesion == null)
                throw new FaultException("Sesion no iniciada: ejecute ProgramLogin");
        }

        static object Packet(string ProviderName)
        {
            lock (providers)
            {
                if (!providers.TryGetValue(ProviderName, out object packet))
                    throw new FaultException("Proveedor desconocido: " + ProviderName);
                return packet;
            }
        }

        /// <summary>
        /// Runs the SQL and gives one string a result row, its values joined by tabs.
        /// </summary>
        static object[] Sql(string sql)
        {
            lock (db)
            {
                if (db.State != System.Data.ConnectionState.Open)
                    db.Open();
                List<object> rows = new List<object>();
                using (SqliteCommand cmd = new SqliteCommand(sql, db))
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        rows.Add(string.Join("\t", Enumerable.Range(0, reader.FieldCount).Select(i => reader[i])));
                }
                return rows.ToArray();
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN.Length == 2 && Equals(pDataIN[0], user) && Equals(pDataIN[1], password))
            {
                sesion = user;
                pDataOUT = new object[] { user };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave invalidos";
            return 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            lock (providers)
                providers[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            object packet = Packet(ProviderName);
            RecsOut = 1;
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return Data[0];
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            lock (providers)
                return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            return Packet(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            try
            {
                Sql(CommandText);
            }
            catch (SqliteException ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            salida = pStCodProg;
            Console.WriteLine("Salida de " + sesion + ": " + salida);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(codigo => (object)("programas/" + codigo + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = pDataIN;
            Console.WriteLine("Empresa de " + sesion + ": " + string.Join(",", empresa));
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            try
            {
                pDataOUT = Sql((string)pDataIN[0]);
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }
    }
}
