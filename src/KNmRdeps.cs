/*
 * Acts as a COM-callable client proxy: each member forwards its arguments over the WCF channel
 * held in com to a session-bound service and hands the reply back to the COM caller. Variant-style
 * arguments are turned into object arrays before sending. Service faults, dropped links and
 * timeouts are rethrown as COMException. Some members recover through InicializaServer, which
 * rebuilds the channel from the saved server and service names and replays the last login payload.
 * Some of those then retry the call once, and others throw anyway. Callers must use Set_Appserver
 * first, then ProgramLogin, then the other members, and finish with Dispose.
 */
using System;
using System.Runtime.InteropServices;

using System.ServiceModel;
using KNmRdepsBD.ServiceReference;
using KactusDiscovery;

namespace KNmRdepsBD
{
    /// <summary>
    /// AutoDual exposes every public member to COM through a generated dual interface, including
    /// the Midas.IAppServer members, and not only IKNmRdeps.
    /// </summary>
    [Guid("65F832BF-5410-4036-98BC-E57C4D78A22E"),
    ClassInterface(ClassInterfaceType.AutoDual),
    ProgId("KNmRdepsBD.KNmRdeps")]
    [ComVisible(true)]
    public class KNmRdeps : IKNmRdeps, Midas.IAppServer, IDisposable
    {
        #region Variables



        /// <summary>
        /// Stays null until Set_Appserver runs. Each reconnect swaps it for a new channel, so it
        /// always points at the latest session.
        /// </summary>
        private ServiceReference.IAppServerService com;

        /// <summary>
        /// Holds the payload of the most recent ProgramLogin call. InicializaServer replays it to
        /// log in again on a fresh channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two only receive the outputs of the replayed login. g_Txterror becomes the message
        /// when that login fails.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Saved by Set_Appserver so that InicializaServer can rebuild the channel without the
        /// caller passing the names again.
        /// </summary>
        private string g_servidor, g_servicio;

        #endregion


        #region Implementacion de Contrato Midas AppSever

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try {                 
                
                // A null result from the service is replaced with DBNull.Value, so the COM caller
                // never receives a null reference.
                object obj = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData); return ((obj == null) ? DBNull.Value : obj);
            }

            catch (System.ServiceModel.FaultException e)
            {
                // FaultException derives from CommunicationException, so it must be caught first.
                // Server-side faults pass only their message through and never trigger a
                // reconnect.
                throw new COMException(e.Message);              
            }

            catch (System.ServiceModel.CommunicationException e)
            {
                // Reconnects and logs in again, but does not resend: the server may already have
                // applied the delta.
                InicializaServer();
                throw new COMException(e.Message);
            }
                    
            catch (System.TimeoutException e)
            {
                // A timeout also reconnects before reporting the inactivity message. If the
                // replayed login fails, its COMException propagates instead of this one.
                InicializaServer();
                throw new COMException(e.GetType().FullName + MensajeInactividad);
                     
            }

            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText becomes an empty string and a DBNull Params becomes "", which the
            // next step wraps as a one-element array.
            if (CommandText == null) CommandText = "";
            if (Params is System.DBNull) Params = "";


            object[] oArreglo;
            // An object array is sent as it is. Any other value is wrapped as element zero. For
            // example, Params = 5 becomes {5}, DBNull becomes {""} and null becomes {null}.
            if (Params is Object[] && !(Params is DBNull)) oArreglo = (object[])Params;
            else
            {
                oArreglo = new object[1];
                oArreglo[0] = Params;
            }
            

            // On success the caller's Params is reset to "". Whatever the service writes back into
            // oArreglo is not returned to COM.
            try { object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oArreglo, ref OwnerData); Params = ""; return obj; }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);               
            }

            catch (System.ServiceModel.CommunicationException)
            {
                // A dropped link leads to a reconnect, then one retry of the same request. An
                // exception from the retry escapes the sibling catch clauses, so it reaches COM
                // unwrapped.
                InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oArreglo, ref OwnerData); Params = ""; return obj;              
            }

            catch (System.TimeoutException)
            {
                // A timeout gets the same single reconnect and retry as a dropped link.
                InicializaServer();
                object obj = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref oArreglo, ref OwnerData); Params = ""; return obj;                      
            }

            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }


        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] oArreglo;
            // Any non-DBNull Data must already be an object array. The cast sits outside the try,
            // so a wrong type surfaces as a plain InvalidCastException, not a COMException.
            if (!(Data is System.DBNull)) oArreglo = (object[])Data;
            else
            {
                oArreglo = new object[1];
                oArreglo[0] = "";
            }           
            
            try { return com.AS_DataRequest(ProviderName, oArreglo); }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);              
            }

            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Retried once after reconnecting. A second failure propagates unwrapped.
                return com.AS_DataRequest(ProviderName, oArreglo);                          

            }

            catch (System.TimeoutException e)
            {
                // Unlike a dropped link, a timeout here reports the inactivity message without
                // reconnecting.
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }

            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }


        public object AS_GetProviderNames()
        {
            try { return com.AS_GetProviderNames(); }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);               
            }

            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // The same single reconnect and retry applies as in AS_DataRequest.
                return com.AS_GetProviderNames();                             
            }

            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }

            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }


        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try { return com.AS_GetParams(ProviderName, ref OwnerData); }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);              
            }

            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }

            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }

            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }


        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try { return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);               
            }

            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }

            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }

            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params,
        ref object OwnerData)
        {
            // A dropped link is reported without any reconnect, so the session stays broken until
            // the caller logs in again.
            try { com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }
           
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);              
            }

            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.Message);
            }

            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }

            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }


        #endregion
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            // Only this member's general catch reports the bare message with no exception type
            // name. A non-array payload therefore shows only the cast message.
            try
            {
                // The payload is stored before the call so that later reconnects can replay it
                // even if this login fails.
                g_data_in = p_data_in;               
                object[] oArreglo = (object[])p_data_in;
                object[] oRetorno;
                // InicializaServer treats a return of 1 as a failed login.
                int iRetorno = com.ProgramLogin(oArreglo, out oRetorno, out p_txtError);
                p_data_out = oRetorno;
                return iRetorno;
            }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);                
            }

            catch (System.ServiceModel.CommunicationException e)
            {
                // Transport failures do not throw. The method returns 0, sets p_data_out to a
                // boxed 0 instead of an array, and sets the error text. Because of this, a
                // replayed login over a dead link does not make InicializaServer throw.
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

            catch (Exception e)
            { throw new COMException(e.Message); }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] oArreglo;
            // DBNull becomes {""}. Any other non-array value fails the cast before the try, so it
            // escapes as an InvalidCastException.
            if (!(pDataIN is System.DBNull)) oArreglo = (Object[])pDataIN;
            else { oArreglo = new object[1]; oArreglo[0] = ""; }
            try {
                object[] oRetorno;
                int iRetorno = com.Generic(oArreglo, out oRetorno); pDataOUT = oRetorno;
                return iRetorno;
            }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);               
            }

            catch (System.ServiceModel.CommunicationException e)
            {
                // This member does no reconnect. Dropped links and timeouts both report the
                // inactivity message after the exception type name.
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }

            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + MensajeInactividad);
            }

            catch (Exception e)
            { throw new COMException(e.GetType().FullName + e.Message); }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                // No reconnect is tried here. The remaining members separate the type name and
                // text with two spaces.
                return com.BuscarFechaServidor();
            }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);                
            }

            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);                
            }

            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // The cast is inside the try, so a non-array argument reaches COM as a
                // COMException whose text names InvalidCastException.
                object[] arreglo = (object[])pArrPrograma;
                object[] data;
                com.BuscarPathProgramaArreglo(arreglo, pStParams, pStTipUsua, pStCodUsua, out data);
                pDataOUT = data;
            }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);                
            }

            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // A non-array pDataIN fails here and is reported through the general catch with
                // its type name.
                return com.GenerarRMT((object[])pDataIN);
            }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);                
            }

            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);                
            }

            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        /// <summary>
        /// One of the few non-AS calls that reconnects after a drop or timeout. The SQL is not
        /// sent again, because a statement that already ran on the server would run twice.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] arreglo = (object[])pDataIN;
                object[] arregloTMP;
                int iTMP = com.EjecutarSQL(arreglo, out arregloTMP, out pStError);
                pDataOUT = arregloTMP;
                return iTMP;
            }
   
            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);                
            }

            catch (System.ServiceModel.CommunicationException e)
            {
                // The session is restored for the caller's next call. A failed re-login replaces
                // the inactivity message with the server's error text.
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (System.TimeoutException e)
            {
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }
        }

        public int GenericMethod(object pDataIn, out object pDataOut, out string pStError)
        {          
            try
            {
                // The cast is inside the try, so a bad input type becomes a COMException naming
                // InvalidCastException. No reconnect is done on any failure.
                object[] arreglo = (object[])pDataIn;
                object[] arregloTMP;
                int iTMP = com.GenericMethod(arreglo, out arregloTMP, out pStError);
                pDataOut = arregloTMP;
                return iTMP;
            }

            catch (System.ServiceModel.FaultException e)
            {
                throw new COMException(e.Message);                
            }

            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (System.TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + MensajeInactividad);
            }

            catch (Exception e)
            { throw new COMException(e.GetType().FullName + "  " + e.Message); }

            
        }


        #region metodos auxiliar

        /// <summary>
        /// The text is appended after the exception type name whenever a drop or timeout is
        /// reported to COM.
        /// </summary>
        String MensajeInactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Leaves com null, so any call before Set_Appserver hits a NullReferenceException. The
        /// general catch reports it as a COMException.
        /// </summary>
        public KNmRdeps()
        {

        }


        private void InicializaServer()
        {
            // Set_Appserver runs first, so the replayed login goes over the new channel and not
            // the failed one.
            Set_Appserver(g_servidor, g_servicio);
            // Only a return of 1 counts as failure. A 0 from ProgramLogin's own transport handling
            // passes silently, leaving the session unauthenticated.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
        }


        /// <summary>
        /// Must be called before any other member. Each call aborts the previous channel and
        /// replaces com.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            g_servidor = pStServidor;
            g_servicio = pStServicio;
            // Abort is used rather than Close because Close on a faulted WCF channel throws, and a
            // reconnect is often called for exactly that state.
            if (com != null) ((System.ServiceModel.ICommunicationObject)com).Abort();
            com = new ServiceWrapper<ServiceReference.IAppServerService>(pStServidor, pStServicio).Channel;
        }


        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        public void Dispose()
        {
            
            if (com != null)
            {
                // A faulted channel can only be aborted. Close would throw here, while on a
                // healthy channel it ends the session in an orderly way.
                if (((System.ServiceModel.IClientChannel)com).State == System.ServiceModel.CommunicationState.Faulted)
                {
                    ((System.ServiceModel.IClientChannel)com).Abort();
                }
                else
                {
                    ((System.ServiceModel.IClientChannel)com).Close();
                }
            }
        }

        #endregion
    }
}
