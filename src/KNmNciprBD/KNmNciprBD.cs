/*
 * Exposes a COM object that forwards each call to a WCF service channel and turns service failures
 * into COMException for the COM caller. Set_Appserver must run first, because it stores the host
 * and port and builds the channel that every other method uses. ProgramLogin saves its input in
 * g_data_in. When certain methods hit a CommunicationException or TimeoutException,
 * InicializaServer rebuilds the channel from the stored endpoint and replays that login, and the
 * method then retries its call once. Dispose closes the channel, or aborts it if it has faulted.
 */
using System;
using System.Runtime.InteropServices;
using KactusDiscovery;
using System.ServiceModel;
using KNmNciprBD.ServiceReference;

namespace KNmNciprBD
{
    /// <summary>
    /// ComVisible, the fixed Guid and the ProgId let COM clients create the object by name.
    /// AutoDual generates a class interface over all public members, including the AS_ methods that
    /// IKNmNcipr does not declare.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("363805E3-AC6C-4721-9425-4CF155AA94EC")]
    [ProgId("KNmNciprBD.KNmNcipr")]
    public class KNmNcipr : IKNmNcipr, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Null until Set_Appserver runs, and replaced on every Set_Appserver call, including the
        /// calls InicializaServer makes while reconnecting.
        /// </summary>
        private IAppServerService channel;
        /// <summary>
        /// Text appended to the exception type name when a timeout or communication failure is
        /// reported without a retry.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Login payload saved by ProgramLogin and replayed by InicializaServer; if no login has
        /// run yet, a reconnect passes null.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Receive the outputs of the replayed login; only g_Txterror is read, as the exception
        /// text when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Kept so that InicializaServer can rebuild the channel to the same endpoint.
        /// </summary>
        private string g_host;
        private string g_port;

        /// <summary>
        /// Leaves the channel unset, so Set_Appserver must be called before any service method;
        /// otherwise the channel call throws NullReferenceException, which the catch-all turns into
        /// a COMException.
        /// </summary>
        public KNmNcipr()
        {
        }

        /// <summary>
        /// Rebuilds the channel from g_host and g_port, then replays the saved login. A return of 1
        /// throws COMException with the service's error text. A CommunicationException or
        /// TimeoutException in the replay makes ProgramLogin return 0 instead, so nothing is raised
        /// here and the caller's retry runs on the new channel.
        /// </summary>
        private void InicializaServer()
        {

            this.Set_Appserver(g_host, g_port);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string host, string port)
        {
            g_host = host;
            g_port = port;
            this.channel = new ServiceWrapper<IAppServerService>(host, port).Channel;
        }

        #region Interface

        /// <summary>
        /// Retries once after reconnecting on either a CommunicationException or a
        /// TimeoutException. The retry sits inside the catch block, so if it also fails, its
        /// exception reaches the COM caller unwrapped rather than as a COMException.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object returnValue;

            // FaultException derives from CommunicationException, so its catch has to come first;
            // otherwise a service-side fault would trigger a reconnect and retry instead of being
            // reported.
            try
            {
                returnValue = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, so COM marshals it as a Null variant rather
                // than Empty.
                if (returnValue == null) { return DBNull.Value; } else return returnValue;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                this.InicializaServer();
                returnValue = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (returnValue == null) return DBNull.Value; else return returnValue;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                returnValue = channel.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (returnValue == null) { return DBNull.Value; } else return returnValue;
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent as an empty string, and a DBNull Params also becomes an
            // empty string, which the next step wraps into the one-element array {""}.
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";

            object[] tmpParams;
            // An object[] passes through unchanged, and any other value is wrapped; for example,
            // Params = 5 becomes {5}.
            if (Params is object[] && !(Params is DBNull))
                tmpParams = (object[])Params;
            else
            {
                tmpParams = new object[1];
                tmpParams[0] = Params;
            }

            object returnValue;
            try
            {
                returnValue = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmpParams, ref OwnerData);
                // Params is reset to an empty string after every successful call, so values the
                // service writes back into tmpParams do not reach the caller.
                Params = "";
                return returnValue;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                this.InicializaServer();
                returnValue = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmpParams, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                returnValue = channel.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref tmpParams, ref OwnerData);
                Params = "";
                return returnValue;
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// A DBNull Data becomes {""}, and any other value must already be an object[]. Because
        /// that cast runs before the try, a non-array value throws InvalidCastException directly
        /// rather than as a COMException. Only a CommunicationException leads to a reconnect and
        /// retry; a timeout is reported with Message.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] tmpData;
            if (!(Data is DBNull))
                tmpData = (object[])Data;
            else
            {
                tmpData = new object[1];
                tmpData[0] = "";
            }

            try { return channel.AS_DataRequest(ProviderName, tmpData); }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return channel.AS_DataRequest(ProviderName, tmpData);
            }
            catch (TimeoutException ex) { throw new COMException(ex.GetType().FullName + this.Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// Like AS_GetParams and AS_RowRequest, retries once after reconnecting on a
        /// CommunicationException, but reports a TimeoutException as a COMException made of its
        /// type name plus Message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try { return channel.AS_GetProviderNames(); }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return channel.AS_GetProviderNames();
            }
            catch (TimeoutException ex) { throw new COMException(ex.GetType().FullName + this.Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try { return channel.AS_GetParams(ProviderName, ref OwnerData); }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return channel.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex) { throw new COMException(ex.GetType().FullName + this.Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try { return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData); }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException)
            {
                this.InicializaServer();
                return channel.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex) { throw new COMException(ex.GetType().FullName + this.Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// Makes no retry: a communication failure is rethrown as a COMException with its own
        /// message, and a timeout with Message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try { channel.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData); }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex) { throw new COMException(ex.Message); }
            catch (TimeoutException ex) { throw new COMException(ex.GetType().FullName + this.Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }
        #endregion

        /// <summary>
        /// Stores p_data_in before calling, so the payload is kept for later reconnects even if
        /// this login fails. A p_data_in that is not an object[] fails the cast inside the try and
        /// surfaces as a COMException. InicializaServer treats a return of 1 as failure.
        /// </summary>
        public int ProgramLogin(object p_data_in,
                              out object p_data_out,
                              out string p_txtError)
        {
            try
            {
                g_data_in = p_data_in;

                var _p_data_in = (object[])p_data_in;
                var rValue = channel.ProgramLogin(_p_data_in,
                                            out object[] _p_data_out,
                                            out p_txtError);
                p_data_out = _p_data_out;
                return rValue;

            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                // Transport failures do not throw here: the caller gets 0, a boxed 0 in p_data_out
                // and the exception message in p_txtError.
                p_data_out = 0; p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0; p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex) { throw new COMException(ex.Message); }
        }

        /// <summary>
        /// A DBNull input is sent as {""}, and any other input must be an object[]; it is cast
        /// before the try. No reconnect is attempted, and both communication and timeout failures
        /// become a COMException with Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] _pDataIN;
            if (pDataIN is DBNull) { _pDataIN = new object[1]; _pDataIN[0] = ""; }
            else _pDataIN = (object[])pDataIN;

            try
            {
                int rValue = this.channel.Generic(_pDataIN, out object[] _pDataOUT);
                pDataOUT = _pDataOUT;
                return rValue;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex) { throw new COMException(ex.GetType().FullName + this.Message); }
            catch (TimeoutException ex) { throw new COMException(ex.GetType().FullName + this.Message); }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + ex.Message); }
        }

        /// <summary>
        /// From here through AsignaEmpresa, methods make no retry and join the exception type name
        /// and text with two spaces.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.channel.BuscarFechaServidor();
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex) { throw new COMException(ex.GetType().FullName + "  " + ex.Message); }
        }

        public void ActualizarSalidas(string pStCodProg)
        {

            try
            {
                this.channel.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {

            try
            {
                // The cast is inside the try, here and in GenerarRMT and AsignaEmpresa, so a
                // non-array argument is reported as a COMException.
                object[] _pArrPrograma = (object[])pArrPrograma;
                this.channel.BuscarPathProgramaArreglo(_pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out object[] _pDataOUT);
                pDataOUT = _pDataOUT;
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {

            try
            {
                object[] _pDataIN = (object[])pDataIN;
                return this.channel.GenerarRMT(_pDataIN);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] _pDataIN = (object[])pDataIN;
                this.channel.AsignaEmpresa(_pDataIN);
            }
            catch (FaultException ex) { throw new COMException(ex.Message); }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + this.Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Retries once after reconnecting on both CommunicationException and TimeoutException,
        /// casting pDataIN again for the new call. As in AS_ApplyUpdates, a failed retry escapes
        /// unwrapped.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            object[] _pDataIN;

            try
            {
                _pDataIN = (object[])pDataIN;
                int rValue = this.channel.EjecutarSQL(_pDataIN, out object[] _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return rValue;
            }
            catch (FaultException ex) {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {

                this.InicializaServer();
                _pDataIN = (object[])pDataIN;
                int rValue = this.channel.EjecutarSQL(_pDataIN, out object[] _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return rValue;
            }
            catch (TimeoutException)
            {
                this.InicializaServer();
                _pDataIN = (object[])pDataIN;
                int rValue = this.channel.EjecutarSQL(_pDataIN, out object[] _pDataOUT, out pStError);
                pDataOUT = _pDataOUT;
                return rValue;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        private void OnChannelFaulted(Object sender, EventArgs e) { }

        /// <summary>
        /// A faulted WCF channel has to be aborted, because Close on it throws; the return skips
        /// Close in that case. The cast relies on the channel object also implementing
        /// IClientChannel, as WCF channel proxies do.
        /// </summary>
        public void Dispose()
        {
            if (this.channel != null)
            {
                if (((IClientChannel)this.channel).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.channel).Abort();
                    return;
                }

                ((IClientChannel)this.channel).Close();
            }
        }
    }
}
