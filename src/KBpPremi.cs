/*
 * Exposes a session-based WCF service to COM clients. Each public method adapts COM-style
 * arguments (DBNull or untyped object) to the object[] shapes the contract expects, forwards the
 * call to the channel in com, and turns failures into COMException. Set_Appserver must run first,
 * because com stays null until it builds a channel. ProgramLogin should follow, because it records
 * the payload that reconnects replay. On CommunicationException or TimeoutException some methods
 * call InicializaServer, which rebuilds the channel from the saved address and service, logs in
 * again and then retries once. The other methods only wrap the error, adding the re-login Message.
 */
using System;
using System.Runtime.InteropServices;


using Midas;
using KactusDiscovery;

namespace KBpPremiBD
{
	/// <summary>
	/// Exposed to COM through an automatically generated dual interface with a fixed GUID and
	/// ProgId. The AS_ methods satisfy IAppServer and, like the IKBpPremi methods, delegate to com,
	/// while Dispose shuts that channel down.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[ComVisible(true)]
	[Guid("CAEE01E6-7735-4EDC-BEBD-C065329E71F8")]
	[ProgId("KBpPremiBD.KBpPremi")]
    public class KBpPremi : IKBpPremi, IAppServer, IDisposable
	{

        /// <summary>
        /// Put after the exception type name when a communication failure or timeout is not
        /// retried, so the COM caller sees a prompt to log in again instead of the transport's own
        /// text.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        /// <summary>
        /// Client channel for the session service. It is null until Set_Appserver runs and is
        /// replaced each time that method runs, and both Set_Appserver and Dispose cast it to
        /// IClientChannel to abort or close it.
        /// </summary>
        private ServiceReference.IKBpPremiWCF com;
		/// <summary>
		/// g_data_in keeps the last payload passed to ProgramLogin so InicializaServer can replay
		/// it, and g_data_out only receives the output of that replayed login.
		/// </summary>
		private object g_data_in, g_data_out;
		/// <summary>
		/// Error text from the replayed login, used as the COMException message when that login
		/// returns 1.
		/// </summary>
		private string g_Txterror;
		/// <summary>
		/// Endpoint arguments saved by Set_Appserver so a reconnect can rebuild the channel with
		/// the same values.
		/// </summary>
		private string g_address, g_service;

          public KBpPremi()
		{
		}


          /// <summary>
          /// Rebuilds the channel and logs in again using the saved fields. It expects
          /// Set_Appserver and ProgramLogin to have run first; otherwise null address, service and
          /// payload are passed on. Only a login result of 1 raises here, and in every other case
          /// the caller goes on to retry its own call.
          /// </summary>
          private void InicializaServer()
		  {
			  // Goes through Set_Appserver, which aborts the current channel before making a new
			  // one, since a faulted WCF channel cannot be reused.
			  this.Set_Appserver(g_address, g_service);
			  if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
			      throw new COMException(g_Txterror);
		  }

          public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
          {
              try
              {
                  // FaultException derives from CommunicationException, so its handler must stay
                  // first; otherwise errors reported by the service would trigger a reconnect and
                  // a resend.
                  System.Object value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                  // Null becomes DBNull.Value so the COM caller receives a null variant rather
                  // than an empty one.
                  if (value == null)
                      return DBNull.Value;
                  else
                      return value;
              }
              catch (System.ServiceModel.FaultException e)
              {
                  // A fault is an error reported by the service itself, so it is passed on with
                  // the service's message and not retried.
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.ServiceModel.CommunicationException)
              {
                  // Reconnects, logs in again and resends the same delta once. An exception from
                  // this retry is not caught by the sibling handlers, so it leaves the method
                  // unwrapped.
                  this.InicializaServer();
                  System.Object value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                  if (value == null)
                      return DBNull.Value;
                  else
                      return value;
              }
              catch (System.TimeoutException)
              {
                  // Timeouts get the same single reconnect and resend as communication errors.
                  this.InicializaServer();
                  System.Object value = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                  if (value == null)
                      return DBNull.Value;
                  else
                      return value;
              }
              catch (System.Exception e)
              {
                  // Any other exception, including the NullReferenceException raised when
                  // Set_Appserver has not run, is wrapped with its type name joined directly to
                  // the message, with no separator.
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
              }
          }


          /// <summary>
          /// Fetches records through the service after adapting the arguments: a null CommandText
          /// becomes an empty string, and Params becomes the object[] the contract requires.
          /// </summary>
          public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
          {
              if (CommandText == null) CommandText = "";
              // A DBNull Params becomes "" and is then wrapped below, so the service receives a
              // one-element array holding an empty string.
              if (Params is DBNull) Params = "";

              System.Object[] entrada;

              // An array passes through unchanged, and any other value is boxed into a one-element
              // array; for example, Params = 5 gives entrada = {5}.
              if (Params is System.Object[])
                  entrada = (System.Object[])Params;
              else
              {
                  entrada = new System.Object[1];
                  entrada[0] = Params;
              }


              try
              {
                  object v = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref entrada, ref OwnerData);
                  // Params is always reset to "" after a successful call, so any values the
                  // service writes back into entrada never reach the COM caller.
                  Params = "";
                  return v;
              }
              catch (System.ServiceModel.FaultException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.ServiceModel.CommunicationException)
              {
                  // Retries once after reconnecting, reusing the same entrada and OwnerData.
                  this.InicializaServer();
                  object v = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref entrada, ref OwnerData);
                  Params = "";
                  return v;
              }
              catch (System.TimeoutException)
              {
                  this.InicializaServer();
                  object v = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref entrada, ref OwnerData);
                  Params = "";
                  return v;
              }
              catch (System.Exception e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
              }
          }


          /// <summary>
          /// Sends a request payload to the named provider. Unlike AS_GetRecords, a non-DBNull Data
          /// is cast straight to object[], and because the cast sits outside the try, a non-array
          /// value leaves as InvalidCastException rather than COMException.
          /// </summary>
          public object AS_DataRequest(string ProviderName, object Data)
          {
              System.Object[] entrada;
              if (!(Data is DBNull))
                  entrada = (System.Object[])Data;
              else
              {
                  // DBNull becomes a one-element array holding an empty string, the same shape
                  // Generic uses.
                  entrada = new System.Object[1];
                  entrada[0] = "";
              }

              try
              {
                  return com.AS_DataRequest(ProviderName, entrada);
              }
              catch (System.ServiceModel.FaultException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.ServiceModel.CommunicationException)
              {
                  // Communication errors are retried once after reconnecting, but timeouts are
                  // not; they report the re-login Message instead.
                  this.InicializaServer();
                  return com.AS_DataRequest(ProviderName, entrada);
              }
              catch (System.TimeoutException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
              }
              catch (System.Exception e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
              }
          }

          /// <summary>
          /// A communication error reconnects and retries once, while a timeout reports the
          /// re-login Message, the same mapping that AS_GetParams and AS_RowRequest use.
          /// </summary>
          public object AS_GetProviderNames()
          {
              try
              {
                  return com.AS_GetProviderNames();
              }
              catch (System.ServiceModel.FaultException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.ServiceModel.CommunicationException)
              {
                  this.InicializaServer();
                  return com.AS_GetProviderNames();
              }
              catch (System.TimeoutException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
              }
              catch (System.Exception e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
              }
          }


          public object AS_GetParams(string ProviderName, ref object OwnerData)
          {
              try
              {
                  // OwnerData is passed by reference, so whatever the service writes into it
                  // reaches the COM caller, on the retry as well.
                  return com.AS_GetParams(ProviderName, ref OwnerData);
              }
              catch (System.ServiceModel.FaultException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.ServiceModel.CommunicationException)
              {
                  this.InicializaServer();
                  return com.AS_GetParams(ProviderName, ref OwnerData);
              }
              catch (System.TimeoutException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
              }
              catch (System.Exception e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
              }
          }

          /// <summary>
          /// Forwards Row as received, without the object[] adaptation that other methods apply.
          /// </summary>
          public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
          {
              try
              {
                  return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
              }
              catch (System.ServiceModel.FaultException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.ServiceModel.CommunicationException)
              {
                  this.InicializaServer();
                  return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
              }
              catch (System.TimeoutException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
              }
              catch (System.Exception e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
              }
          }

          /// <summary>
          /// Runs a command on a provider with no reconnect. Unlike the other AS_ methods, a
          /// communication error is wrapped with its own message, so the command is not resent by
          /// this class.
          /// </summary>
          public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
          {
              try
              {
                  com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
              }
              catch (System.ServiceModel.FaultException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.ServiceModel.CommunicationException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.TimeoutException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
              }
              catch (System.Exception e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
              }
          }

          /// <summary>
          /// Logs in with the payload, which must be an object[], and returns the service's code
          /// with p_data_out and p_txtError filled in by the service.
          /// </summary>
          public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
          {
              try
              {
                  // Saved before the call, so InicializaServer replays this payload even if this
                  // login fails.
                  this.g_data_in = p_data_in;
                  // A non-array payload throws InvalidCastException here, and the last handler
                  // turns it into a COMException carrying only its message.
                  System.Object[] entrada = (System.Object[])p_data_in;
                  System.Object[] salida;

                  int retorno = com.ProgramLogin(entrada, out salida, out p_txtError);
                  p_data_out = salida;
                  return retorno;
              }
              catch (System.ServiceModel.FaultException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.ServiceModel.CommunicationException e)
              {
                  // Transport failures are reported rather than thrown: the result is 0,
                  // p_data_out holds the boxed integer 0, and p_txtError holds the exception text.
                  // InicializaServer raises only on 1, so this result does not stop it.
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
              catch (System.Exception e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
          }

          /// <summary>
          /// Forwards a generic request with no reconnect. DBNull input becomes a one-element array
          /// holding an empty string, and any other input must be an object[]; since that cast is
          /// outside the try, a wrong type is not wrapped.
          /// </summary>
          public int Generic(object pDataIN, out object pDataOUT)
          {
              System.Object[] entrada;

              if (pDataIN is DBNull)
              {
                  entrada = new System.Object[1];
                  entrada[0] = "";
              }
              else
                  entrada = (System.Object[])pDataIN;

              try
              {
                  System.Object[] salida;
                  int retorno = com.Generic(entrada, out salida);
                  pDataOUT = salida;
                  return retorno;
              }
              catch (System.ServiceModel.FaultException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.ServiceModel.CommunicationException e)
              {

                  // Communication errors and timeouts both report the re-login Message right after
                  // the type name, with no separator.
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
              }
              catch (System.TimeoutException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
              }
              catch (System.Exception e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
              }
          }

          /// <summary>
          /// Returns the service's DateTime. From here through AsignaEmpresa, no method retries,
          /// and each one separates the type name from the text with two spaces.
          /// </summary>
          public DateTime BuscarFechaServidor()
          {
              try
              {
                  return com.BuscarFechaServidor();
              }
              catch (System.ServiceModel.FaultException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.ServiceModel.CommunicationException e)
              {

                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
              }
              catch (System.TimeoutException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
              }
              catch (System.Exception e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
              }
          }


          public void ActualizarSalidas(string pStCodProg)
          {
              try
              {
                  com.ActualizarSalidas(pStCodProg);
              }
              catch (System.ServiceModel.FaultException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.ServiceModel.CommunicationException e)
              {

                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
              }
              catch (System.TimeoutException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
              }
              catch (System.Exception e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
              }
          }


          /// <summary>
          /// The program array must be an object[]. The cast is inside the try, so a wrong type
          /// becomes a COMException that begins with InvalidCastException's type name.
          /// </summary>
          public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
          {
              try
              {
                  System.Object[] entrada = (System.Object[])pArrPrograma;
                  System.Object[] salida;

                  com.BuscarPathProgramaArreglo(entrada, pStParams, pStTipUsua, pStCodUsua, out salida);
                  pDataOUT = salida;
              }
              catch (System.ServiceModel.FaultException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.ServiceModel.CommunicationException e)
              {

                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
              }
              catch (System.TimeoutException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
              }
              catch (System.Exception e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
              }
          }

          /// <summary>
          /// Returns the service's integer result for the array payload, without retrying.
          /// </summary>
          public int GenerarRMT(object pDataIN)
          {
              try
              {
                  System.Object[] entrada = (System.Object[])pDataIN;
                  return com.GenerarRMT(entrada);
              }
              catch (System.ServiceModel.FaultException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.ServiceModel.CommunicationException e)
              {

                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
              }
              catch (System.TimeoutException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
              }
              catch (System.Exception e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
              }
          }

          /// <summary>
          /// The payload must be an object[]. Nothing is returned, and any failure reaches the
          /// caller only as a COMException.
          /// </summary>
          public void AsignaEmpresa(object pDataIN)
          {
              try
              {
                  System.Object[] entrada = (System.Object[])pDataIN;
                  com.AsignaEmpresa(entrada);
              }
              catch (System.ServiceModel.FaultException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.ServiceModel.CommunicationException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
              }
              catch (System.TimeoutException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + Message);
              }
              catch (System.Exception e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
              }
          }

          /// <summary>
          /// Runs the SQL payload and returns the service's code together with its output array and
          /// error text. Communication errors and timeouts reconnect, log in again and send the
          /// statement a second time, whether or not the first attempt reached the server.
          /// </summary>
          public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
          {
              try
              {
                  System.Object[] entrada = (System.Object[])pDataIN;
                  System.Object[] salida;

                  int retorno = com.EjecutarSQL(entrada,out salida,out pStError);
                  pDataOUT = salida;
                  return retorno;
              }
              catch (System.ServiceModel.FaultException e)
              {
                  throw new System.Runtime.InteropServices.COMException(e.Message);
              }
              catch (System.ServiceModel.CommunicationException)
              {
                  this.InicializaServer();
                  // The array is cast again because entrada from the try block is out of scope in
                  // a catch block.
                  System.Object[] entrada = (System.Object[])pDataIN;
                  System.Object[] salida;
                  int retorno = com.EjecutarSQL(entrada, out salida, out pStError);
                  pDataOUT = salida;
                  return retorno;
              }
              catch (System.TimeoutException)
              {
                  this.InicializaServer();
                  System.Object[] entrada = (System.Object[])pDataIN;
                  System.Object[] salida;

                  int retorno = com.EjecutarSQL(entrada, out salida, out pStError);
                  pDataOUT = salida;
                  return retorno;
              }
              catch (System.Exception e)
              {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + "  " + e.Message);
              }
          }
 
          /// <summary>
          /// Stores the endpoint arguments for later reconnects and replaces com with a fresh
          /// channel. The previous channel is aborted before it is replaced.
          /// </summary>
          public void Set_Appserver(string address, string service)
		  {
			  // Saved before the channel is built, so a later reconnect uses these values even if
			  // building the channel below throws.
			  g_address = address;
			  g_service = service;
			  // Abort drops the old session at once without a closing exchange, and unlike Close
			  // it does not throw when that channel is faulted.
			  if (this.com != null)
				  ((System.ServiceModel.IClientChannel)this.com).Abort();
			  this.com = new ServiceWrapper<KBpPremiBD.ServiceReference.IKBpPremiWCF>(address, service).Channel;
		  }

          private void OnChannelFaulted(object sender, EventArgs e)
          {
          }
   
  
  
          
		/// <summary>
		/// Close shuts the channel down in order but throws on a faulted channel, so a faulted one
		/// is aborted instead. Nothing happens when Set_Appserver never ran.
		/// </summary>
		public void Dispose()
		{
            if (this.com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)this.com;
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
		}


    }
}
