/*
 * Exposes a remote WCF service to COM clients as a Midas app server, plus a set of custom
 * operations. Each call is forwarded to the channel held in com, and WCF failures are turned into
 * COMException. Set_Appserver must run first: it builds the channel and remembers the server and
 * port. ProgramLogin remembers its login data in g_data_in. InicializaServer replays both to
 * rebuild a session, and several data methods call it after a communication error or timeout and
 * then retry once. Dispose releases the channel, aborting it if it has faulted.
 */
using System;
using Midas;
using System.Runtime.InteropServices;
using KNmRdaltBD.ServiceReference;
using System.ServiceModel;
using Microsoft.Win32;

namespace KNmRdaltBD
{
    /// <summary>
    /// COM-callable interface with a fixed GUID that declares the custom operations; the AS_
    /// methods reach COM through Midas.IAppServer and the class's dual interface instead.
    /// </summary>
    [ComVisible(true), Guid("F6E77519-A5DC-46E1-AD5F-BCAC0A3C1C37")]
    public interface IKNmRdalt
    {
        void Set_Appserver(string pStServidor, string pStPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }

    /// <summary>
    /// AutoDual generates a dual class interface from all public members, so COM clients can bind
    /// early or late, and the ProgId lets them create the object by name. One instance holds a
    /// single channel and its saved login state.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual), ComVisible(true), Guid("FF6F7711-8AA3-426A-8A6A-1336E2C02D84"), ProgId("KNmRdaltBD.KNmRdalt")]
    public class KNmRdalt : IKNmRdalt, Midas.IAppServer, System.IDisposable
    {
        /// <summary>
        /// WCF channel to the service. It is null until Set_Appserver runs, and each later
        /// Set_Appserver, including the ones made by InicializaServer, replaces it with a new
        /// channel.
        /// </summary>
        private KNmRdaltBD.ServiceReference.IKNmRdaltWCF com;
        /// <summary>
        /// Login input from the last ProgramLogin call, replayed by InicializaServer to log in
        /// again on a fresh channel.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two receive the out values of the login replayed by InicializaServer; the error
        /// text becomes the COMException message when that login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Server and port from the last Set_Appserver call, kept so InicializaServer can build a
        /// new channel to the same endpoint.
        /// </summary>
        private string g_StServidor;
        private string g_StPuerto;

        /// <summary>
        /// Appended after the exception type name when a timeout, or in some methods a
        /// communication error, is reported to COM; it tells the user the inactivity time was
        /// exceeded and to sign in again.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Constructor KNmRdalt
        /// </summary>
        public KNmRdalt()
        {

        }
        /// <summary>
        /// Rebuilds the channel from the saved server and port and repeats the saved login. It
        /// throws only when ProgramLogin returns 1. A login that cannot reach the server returns 0,
        /// so the caller goes on to its retry, and a failure of that retry is not caught by the
        /// caller's handlers.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_StServidor, g_StPuerto);
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        /// <summary>
        /// Forwards an update delta to the service; on a communication error or timeout it
        /// reconnects and sends the same arguments once more.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object varResult;
            try
            {
                varResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result is returned as DBNull.Value, which COM interop passes as a null
                // Variant rather than an empty one.
                if (varResult == null)
                    return DBNull.Value;
                else
                    return varResult;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                // This handler sits before the CommunicationException one because FaultException
                // derives from it; a fault sent back by the service is passed on with its message
                // and is never retried.
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The lost or faulted channel is replaced and the call is repeated once with the
                // same arguments.
                InicializaServer();
                varResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (varResult == null)
                    return DBNull.Value;
                else
                    return varResult;
            }
            catch (System.TimeoutException)
            {
                // TimeoutException does not derive from CommunicationException, so it needs its
                // own handler; here it gets the same reconnect and single retry.
                InicializaServer();
                varResult = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (varResult == null)
                    return DBNull.Value;
                else
                    return varResult;
            }
            catch (System.Exception ex)
            {
                // Any other exception reaches COM as a COMException whose message is the type name
                // followed directly by the exception message. This includes the
                // NullReferenceException raised when Set_Appserver was never called.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Shapes the COM arguments into what the contract expects, a non-null command text and an
        /// object array of parameters, before forwarding. It retries once after reconnecting on a
        /// communication error or timeout.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) { CommandText = ""; }
            // A DBNull Params becomes "", which the next step wraps, so the service receives a
            // one-element array holding an empty string.
            if (Params is DBNull) { Params = ""; }
            object varResult;
            object[] ArrParams;
            // An array is passed through as it is; any other value is wrapped, so Params = 5
            // reaches the service as {5}.
            if (Params is object[] && !(Params is DBNull))
            {
                ArrParams = (object[])Params;
            }
            else
            {
                ArrParams = new object[1];
                ArrParams[0] = Params;
            }

            try
            {
                varResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrParams, ref OwnerData);
                // The caller's Params is reset to "" after the call returns, so values the service
                // writes back into ArrParams are not handed to COM.
                Params = "";
                return varResult;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                varResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrParams, ref OwnerData);
                Params = "";
                return varResult;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                varResult = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref ArrParams, ref OwnerData);
                Params = "";
                return varResult;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Only a communication error leads to a reconnect and retry here; a timeout is reported
        /// with the inactivity message instead.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] arrParametros;
            // Data other than DBNull is cast to object[] before the try block, so a non-array
            // value throws InvalidCastException straight to the caller. DBNull becomes a
            // one-element array holding "".
            if (!(Data is DBNull))
            {
                arrParametros = (object[])Data;
            }
            else
            {
                arrParametros = new object[1];
                arrParametros[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, arrParametros);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, arrParametros);
            }
            catch (System.TimeoutException tet)
            {
                throw new System.Runtime.InteropServices.COMException(tet.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the provider names from the service, reconnecting and retrying once on a
        /// communication error; a timeout is reported with the inactivity message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException tet)
            {
                throw new System.Runtime.InteropServices.COMException(tet.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Same recovery as AS_GetProviderNames, with OwnerData passed by reference to the service
        /// and back.
        /// </summary>
        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException tet)
            {
                throw new System.Runtime.InteropServices.COMException(tet.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Same recovery as AS_GetProviderNames, forwarding the row and request type unchanged.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException tet)
            {
                throw new System.Runtime.InteropServices.COMException(tet.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }
        /// <summary>
        /// Runs a command on the service with no retry. A communication error is passed on with its
        /// own message, and a timeout with the inactivity message.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {

            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cec)
            {
                throw new System.Runtime.InteropServices.COMException(cec.Message);
            }
            catch (System.TimeoutException tet)
            {
                throw new System.Runtime.InteropServices.COMException(tet.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #region Metodos Appserver

        /// <summary>
        /// Logs in on the current channel and returns the service's result code; InicializaServer
        /// treats 1 as failure and throws with the returned error text.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call, so even a login that fails is the one InicializaServer
                // later replays.
                g_data_in = p_data_in;
                object[] pArrVal;
                // p_data_in must be an object[] or null; any other type throws
                // InvalidCastException, which the last handler reports as a COMException.
                int varRValue = com.ProgramLogin((object[])p_data_in, out pArrVal, out p_txtError);
                p_data_out = pArrVal;
                return varRValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cec)
            {
                // Connection problems are not thrown here: the method returns 0, with p_data_out
                // set to 0 and the exception message as error text. This is why a reconnect inside
                // InicializaServer does not throw when the server is unreachable.
                p_data_out = 0;
                p_txtError = cec.Message;
                return 0;
            }
            catch (System.TimeoutException tet)
            {
                p_data_out = 0;
                p_txtError = tet.Message;
                return 0;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
        }

        /// <summary>
        /// Forwards a parameter array and returns the service's code and output array, with no
        /// retry on any error.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] arrParametros;

            // DBNull becomes a one-element array holding "". Any other non-array value fails the
            // cast before the try block and reaches the caller as InvalidCastException.
            if (pDataIN is DBNull)
            {
                arrParametros = new object[1];
                arrParametros[0] = "";
            }
            else
            {
                arrParametros = (object[])pDataIN;
            }

            try
            {
                object[] pDataOUT2;
                int varRValue = com.Generic(arrParametros, out pDataOUT2);
                pDataOUT = pDataOUT2;
                return varRValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cec)
            {
                // Communication errors and timeouts both carry the inactivity message, with no
                // space after the type name; the methods below insert two spaces.
                throw new System.Runtime.InteropServices.COMException(cec.GetType().FullName + Message);
            }
            catch (System.TimeoutException tet)
            {
                throw new System.Runtime.InteropServices.COMException(tet.GetType().FullName + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's date and time; every failure becomes a COMException and nothing is
        /// retried.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cec)
            {
                throw new System.Runtime.InteropServices.COMException(cec.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tet)
            {
                throw new System.Runtime.InteropServices.COMException(tet.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        /// <summary>
        /// Forwards the program code once. Like the methods after it up to AsignaEmpresa, it never
        /// reconnects and reports communication errors and timeouts with the inactivity message.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cec)
            {
                throw new System.Runtime.InteropServices.COMException(cec.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tet)
            {
                throw new System.Runtime.InteropServices.COMException(tet.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma is cast to object[] inside the try block, so a wrong type surfaces as a
        /// COMException naming InvalidCastException. The output array is handed back typed as
        /// object.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] pDataOUT2;
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out pDataOUT2);
                pDataOUT = pDataOUT2;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cec)
            {
                throw new System.Runtime.InteropServices.COMException(cec.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tet)
            {
                throw new System.Runtime.InteropServices.COMException(tet.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Returns the service's integer result for the given array unchanged; the cast sits inside
        /// the try block, as in BuscarPathProgramaArreglo.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cec)
            {
                throw new System.Runtime.InteropServices.COMException(cec.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tet)
            {
                throw new System.Runtime.InteropServices.COMException(tet.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Sends the array to the service with no result value, converting errors the same way as
        /// GenerarRMT.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException cec)
            {
                throw new System.Runtime.InteropServices.COMException(cec.GetType().FullName + "  " + Message);
            }
            catch (System.TimeoutException tet)
            {
                throw new System.Runtime.InteropServices.COMException(tet.GetType().FullName + "  " + Message);
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the input array and returns the service's code, output array and error text.
        /// Like AS_GetRecords, it reconnects and retries once on a communication error or timeout.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] pDataOUT2;
                int varRValue = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return varRValue;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                // The retry repeats both the cast and the call, so pDataOUT and pStError come only
                // from this second attempt.
                InicializaServer();
                object[] pDataOUT2;
                int varRValue = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return varRValue;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                object[] pDataOUT2;
                int varRValue = com.EjecutarSQL((object[])pDataIN, out pDataOUT2, out pStError);
                pDataOUT = pDataOUT2;
                return varRValue;
            }
            catch (System.Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        #region Conexion
        /// <summary>
        /// Stores server and port for later reconnects and builds a new channel through
        /// KactusDiscovery.ServiceWrapper. It must be called before any other method, since every
        /// forwarding call uses com.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStPuerto)
        {
            g_StServidor = pStServidor;
            g_StPuerto = pStPuerto;
            com = new KactusDiscovery.ServiceWrapper<KNmRdaltBD.ServiceReference.IKNmRdaltWCF>(pStServidor, pStPuerto).Channel;
        }

        void OnChannelFaulted(object sender, EventArgs e)
        {
        }
        #endregion
        #region IDisposable Members

        /// <summary>
        /// A faulted WCF channel cannot be closed gracefully, because Close on it throws, so it is
        /// aborted; a channel in any other state gets an orderly Close. Nothing happens if
        /// Set_Appserver was never called.
        /// </summary>
        public void Dispose()
        {
            if (com != null)
            {
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }

        }
        #endregion

    }
}
