/*
 * Forwards COM calls to a session-based WCF channel held in com and turns WCF faults, channel
 * errors and timeouts into COMException. Set_Appserver creates the channel and has to run first.
 * ProgramLogin keeps its input in g_data_in so that InicializaServer can rebuild the channel and
 * replay the login. On a CommunicationException the provider calls other than AS_Execute reconnect
 * and retry once, and so does EjecutarSQL, while AS_Execute, Generic and the remaining application
 * calls only report the error. In AS_GetRecords, AS_DataRequest and Generic a DBNull argument is
 * sent as the one-element array {""}.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Xml.XPath;
using KactusDiscovery;

namespace KPnCppenBD
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("4EA09922-1F9F-4396-90B7-7E35C2999EB0"), ProgId("KPnCppenBD.KPnCppen")]
    public class KPnCppen : IKPnCppen, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the WCF service: null until Set_Appserver runs and replaced on every
        /// reconnect, so each member reads it at call time.
        /// </summary>
        private ServiceReference.IKPnCppenWCF com;
        /// <summary>
        /// Last payload passed to ProgramLogin, kept even when that login fails, and replayed by
        /// InicializaServer.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// g_data_out and g_Txterror only receive the results of the login replayed inside
        /// InicializaServer; g_Txterror becomes the COMException text when that login fails.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Last address and service given to Set_Appserver, reused to build the replacement
        /// channel.
        /// </summary>
        private string g_Direccion;
        private string g_Servicio;
        /// <summary>
        /// Text added after the exception type name when a timeout or channel error is reported; it
        /// tells the user the inactivity time was exceeded and asks them to log in again. The
        /// application members put two spaces between the type name and the text, the provider
        /// members none.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Leaves com null, so a forwarding member called before Set_Appserver hits a
        /// NullReferenceException, which its general handler reports as a COMException starting
        /// with that type name.
        /// </summary>
        public KPnCppen()
        {
        }

        /// <summary>
        /// Rebuilds the channel and logs in again after a dropped or timed-out session.
        /// Set_Appserver aborts the old channel in com.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_Direccion, g_Servicio);
            // Replays the last login payload saved by ProgramLogin, so the session must have
            // logged in once before a reconnect can work. A result of 1 aborts the retry with the
            // server's error text, and a login that failed in transport (0 with 0 as data, see
            // ProgramLogin) with the transport's error text.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1 || g_data_out is int)
            {
                // This COMException leaves the calling handler, so the original request is not
                // sent again.
                throw (new COMException(g_Txterror));
            }
        }

        #region Members from IAppServer

        /// <summary>
        /// Sends a delta of changes to a server provider. Handler order matters: FaultException
        /// derives from CommunicationException, so it must be caught first, and a fault means the
        /// server answered, so it is reported without reconnecting.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object lObjResult;

            try
            {
                lObjResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply becomes DBNull.Value, which COM interop passes as a null variant
                // rather than an empty one.
                return (lObjResult == null ? DBNull.Value : lObjResult);
            }
            catch (FaultException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Reconnects and resends the delta once; an exception from the resend is not
                // caught by the sibling handlers and reaches the caller unwrapped.
                InicializaServer();
                lObjResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return (lObjResult == null ? DBNull.Value : lObjResult);
            }
            catch (System.TimeoutException lExcepcion)
            {
                // The server may have applied the delta before the timeout, so it is not resent:
                // the session is rebuilt and the timeout is reported.
                InicializaServer();
                throw (new COMException(lExcepcion.GetType().FullName + Message));
            }
            catch (Exception lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + lExcepcion.Message));
            }
        }

        /// <summary>
        /// Fetches records from a server provider; Params is normalised first because the contract
        /// takes an object[].
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            object lObjResult;

            if (CommandText == null)
                CommandText = "";
            // DBNull becomes an empty string and then, not being an array, the one-element array
            // {""}; an object[] is sent as it is; any other value, such as 5, is wrapped as {5}.
            if (Params is DBNull)
                Params = "";
            object[] lObjParams;
            if (Params is object[] && !(Params is DBNull))
                lObjParams = (object[])Params;
            else
            {
                lObjParams = new object[1];
                lObjParams[0] = Params;
            }

            try
            {
                lObjResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lObjParams, ref OwnerData);
                // The caller's Params is reset to an empty string after the call; the array the
                // server returns in lObjParams is not handed back.
                Params = "";
                return lObjResult;
            }
            catch (FaultException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                lObjResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lObjParams, ref OwnerData);
                Params = "";
                return lObjResult;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                lObjResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref lObjParams, ref OwnerData);
                Params = "";
                return lObjResult;
            }
            catch (Exception lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + lExcepcion.Message));
            }

        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] lObjData;

            // The cast runs before the try, so a Data value that is neither DBNull nor an object[]
            // raises InvalidCastException to the caller without being wrapped; DBNull is sent as
            // {""}.
            if (!(Data is DBNull))
                lObjData = (object[])Data;
            else
            {
                lObjData = new object[1];
                lObjData[0] = "";
            }

            try
            {
                return (com.AS_DataRequest(ProviderName, lObjData));
            }
            catch (FaultException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // Channel errors are retried once on a rebuilt session, while a timeout below is
                // reported without reconnecting, leaving the current channel in place.
                InicializaServer();
                return (com.AS_DataRequest(ProviderName, lObjData));
            }
            catch (System.TimeoutException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + Message));
            }
            catch (Exception lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + lExcepcion.Message));
            }

        }

        public object AS_GetProviderNames()
        {
            try
            {
                return (com.AS_GetProviderNames());
            }
            catch (FaultException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return (com.AS_GetProviderNames());
            }
            catch (System.TimeoutException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + Message));
            }
            catch (Exception lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + lExcepcion.Message));
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return (com.AS_GetParams(ProviderName, ref OwnerData));
            }
            catch (FaultException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return (com.AS_GetParams(ProviderName, ref OwnerData));
            }
            catch (System.TimeoutException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + Message));
            }
            catch (Exception lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + lExcepcion.Message));
            }
        }

        /// <summary>
        /// AS_GetProviderNames, AS_GetParams and this call take no argument that needs normalising;
        /// each passes its values straight through and follows the reconnect-once rule of
        /// AS_DataRequest.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return (com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData));
            }
            catch (FaultException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return (com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData));
            }
            catch (System.TimeoutException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + Message));
            }
            catch (Exception lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + lExcepcion.Message));
            }
        }

        /// <summary>
        /// Runs a command on a provider without reconnecting: a channel error is reported with its
        /// own message, so no new session is built here.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.ServiceModel.CommunicationException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.TimeoutException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + Message));
            }
            catch (Exception lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + lExcepcion.Message));
            }
        }
        #endregion

        /// <summary>
        /// Logs in on the current channel and returns the server's result code, with its output
        /// array and error text in the out parameters.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the cast, so even a payload that fails the cast or is rejected
                // becomes the one InicializaServer replays.
                g_data_in = p_data_in;
                // A payload that is not an object[] fails here; the general handler reports it as
                // a COMException carrying the message only, without the type name.
                object[] lData_in = (object[])p_data_in;
                object[] lData_out;
                int liResult = com.ProgramLogin(lData_in, out lData_out, out p_txtError);
                p_data_out = lData_out;
                return liResult;
            }
            catch (FaultException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                // Transport failures during login do not throw. They return 0 with the error text
                // and 0 as data, which InicializaServer treats as a failed login.
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (System.TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 0;
            }
            catch (Exception lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
        }

        /// <summary>
        /// Sends a generic request and returns the server's code and output array; channel errors
        /// and timeouts are reported with the inactivity text and do not reconnect.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] lData_in;
            // DBNull is sent as {""}; any other value must be an object[], since this cast runs
            // outside the try and a failure reaches the caller unwrapped.
            if (pDataIN is DBNull)
            {
                lData_in = new object[1];
                lData_in[0] = "";
            }
            else
            {
                lData_in = (object[])pDataIN;
            }

            try
            {
                object[] lData_out;
                int liResult = com.Generic(lData_in, out lData_out);
                pDataOUT = lData_out;
                return liResult;
            }
            catch (FaultException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.ServiceModel.CommunicationException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + Message));
            }
            catch (System.TimeoutException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + Message));
            }
            catch (Exception lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + lExcepcion.Message));
            }
        }

        /// <summary>
        /// Returns the server's current date and time; no reconnect is attempted, and errors carry
        /// two spaces between type name and text.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.ServiceModel.CommunicationException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + Message));
            }
            catch (Exception lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + lExcepcion.Message));
            }

        }

        /// <summary>
        /// Replaces com with a channel to the new server, aborting the previous one. It must be
        /// called before any other member, because com starts out null.
        /// </summary>
        public void Set_Appserver(string pStDireccion, string pStServicio)
        {
            g_Direccion = pStDireccion;
            g_Servicio = pStServicio;
            // The old channel is aborted rather than closed because it may be faulted, and Close
            // on a faulted channel throws while Abort does not.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The contract requires a session, so each new channel starts a new server session and
            // an earlier login does not carry over, which is why InicializaServer logs in again
            // after this call.
            com = ((new ServiceWrapper<ServiceReference.IKPnCppenWCF>(pStDireccion, pStServicio)).Channel);
        }

        /// <summary>
        /// Passes a program code to the server with no reply; like BuscarPathProgramaArreglo,
        /// GenerarRMT and AsignaEmpresa, it does not reconnect on channel errors or timeouts.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.ServiceModel.CommunicationException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + Message));
            }
            catch (Exception lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + lExcepcion.Message));
            }
        }

        /// <summary>
        /// Sends a program array and user details and returns the server's output array; the cast
        /// runs inside the try, so a wrong argument type is reported as a COMException naming
        /// InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] lData_in = (object[])pArrPrograma;
                object[] lData_out;
                com.BuscarPathProgramaArreglo(lData_in, pStParams, pStTipUsua, pStCodUsua, out lData_out);
                pDataOUT = lData_out;
            }
            catch (FaultException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.ServiceModel.CommunicationException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + Message));
            }
            catch (Exception lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + lExcepcion.Message));
            }
        }

        /// <summary>
        /// Returns the integer the server answers for the given array, unchanged.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] lData_in = (object[])pDataIN;
                int liResult = com.GenerarRMT(lData_in);
                return liResult;
            }
            catch (FaultException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.ServiceModel.CommunicationException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + Message));
            }
            catch (Exception lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + lExcepcion.Message));
            }
        }

        /// <summary>
        /// Sends an array to the server and expects no reply; a non-array argument is reported as a
        /// COMException through the general handler.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] lData_in = (object[])pDataIN;
                com.AsignaEmpresa(lData_in);
            }
            catch (FaultException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.ServiceModel.CommunicationException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + Message));
            }
            catch (System.TimeoutException lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + Message));
            }
            catch (Exception lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + lExcepcion.Message));
            }
        }

        /// <summary>
        /// Runs an SQL request on the server and returns its code, output array and error text.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out String pStError)
        {
            try
            {
                object[] lData_in = (object[])pDataIN;
                object[] lData_out;
                int liResult = com.EjecutarSQL(lData_in, out lData_out, out pStError);
                pDataOUT = lData_out;
                return liResult;
            }
            catch (FaultException lExcepcion)
            {
                throw (new COMException(lExcepcion.Message));
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // After a channel error the session is rebuilt and the same request is sent once
                // more; lData_in is cast again because the first one is scoped to the try block.
                InicializaServer();
                object[] lData_in = (object[])pDataIN;
                object[] lData_out;
                int liResult = com.EjecutarSQL(lData_in, out lData_out, out pStError);
                pDataOUT = lData_out;
                return liResult;
            }
            catch (System.TimeoutException lExcepcion)
            {
                // The server may have run the statement before the timeout, so it is not run
                // again: the session is rebuilt and the timeout is reported.
                InicializaServer();
                throw (new COMException(lExcepcion.GetType().FullName + "  " + Message));
            }
            catch (Exception lExcepcion)
            {
                throw (new COMException(lExcepcion.GetType().FullName + "  " + lExcepcion.Message));
            }
        }



        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members

        /// <summary>
        /// Ends the channel without reconnecting: a faulted channel is aborted because Close would
        /// throw, and any other state is closed normally; com stays assigned afterwards.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                IClientChannel lChannel = (IClientChannel)com;
                if (lChannel.State == CommunicationState.Faulted)
                {
                    lChannel.Abort();
                }
                else
                {
                    lChannel.Close();
                }
            }
        }

        #endregion
    }
}
