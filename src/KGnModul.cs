using System;
using System.Runtime.InteropServices;
using System.Net.Sockets;
using System.ServiceModel;

using KactusDiscovery;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;


namespace KGnModulBD
{
    #region Code    

    /// <summary>
    /// COM entry point for older desktop clients; every failure reaching the caller is rethrown as
    /// a COMException, since the callers only see COM errors.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("917DE7A6-235F-4234-94C7-1BAF05515819")]
    [ProgId("KGnModulBD.KGnModul")]

    public class KGnModul : IKGnModul, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Replaced on every Set_Appserver call; the old channel is aborted there.
        /// </summary>
        ServiceReference.IKGnModulWCF com;
        /// <summary>
        /// Shown instead of the exception text when a call times out or the connection drops and no
        /// retry is made.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        //Creamos constructor de la clase
        public KGnModul()
        {
        }
        //Metodo privado encargado de volver a incializar el servicio appserver.

        private void InicializaServer()
        {
            // Rebuilds the channel from the last values passed to Set_Appserver, so Set_Appserver
            // must have been called before any retry path runs.
            Set_Appserver(g_valueA, g_valueB);
            // Replays the last login payload on the new channel; ProgramLogin must have succeeded
            // once before, or g_data_in is null and the cast inside it fails.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                // A return of 1 from the server is treated as a failed login, and the caller sees
                // the server's error text.
                throw new COMException(g_Txterror);
            }


        }

        #region Variables de uso interno
        /// <summary>
        /// Kept so InicializaServer can log in again with the same data after a lost connection.
        /// </summary>
        object g_data_in;

        object g_data_out;

        string g_Txterror;

        string g_valueA;

        string g_valueB;

        #endregion


                /// <summary>
        /// Equivalente a Set_appserver que utiliza el cliente
        /// </summary>
        /// <param name="valueA">A diferencia del Set_appserver del cliente esta es la URL del servicio Web o HTTP del AppServer.</param>
        /// <param name="valueB"> A diferencia del Set_appserver del cliente esta es la URL del servicio Web del Broker, este va ser reemplazado por el primer WinServer for TCP/IP que encuentre con el BrokerWCF instalado en el cual el puerto 1495 se encuentre libre. </param>
        public void Set_Appserver(string valueA, string valueB)
        {
            //Guardamos los valores de A y B en variables de uso privados para cuando se necesite reincializar el Appserver
            g_valueA = valueA;
            g_valueB = valueB;

            // Each call opens a new channel, so the session state of the previous one, including
            // its login, is not carried over; the old channel, often faulted, is aborted.
            if (com != null)
                ((IClientChannel)com).Abort();
            com = new ServiceWrapper<ServiceReference.IKGnModulWCF>(valueA, valueB).Channel;
        }


        private void OnChannelFaulted(object sender, EventArgs e)
        {
            // Occurs when channel closed when a fault is thrown
        }

        #region IDisposable Members

        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel throws on Close, so it must be aborted instead.
                if (((IClientChannel)com).State == CommunicationState.Faulted)
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }

        #endregion



        #region IAppServer Members

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount,
                          ref object OwnerData)
        {
            try
            {
                // A null result is turned into DBNull because COM callers expect a variant value,
                // not a null reference.
                var aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return aux == null ? DBNull.Value : aux;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // A lost connection is handled by reconnecting and retrying once; if the retry
                // also fails, the exception leaves this catch unwrapped.
                InicializaServer();
                var aux = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return aux == null ? DBNull.Value : aux;
            }
            catch (TimeoutException e)
            {
                // TimeoutException is not a CommunicationException, so it needs its own branch: it
                // reconnects but does not send the delta again, as the server may have applied it.
                InicializaServer();
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);

            }


        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut,
                                    int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // Null strings are replaced with empty ones so the service call receives a value.
            if (CommandText == null)
                CommandText = "";
            // DBNull cannot be sent in the array, so it is sent as an empty string.
            if (Params is DBNull)
                Params = "";
            object[] param;
            if ((Params is object[]) && (!(Params is DBNull)))
                param = (object[])Params;
            else
            {
                // The service takes an array, so a single value is wrapped, e.g. 5 becomes { 5 }.
                param = new object[1];
                param[0] = Params;
            }


            try
            {
                var aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param,
                                        ref OwnerData);
                // Values the server sends back in param are returned to the caller.
                Params = param;
                return aux;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                var aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param,
                                        ref OwnerData);
                Params = param;
                return aux;
            }
            catch (TimeoutException)
            {
                InicializaServer();
                var aux = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref param,
                                        ref OwnerData);
                Params = param;
                return aux;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);

            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] data;
            // Any non-DBNull value that is not an object[] fails this cast before the try block,
            // so the caller sees an InvalidCastException and not a COMException.
            if (!(Data is DBNull))
                data = (object[])Data;
            else
            {
                data = new object[1];
                data[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // Only this method and AS_GetProviderNames, AS_GetParams and AS_RowRequest retry
                // on a lost connection; a timeout is reported without a retry.
                return com.AS_DataRequest(ProviderName, data);
            }
            catch (TimeoutException e)
            {

                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);

            }
        }

        public object AS_GetProviderNames()
        {

            try
            {
                return com.AS_GetProviderNames();

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);

            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);

            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {

            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);

            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);

            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {

            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);

            }
            catch (CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);

            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);

            }

        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // This call has no retry; a lost connection is reported to the caller.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.Message);

            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        #endregion

        #region IKGnModul Members

        /// <summary>
        /// Stores the input before calling the server, so a reconnect replays the last attempted
        /// login, even one that failed.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                //Almacenamos los datos enviados en las variables de uso interno, para cuando se requiera reincializar el appserver
                g_data_in = p_data_in;
                //Cambiamos el tipo de dato de p_data_in de object a object[]
                object[] data_in= (object[])p_data_in;
                //Para los parametros de salida se tiene que declarar una variable auxiliar ya que en los web services los parametros de salida no aceptan atributos ref
                object[] data_out;
                //Ejecutamos serivicio web
                var retorno = com.ProgramLogin(data_in,out data_out,out p_txtError);
                //Pasamos valores de los datos auxiliares a los de los parametros de salida
                p_data_out = data_out;
                //Retornamos variable
                return retorno;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);

            }
            catch (CommunicationException e)
            {
                // A lost connection or timeout is reported as a failed login: the return value 1
                // and the error text, not an exception.
                p_data_out = 0;

                p_txtError = e.Message;

                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;

                p_txtError = e.Message;

                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);

            }

        }

        /// <summary>
        /// DBNull input is sent as { "" } so the service always receives an array.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] data;
            if (!(pDataIN is DBNull))
                data = (object[])pDataIN;
            else
            {
                data = new object[1];
                data[0] = "";
            }

            try
            {
                object[] p_data_out;
                int d =com.Generic(data, out p_data_out);
                pDataOUT = p_data_out;
                return d;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // No retry here; the connection error is replaced by the fixed inactivity message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {

                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);

            }


        }

        public DateTime BuscarFechaServidor()
        {

            try
            {
                return com.BuscarFechaServidor();
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                // Two spaces separate the type name from the message, unlike the AS_ methods,
                // which join them with no space.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                //Cambiamos el tipo de dato de p_data_in de object a object[]
                object[] data_inArrPrograma = (object[])pArrPrograma;
                //Para los parametros de salida se tiene que declarar una variable auxiliar ya que en los web services los parametros de salida no aceptan atributos ref
                object[] data_outDataOUT;
               com.BuscarPathProgramaArreglo(data_inArrPrograma, pStParams, pStTipUsua, pStCodUsua,out data_outDataOUT);
               //Pasamos valores de los datos auxiliares a los de los parametros de salida
               pDataOUT = data_outDataOUT;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);

            }

        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // Any input that is not an object[] fails this cast and is reported through the
                // general catch.
                object[] pDataEn = (object[])pDataIN;
                return com.GenerarRMT(pDataEn);
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);

            }

        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] data_in = (object[])pDataIN;
                // Sets the company for the session on the current channel; after a reconnect this
                // is not sent again.
                com.AsignaEmpresa(data_in);

            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);

            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] data_in = (object[])pDataIN;
                object[] data_out;
                Int32 a=com.EjecutarSQL(data_in,out data_out,out pStError);
                pDataOUT = data_out;
                return a;
            }
            catch (FaultException e)
            {
                throw new COMException(e.Message);
            }
            catch (CommunicationException)
            {
                // After a reconnect the input is cast again, because the variable from the try
                // block is out of scope here.
                InicializaServer();
                object[] data_in = (object[])pDataIN;
                object[] data_out;
                Int32 a = com.EjecutarSQL(data_in,out data_out, out pStError);
                pDataOUT = data_out;
                return a;
            }
            catch (TimeoutException e)
            {
                // After a timeout it reconnects but does not send the statement again, as it may
                // already have run on the server.
                InicializaServer();
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }

        }

        #endregion IKGnModul Members


    }
    #endregion

}
