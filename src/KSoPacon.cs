/*
 * Exposes a session-based WCF service to COM clients. KSoPacon implements IKSoPacon and IAppServer
 * by forwarding each call to an IKSoPaconWCF channel and turning exceptions into COMException.
 * Set_Appserver builds the channel and ProgramLogin opens the server session. Both keep their
 * inputs in fields so that InicializaServer can rebuild the channel and log in again when a call
 * fails. Most IAppServer methods then resend the call once after a CommunicationException, while
 * the IKSoPacon methods mostly just report the failure. Dispose closes the channel, or aborts it
 * if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using KSoPaconBD.ServiceReference;
using Midas;
using KactusDiscovery;


namespace KSoPaconBD
{
    /// <summary>
    /// Interface con la clase ActiveX que realiza la conexion WCF contra el servidor MIDAS.
    /// </summary>
    [ComVisible(true), Guid("6C831596-0F23-442F-81FD-E2CE47E70CE2"), ClassInterface(ClassInterfaceType.AutoDual), ProgId("KSoPaconBD.KSoPacon")]
    public class KSoPacon: IKSoPacon, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel to the service, null until Set_Appserver runs. Every forwarding method
        /// dereferences it inside its try, so calling one earlier ends in a NullReferenceException
        /// that the general catch turns into a COMException.
        /// </summary>
        private IKSoPaconWCF com;
        /// <summary>
        /// Login input kept by ProgramLogin so that InicializaServer can send the same login again
        /// after a reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the output and error text of a replayed login. Only g_Txterror is read, and only
        /// when the replayed login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Endpoint arguments stored by Set_Appserver and passed back to it by InicializaServer.
        /// </summary>
        private string g_valueA;
        private string g_valueB;
        /// <summary>
        /// Inactivity notice appended to the exception's full type name for timeouts and, in the
        /// IKSoPacon methods, for connection errors. In AS_DataRequest a timeout gives
        /// "System.TimeoutException" directly followed by this text, while BuscarFechaServidor and
        /// the methods after it put two spaces between them.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// COM creation needs this parameterless constructor. Nothing is connected yet, so
        /// Set_Appserver and then ProgramLogin have to be called before the data methods.
        /// </summary>
        public KSoPacon()
        {
        }



        /// <summary>
        /// Rebuilds the channel from the stored endpoint values and replays the stored login. Only
        /// a return of 1 counts as failure and raises a COMException with the server's error text.
        /// A communication failure during the replay makes ProgramLogin return 0, so nothing is
        /// raised here, and the caller's retry still runs on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_valueA, g_valueB);
            if( ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }
        /// <summary>
        /// Stores the endpoint arguments before building the channel so that a later
        /// InicializaServer reuses them.
        /// </summary>
        public void Set_Appserver(string valueA, string valueB)
        {
            g_valueA = valueA;
            g_valueB = valueB;
            // The old channel is aborted and a new one replaces it; the service contract requires
            // a session, so the server state from the earlier login does not carry over and a
            // login has to follow.
            if (this.com != null)
                ((IClientChannel)this.com).Abort();
            this.com = new ServiceWrapper<IKSoPaconWCF>(valueA, valueB).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Sends the client's delta to the server. A dropped channel is retried once after a
        /// reconnect; a failure during that retry is not caught here and reaches the client as it
        /// is. After a timeout the channel is rebuilt but the delta is not sent again, since the
        /// server may already have applied it.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object obj;
            try
            {
                obj = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply becomes DBNull.Value, which COM callers receive as a null variant
                // rather than an empty one.
                if (obj == null)
                    return DBNull.Value;
                else
                    return obj;
            }

            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // above the next one; otherwise a server-side fault would trigger a reconnect and
                // a resend.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                this.InicializaServer();
                obj = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData); 
                if (obj == null)
                    return DBNull.Value;
                else
                    return obj;
            }
            catch (TimeoutException ex)
            {
                this.InicializaServer();
                throw new COMException(ex.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Shapes the arguments into what the contract expects, then fetches records. Unlike the
        /// other methods, it also reconnects and resends after a timeout. On every path that
        /// returns, Params comes back as an empty string instead of the server's parameter array.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract takes a string, so a missing command text is sent as an empty one.
            if (CommandText == null) { CommandText = ""; };
            // A null variant becomes an empty string, which the next step wraps into a one-element
            // array, so the server receives {""}.
            if (Params is DBNull) Params = "";
            object[] objs;
            // An array is sent as it is, and any other value is wrapped; for example, Params = 5
            // is sent as {5}.
            if (Params is object[] && !(Params is DBNull))
                objs = (object[])Params;

            else
            {
                objs = new object[] { Params };
            }
            object obj;
            try
            {
                obj = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objs, ref OwnerData) ;
                Params = "";
                return obj;
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {
                this.InicializaServer();
                obj = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objs, ref OwnerData);
                Params = "";
                return obj;
            }
            catch (TimeoutException ex)
            {
                // This second request is outside any try, so if it fails too, the raw exception
                // reaches the caller.
                this.InicializaServer();
                obj = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref objs, ref OwnerData);
                Params = "";
                return obj;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Data must be DBNull or an object array. A null variant is sent as {""}. Anything else is
        /// cast before the try, so a wrong type raises InvalidCastException without the
        /// COMException wrapping.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] objs;
            if (Data is DBNull)
            {
                objs = new object[] { "" };
            }
            else 
            { 
                objs = (object[])Data;
            };
            

            try
            {
                return this.com.AS_DataRequest(ProviderName, objs);
               
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }

            catch (CommunicationException ex)
            {
                // After the reconnect, the same array is sent once more, and a failure here is not
                // caught.
                this.InicializaServer();                 
                return this.com.AS_DataRequest(ProviderName, objs);

            }
            catch (TimeoutException ex)
            {
                // A timeout is reported without reconnecting. If it left the channel faulted, the
                // next call fails with a CommunicationException and takes the reconnect path
                // instead.
                throw new COMException(ex.GetType().FullName + Message);

            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
            
        }

        /// <summary>
        /// Reads the provider list and, after a communication error, reconnects and asks once more.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {

                return this.com.AS_GetProviderNames(); 
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                this.InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);

            }
 
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Follows the same pattern: one reconnect and resend after a communication error, with
        /// OwnerData passed through by reference.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {

                return this.com.AS_GetParams(ProviderName, ref OwnerData); 
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                this.InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);

            }
           
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Same single reconnect and resend as AS_GetParams. Row and RequestType are forwarded
        /// unchanged.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {

                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); 
            }

            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                this.InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);

            }
           
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Never reconnects. A communication error is reported with only its message, so the
        /// command is sent at most once per call.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
 
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }    
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);

            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #region
        /// <summary>
        /// Logs in on the current channel, and p_data_in must be an object array. Communication
        /// errors and timeouts are not raised: they return 0, put the integer 0 in p_data_out and
        /// put the error text in p_txtError. Faults and other errors become a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Stored before the call, so even a login that fails is the one InicializaServer
                // replays.
                g_data_in = p_data_in;
                int retorno = this.com.ProgramLogin((object[])p_data_in, out object[] data_out, out p_txtError);
                p_data_out = data_out;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                p_data_out =0 ;
                p_txtError =ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;

            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }


        }

        /// <summary>
        /// Sends a free-form request and returns the server's code and output array. DBNull input
        /// is sent as {""}; other input must be an object array, and that cast happens before the
        /// try. There is no reconnect, and connection errors and timeouts both become a
        /// COMException with the inactivity notice.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] objs;
            if (pDataIN is DBNull)
            {
                objs = new object[] { "" };
            }
            else
            {
                objs = (object[])pDataIN;
            };

            try
            {
                int retorno = this.com.Generic(objs, out object[] objs1);
                pDataOUT = objs1;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);

            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the server's date and time. Every failure becomes a COMException, carrying the
        /// inactivity notice for connection errors and timeouts.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
 
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Forwards the code with no reconnect on any error, using the same exception mapping as
        /// BuscarFechaServidor.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// The cast of pArrPrograma is inside the try, so a wrong type ends as a COMException whose
        /// text names InvalidCastException.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] objs = (object[])pArrPrograma;
                this.com.BuscarPathProgramaArreglo(objs, pStParams, pStTipUsua, pStCodUsua, out object[] objs1);

                pDataOUT = objs1;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Same shape as BuscarPathProgramaArreglo: the input is cast inside the try, the server's
        /// integer is returned, and there is no reconnect.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
 
            try
            {
 
                object[] objs = (object[])pDataIN;
                return this.com.GenerarRMT(objs);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Same as GenerarRMT, but nothing is returned.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] objs = (object[])pDataIN;
                this.com.AsignaEmpresa(objs);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message) ;
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Runs SQL on the server. A dropped channel is retried once after a reconnect, and the
        /// input is cast again inside that handler. After a timeout the channel is rebuilt but the
        /// statement is not sent again, since the server may already have run it.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] objs = (object[])pDataIN;
                int retorno =this.com.EjecutarSQL(objs, out object[] objs1, out pStError);
                pDataOUT = objs1;
                return retorno;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                this.InicializaServer();
                // The array from the try block is out of scope here, so the input is cast again
                // before the resend.
                object[] objs = (object[])pDataIN;
                int retorno = this.com.EjecutarSQL(objs, out object[] objs1, out pStError);
                pDataOUT = objs1;
                return retorno;
            }
            catch (TimeoutException ex)
            {
                this.InicializaServer();
                throw new COMException(ex.GetType().FullName + "  " + Message);

            }

            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion
        /// <summary>
        /// Closes the channel normally unless it has faulted. A faulted channel can only be
        /// aborted, because Close would throw on it.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }

    }
}
