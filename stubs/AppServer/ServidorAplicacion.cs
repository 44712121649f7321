// Stand-in for the application server (a whole business back end with its database), which is not
// rebuilt here. It hosts the contract IKPnCppenWCF over net.tcp and answers from what the caller
// sends, so that KPnCppenBD can run and be tested.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KPnCppenBD.ServiceReference;

namespace AppServer
{
    // Mono passes a FaultException's message on to the client only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKPnCppenWCF
    {
        // Shared by all sessions, as a database would be.
        private static readonly Dictionary<string, byte[]> g_Proveedores = new Dictionary<string, byte[]>();
        public static readonly List<string> Salidas = new List<string>();
        // The session channels of every host, aborted when their host closes.
        private static readonly List<OperationContext> g_Sesiones = new List<OperationContext>();

        private string g_Usuario;
        private string g_Empresa = "";

        public ServidorAplicacion()
        {
            lock (g_Sesiones)
                g_Sesiones.Add(OperationContext.Current);
        }

        /// <summary>
        /// Opens the service at net.tcp://{pDireccion}/{pServicio}; closing the host drops every session.
        /// </summary>
        public static ServiceHost Iniciar(string pDireccion, string pServicio)
        {
            ServiceHost lHost = new ServiceHost(typeof(ServidorAplicacion));
            lHost.AddServiceEndpoint(typeof(IKPnCppenWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + pDireccion + "/" + pServicio);
            // Mono's ServiceHost leaves the sessions' sockets open when it closes; they are dropped here.
            lHost.Closing += (pSender, pArgs) =>
            {
                lock (g_Sesiones)
                {
                    foreach (OperationContext lSesion in g_Sesiones.Where(lSesion => lSesion.Host == pSender))
                        lSesion.Channel.Abort();
                    g_Sesiones.RemoveAll(lSesion => lSesion.Host == pSender);
                }
            };
            lHost.Open();
            return lHost;
        }

        public static void Main(string[] args)
        {
            ServiceHost lHost = Iniciar(args[0], args[1]);
            Console.WriteLine("Servidor en net.tcp://" + args[0] + "/" + args[1] + "; Enter para terminar");
            // With no console to read from, it runs until it is killed.
            if (Console.ReadLine() == null)
                Thread.Sleep(Timeout.Infinite);
            lHost.Close();
        }

        private void Registrar(string pStLlamada, bool pBoValidar = true)
        {
            Console.WriteLine(pStLlamada);
            if (pBoValidar && g_Usuario == null)
                throw new FaultException("La sesion no ha iniciado: ejecute ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string lStUsuario = Convert.ToString(pDataIN[0]);
            Registrar("ProgramLogin " + lStUsuario, false);
            if (lStUsuario == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario no informado";
                return 1;
            }
            g_Usuario = lStUsuario;
            pDataOUT = new object[] { lStUsuario };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor", false);
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa " + pDataIN[0]);
            g_Empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string lStSQL = Convert.ToString(pDataIN[0]);
            Registrar("EjecutarSQL " + lStSQL);
            if (lStSQL == "")
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = new object[] { lStSQL, g_Usuario, g_Empresa };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic " + pDataIN.Length);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas " + pStCodProg);
            lock (Salidas)
                Salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo " + pArrPrograma.Length);
            pDataOUT = pArrPrograma.Select(lCodigo => (object)("/programas/" + lCodigo + "/" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT " + pDataIN.Length);
            return pDataIN.Length;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates " + ProviderName);
            lock (g_Proveedores)
                g_Proveedores[ProviderName] = (byte[])Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords " + ProviderName + " " + CommandText);
            byte[] lDatos;
            lock (g_Proveedores)
                if (!g_Proveedores.TryGetValue(ProviderName, out lDatos))
                    lDatos = new byte[0];
            // RecsOut tells how many params arrived.
            RecsOut = Params.Length;
            return lDatos;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            lock (g_Proveedores)
                return string.Join(",", g_Proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams " + ProviderName);
            return "Params " + ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest " + ProviderName);
            return ProviderName + " " + Row + " " + RequestType;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest " + ProviderName);
            return ProviderName + " " + string.Join(",", Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute " + ProviderName + " " + CommandText);
            Params = ProviderName + " " + CommandText + " " + Params;
        }
    }
}
