/*
 * Exposes a remote service to COM clients. Each public method forwards its arguments to the
 * service channel held in com and turns service errors into COMException, so COM callers see a
 * failed HRESULT with a message. Set_Appserver must run first to build the channel, and
 * ProgramLogin must run after it. Together they record the server, port and login payload that
 * InicializaServer later replays to rebuild the channel and log in again. Some methods reconnect
 * this way on a CommunicationException and repeat the call once; others only report the error. COM
 * variants arrive as object and are cast to, or wrapped into, object[] before forwarding.
 */
using System;
using System.Runtime.InteropServices;

namespace KWfNtareBD
{
    /// <summary>
    /// AutoDual exposes the class's public members through a dual interface, so COM clients can
    /// bind early or late. Registered clients look up this class by its Guid and ProgId, so
    /// changing either breaks existing registrations.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("308BB591-7DE7-4872-BBC1-A2B502561520")]
    [ProgId("KWfNtareBD.KWfNtare")]
    public class KWfNtare : IKWfNtare, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The channel every forwarded call goes through. It is null until Set_Appserver runs, and
        /// it is replaced each time Set_Appserver runs, including the reconnects made by
        /// InicializaServer.
        /// </summary>
        ServiceReference.IKactusWcfService com;
        /// <summary>
        /// Appended after the exception type name for timeout and communication errors, in place of
        /// the exception's own message.
        /// </summary>
        String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// The last payload handed to ProgramLogin, kept so InicializaServer can replay the login
        /// after a reconnect.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receives the output of a replayed login in InicializaServer; nothing else reads it.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Receives the error text of a replayed login; InicializaServer uses it as the
        /// COMException message when that login returns 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Server and port stored by Set_Appserver, reused by InicializaServer to build a fresh
        /// channel.
        /// </summary>
        private string g_servidor;
        private string g_puerto;

        /// <summary>
        /// Sends a batch of changes to the service. On a communication failure it reconnects and
        /// resends the same Delta once. The resend sits outside the try, so a second failure
        /// reaches the COM caller as the raw service exception, not as a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object ret = com.AS_ApplyUpdates(
                                                 ProviderName,
                                                 Delta,
                                                 MaxErrors,
                                                 out ErrorCount,
                                                 ref OwnerData

                                                 );
                // A null result becomes DBNull.Value, so COM callers receive a null variant
                // (VT_NULL) rather than an empty one.
                return (ret == null ? DBNull.Value : ret);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // FaultException derives from CommunicationException, so this clause must stay
                // ahead of the CommunicationException clause. That way, faults reported by the
                // server pass through with the server's message instead of triggering a reconnect
                // and resend.
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // InicializaServer rebuilds the channel and replays the stored login. If that
                // login returns 1, it throws COMException itself and the resend below never runs.
                InicializaServer();
                object ret = com.AS_ApplyUpdates(
                                                                ProviderName,
                                                                Delta,
                                                                MaxErrors,
                                                                out ErrorCount,
                                                                ref OwnerData

                                                                );
                return (ret == null ? DBNull.Value : ret);
            }
            catch (System.TimeoutException ke)
            {
                // The channel is rebuilt so that later calls start on a fresh session, but this
                // update is not resent. The caller gets the exception type name followed by
                // Message.
                InicializaServer();
                throw new COMException(ke.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The service takes Params as object[] while COM passes a single variant, so it is
        /// normalized first. For example, DBNull becomes "" and then {""}; 42 becomes {42}; an
        /// object[] is passed as is. Both communication failures and timeouts lead to a reconnect
        /// and one repeated request.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string.
            if (CommandText == null) CommandText = "";
            if (Params is System.DBNull) Params = "";

            object[] p;
            if (Params is object[] && !(Params is System.DBNull))
                p = (object[])Params;
            else
            {
                // A scalar or string parameter is wrapped into a one-element array.
                p = new object[1];
                p[0] = Params;
            }
            try
            {
                object ret = com.AS_GetRecords(
                                                               ProviderName,
                                                               Count,
                                                               out RecsOut,
                                                               Options,
                                                               CommandText,
                                                               ref p,
                                                               ref OwnerData
                                                                );
                // Params is reset to "" after every successful call, so anything the service wrote
                // back into p is not returned. RecsOut and OwnerData do flow back to the caller.
                Params = "";
                return ret;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object ret = com.AS_GetRecords(
                                                                                               ProviderName,
                                                                                               Count,
                                                                                               out RecsOut,
                                                                                               Options,
                                                                                               CommandText,
                                                                                               ref p,
                                                                                               ref OwnerData
                                                                                                );
                Params = "";
                return ret;
            }
            catch (System.TimeoutException)
            {
                // Unlike the other AS_ methods, a timeout here is treated like a communication
                // failure: the method reconnects and requests again.
                InicializaServer();
                object ret = com.AS_GetRecords(
                                                                                               ProviderName,
                                                                                               Count,
                                                                                               out RecsOut,
                                                                                               Options,
                                                                                               CommandText,
                                                                                               ref p,
                                                                                               ref OwnerData
                                                                                                );
                Params = "";
                return ret;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// The cast to object[] happens before the try. A Data value that is neither DBNull nor an
        /// array therefore raises InvalidCastException directly instead of COMException. DBNull is
        /// sent as {""}.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] data_in;

            if (Data is System.DBNull == false)
                data_in = (object[])Data;
            else
            {
                data_in = new object[1];
                data_in[0] = "";
            }

            try
            {
                return
                  com.AS_DataRequest(
                               ProviderName,
                               data_in
                               );
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return
                 com.AS_DataRequest(
                              ProviderName,
                              data_in
                              );
            }
            catch (System.TimeoutException ke)
            {
                // A timeout here neither reconnects nor retries; it only reports the error.
                throw new COMException(ke.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }


        }

        /// <summary>
        /// Retries once after a reconnect on a communication failure. Timeouts are reported without
        /// reconnecting.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return
                com.AS_GetProviderNames();

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return
                  com.AS_GetProviderNames();
            }
            catch (System.TimeoutException ke)
            {
                throw new COMException(ke.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Same retry pattern as AS_GetProviderNames. OwnerData travels by ref both ways on either
        /// attempt.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {

                return
                com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return
                 com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException ke)
            {
                throw new COMException(ke.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }

        }

        /// <summary>
        /// Row and RequestType are forwarded unchanged, with the same single retry after a
        /// reconnect on a communication failure.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {

                return
                com.AS_RowRequest(
                      ProviderName,
                      Row,
                      RequestType,
                      ref OwnerData
                      );

            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return
                 com.AS_RowRequest(
                      ProviderName,
                      Row,
                      RequestType,
                      ref OwnerData
                      );
            }
            catch (System.TimeoutException ke)
            {
                throw new COMException(ke.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// The only AS_ method that does not reconnect. A communication failure surfaces with its
        /// own message, and com keeps the current channel until Set_Appserver or a retrying method
        /// rebuilds it.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(
                       ProviderName,
                       CommandText,
                       ref Params,
                       ref OwnerData
                       );
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException e)
            {
                throw new COMException(e.Message);
            }
            catch (System.TimeoutException ke)
            {
                throw new COMException(ke.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #region Métodos de la interface IKWfNtare

        /// <summary>
        /// Assumes Set_Appserver and ProgramLogin have already run; otherwise the stored server,
        /// port and payload are still null. Any login result other than 1 is accepted. A result of
        /// 1 throws with the returned text, whether it came from the service or from ProgramLogin's
        /// own handling of communication and timeout errors.
        /// </summary>
        private void InicializaServer()
        {
            // The server and port are reassigned to themselves here and a new channel replaces
            // com.
            Set_Appserver(g_servidor, g_puerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Stores the server and port before building the channel, so InicializaServer can later
        /// rebuild from the same values. The wrapper's Channel becomes the one all calls use.
        /// </summary>
        public void Set_Appserver(String pStServidor, string pStPuerto)
        {
            g_servidor = pStServidor;
            g_puerto = pStPuerto;
            KactusDiscovery.ServiceWrapper<ServiceReference.IKactusWcfService> serviceWrapper = new KactusDiscovery.ServiceWrapper<ServiceReference.IKactusWcfService>(pStServidor, pStPuerto);
            this.com = serviceWrapper.Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {

        }

    #endregion

        /// <summary>
        /// The payload is stored in g_data_in before the call, so even a failed login becomes the
        /// payload that InicializaServer later replays. A payload that is not an object[] fails the
        /// cast inside the try and is reported through the final clause as a COMException.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            int programLogin;
            try
            {
                this.g_data_in = p_data_in;
                object[] p_data_out1 = null;
                programLogin = this.com.ProgramLogin((object[])p_data_in, out p_data_out1, out p_txtError);
                p_data_out = p_data_out1;
                return programLogin;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException communicationException)
            {
                // Communication failures and timeouts do not throw here. They return 1 with the
                // exception message in p_txtError and a boxed 0 in p_data_out, which
                // InicializaServer treats as a failed login.
                p_data_out = 0;
                p_txtError = communicationException.Message;
                return 1;
            }
            catch (System.TimeoutException timeoutException)
            {
                p_data_out = 0;
                p_txtError = timeoutException.Message;
                return 1;
            }
            catch (Exception exception)
            {
                throw new COMException(exception.Message);
            }
        }

        /// <summary>
        /// DBNull is sent as {""}; any other value is cast to object[] before the try. There is no
        /// reconnect: communication failures and timeouts both report the type name followed by
        /// Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            int generic;
            object[] objArray;
            if (!(pDataIN is DBNull))
            {
                objArray = (object[])pDataIN;
            }
            else
            {
                objArray = new object[1];
                objArray[0] = "";
            }
            try
            {
                object[] array = null;
                generic = this.com.Generic(objArray, out array);
                pDataOUT = array;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + this.Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + exception.Message);
            }
            return generic;
        }

        /// <summary>
        /// Returns the service's date and time as received. Errors put two spaces between the type
        /// name and the text, as in the methods below.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            DateTime dateTime;
            try
            {
                dateTime = this.com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
            return dateTime;
        }

        /// <summary>
        /// Sends the program code and returns nothing; failures are reported without reconnecting.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// The cast of pArrPrograma happens inside the try, so a non-array value is reported as a
        /// COMException through the final clause. The output array is returned as object so COM
        /// receives an array variant.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOUT1 = null;
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT1);
                pDataOUT = pDataOUT1;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// Forwards the array and returns the service's integer result unchanged; no reconnect.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            int num;
            try
            {
                num = this.com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
            return num;
        }

        /// <summary>
        /// Forwards the array with no result; failures are reported without reconnecting.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
        }

        /// <summary>
        /// Outside the AS_ methods, this is the only call that reconnects and repeats after a
        /// communication failure; pDataOUT and pStError then come from the repeated call. A timeout
        /// reconnects but does not repeat.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            int num;
            object[] objArray;
            try
            {
                num = this.com.EjecutarSQL((object[])pDataIN, out objArray, out pStError);
                pDataOUT = objArray;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                this.InicializaServer();
                // This second attempt is outside the try, so its failure reaches the caller as the
                // raw exception.
                num = this.com.EjecutarSQL((object[])pDataIN, out objArray, out pStError);
                pDataOUT = objArray;
            }
            catch (System.TimeoutException exception)
            {
                this.InicializaServer();
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
            return num;
        }

        /// <summary>
        /// On success, pError and pDataOUT are filled by the service; failures are reported without
        /// reconnecting.
        /// </summary>
        public int BorrarNM_AUSEN(object pDataIN, out object pDataOUT, out string pError)
        {
            int num;
            try
            {
                object[] pDataOUT1 = null;
                num = this.com.BorrarNM_AUSEN((object[])pDataIN, out pDataOUT1, out pError);
                pDataOUT = pDataOUT1;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + this.Message);
            }
            catch (Exception exception)
            {
                throw new COMException(exception.GetType().FullName + "  " + exception.Message);
            }
            return num;
        }
        #region IDisposable Members

        /// <summary>
        /// Does nothing if Set_Appserver never ran. A faulted channel is aborted because Close on a
        /// faulted channel throws; any other channel is closed normally.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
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
