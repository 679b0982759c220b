/*
 * Wraps a session-based WCF service in a COM-visible class, so a COM client calls ordinary methods
 * while each call is forwarded over the channel held in com. Set_Appserver must run before any
 * other call; until then com is null and a call ends in the general catch as a COMException.
 * ProgramLogin records its input so that InicializaServer can rebuild the channel and log in again
 * with the same data after a CommunicationException. AS_ApplyUpdates, AS_GetRecords,
 * AS_DataRequest, AS_GetProviderNames, AS_GetParams, AS_RowRequest and EjecutarSQL reconnect and
 * retry once. The other methods report a lost connection as a COMException that carries the fixed
 * inactivity message.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KEdPmaptBD
{
	/// <summary>
	/// COM contract for the login and Global operations. The AS_ methods are not declared here; COM
	/// reaches them through the class interface, which AutoDual generates from the class's public
	/// members.
	/// </summary>
	[ComVisible(true)]
	[Guid("4571FB1C-7B2F-453F-B7D9-3B38B23F9B77")]
	public interface IKEdPmapt
	{
		#region Infraestructura
		/// <summary>
		/// Both strings go unchanged to ServiceWrapper to build the endpoint, and they are kept for
		/// later reconnects.
		/// </summary>
		void Set_Appserver(string valueA, string valueB);
		#endregion

		#region Login
		/// <summary>
		/// p_data_in must hold an object array. Its elements pass unchanged to the service, which
		/// fills p_data_out and p_txtError.
		/// </summary>
		int ProgramLogin(
		object p_data_in,
		out object p_data_out,
		out string p_txtError);
		#endregion

        #region Global
        int Generic(
        object pDataIN,
        out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(
        object pArrPrograma,
        string pStParams,
        string pStTipUsua,
        string pStCodUsua,
        out object pDataOUT);

        int GenerarRMT(
        object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(
        object pDataIN,
        out object pDataOUT,
        out string pStError);
        #endregion
	}

	/// <summary>
	/// AutoDual plus the fixed Guid and ProgId let COM clients create the class by name and call it
	/// early- or late-bound. The member layout of the class is part of that COM contract.
	/// </summary>
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.AutoDual)]
	[Guid("1EF98290-1DCB-41B9-ABDC-557250A55832")]
	[ProgId("KEdPmaptBD.KEdPmapt")]
	public class KEdPmapt : IKEdPmapt, IDisposable, Midas.IAppServer
	{
		/// <summary>
		/// Appended to the exception type name when a timeout or connection loss is reported, so
		/// the COM caller sees a readable reason rather than the transport text.
		/// </summary>
		string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

		#region Infraestructura
        /// <summary>
        /// Holds the channel proxy. It is cast to IClientChannel to abort or close it, and every
        /// call in the class goes through whichever instance Set_Appserver built last.
        /// </summary>
        ServiceReference.IKEdPmaptWCF com;       
        /// <summary>
        /// Holds the input of the last ProgramLogin call, which InicializaServer sends again on
        /// reconnect.
        /// </summary>
        object g_data_in;
        /// <summary>
        /// Receives the output of a replayed login. Only g_Txterror is read afterwards, as the text
        /// of the exception.
        /// </summary>
        object g_data_out;
        string g_Txterror;
        /// <summary>
        /// Keeps the two endpoint values from the last Set_Appserver call so InicializaServer can
        /// rebuild the same channel.
        /// </summary>
        string g_servidor;
        string g_puerto;
        /// <summary>
        /// Creates no channel; COM creation needs a parameterless constructor, so the channel is
        /// set up separately through Set_Appserver.
        /// </summary>
        public KEdPmapt(){ }

        /// <summary>
        /// Order matters here: the channel is replaced first, then the login is replayed, because
        /// the service contract requires a session and a new channel starts a new, unauthenticated
        /// one.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_servidor, g_puerto);
            // Only a login result of 1 throws. ProgramLogin returns 0 when the connection itself
            // fails, so in that case the caller's retry goes ahead and the error comes from the
            // retried call.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror)==1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }

        public void Set_Appserver(string valueA, string valueB)
        {
            g_servidor = valueA;
            g_puerto = valueB;
            // Abort drops the old channel without the close handshake, which means it works even
            // when that channel has already faulted.
            if (com != null)
                ((IClientChannel)com).Abort();
            // The channel is aborted and replaced on every call; valueA and valueB are kept so
            // InicializaServer can rebuild the same endpoint after a connection failure.
            com = (new ServiceWrapper<ServiceReference.IKEdPmaptWCF>(valueA, valueB)).Channel;
        }

		private void OnChannelFaulted(object sender, EventArgs e)
		{
		}
		#endregion

		#region AS
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			// FaultException derives from CommunicationException, so its catch must stay first.
			// Otherwise server-side faults would be taken as connection loss and retried.
			try
			{
				object Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				// A null result becomes DBNull.Value, so the COM caller receives a Null variant
				// instead of an empty reference.
				return Result != null ? Result : DBNull.Value;
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// The retry runs outside the try block. Anything thrown by the reconnect or the
				// second call reaches the caller unwrapped.
				InicializaServer();
				object Result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				return Result != null ? Result : DBNull.Value;
			}
			catch (TimeoutException ex)
			{
				// The server may have applied the delta already, so a timeout is not retried.
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
			// The service expects a string, so a missing CommandText is sent as "".
			if (CommandText == null)
				CommandText = "";
			// A Null variant is replaced by "" and then wrapped below. DBNull therefore reaches
			// the service as the one-element array {""}.
			if (Params is DBNull)
				Params = "";
			object[] p;
			// The service takes an object array. A single value is wrapped, so Params = 5 is sent
			// as {5}, while an array passes through as is.
			if (Params is object[])
				p = (object[])Params;
			else
			{
				p = new object[1];
				p[0] = Params;
			}
			try
			{
				object Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
				// The caller's Params always comes back as "". The array p, which the service may
				// change by ref, is not copied back.
				Params = "";
				return Result;
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				InicializaServer();
				object Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
				Params = "";
				return Result;
			}
			catch (TimeoutException ex)
			{
				// A timeout here reconnects and retries just as a connection loss does. The retry
				// replays the same p and OwnerData.
				InicializaServer();
				object Result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref p, ref OwnerData);
				Params = "";
				return Result;
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_DataRequest(string ProviderName, object Data)
		{
			object[] p;
			// Data must be either DBNull or an object array. This cast runs before the try, so a
			// wrong type surfaces as InvalidCastException rather than COMException.
			if (!(Data is DBNull))
				p = (object[])Data;
			else
			{
				p = new object[1];
				p[0] = "";
			}
			try
			{
				return com.AS_DataRequest(ProviderName, p);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				InicializaServer();
				return com.AS_DataRequest(ProviderName, p);
			}
			catch (TimeoutException ex)
			{
				// Unlike AS_GetRecords, a timeout here is not retried; it is
				// reported with the fixed inactivity message, and only connection failures trigger
				// a reconnect.
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetProviderNames()
		{
			try
			{
				return com.AS_GetProviderNames();
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// This is a read-only call, so it reconnects and retries once. A timeout, by
				// contrast, is reported without a retry.
				InicializaServer();
				return com.AS_GetProviderNames();
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			try
			{
				// OwnerData passes by ref straight through, so whatever the service returns in it
				// reaches the COM caller.
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				InicializaServer();
				return com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			try
			{
				// Row and RequestType go to the service unchanged. Only a connection loss is
				// retried.
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				InicializaServer();
				return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			try
			{
				// Params and OwnerData pass by ref without the normalisation AS_GetRecords
				// applies, so the service sees the caller's variants as given.
				com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (CommunicationException ex)
			{
				// No reconnect here. A lost connection is reported with the transport's own
				// message.
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
			catch (TimeoutException ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
			}
			catch (Exception ex)
			{
				throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
			}
		}
		#endregion

		#region Login
		public int ProgramLogin(
		object p_data_in,
		out object p_data_out,
		out string p_txtError)
		{
			try
			{
				// The input is stored before the call, so even a failed login becomes the data
				// that InicializaServer replays.
				g_data_in = p_data_in;
				 
				object[] dataOUT;
				// The cast sits inside the try, so an input that is not an array ends in the
				// general catch as a COMException.
				object[] dataIN = (object[])p_data_in;
				 
				int result = com.ProgramLogin(
				dataIN,
				out dataOUT,
				out p_txtError);

				p_data_out = dataOUT;

				return result;
			}
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // A connection or timeout failure does not throw. It returns 0, puts the transport
                // message in p_txtError and sets p_data_out to the integer 0, not an array.
                p_data_out = 0;
                p_txtError = ex.Message;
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
				throw new System.Runtime.InteropServices.COMException(ex.Message);
			}
		}
		#endregion

        #region Global
        public int Generic(
        object pDataIN,
        out object pDataOUT)
        {
            object[] dataIN;
            // A Null variant is sent as {""} so the service always receives an array. Any other
            // non-array value fails the cast before the try.
            if (pDataIN is DBNull)
            {
                dataIN = new object[1];
                dataIN[0] = "";
            }
            else 
                dataIN = (object[])pDataIN;
            try
            { 
                object[] dataOUT;
                 
                int rpta = com.Generic(
                dataIN,
                out dataOUT);

                pDataOUT = dataOUT;

                return rpta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // Generic is not retried. A connection loss is reported with the inactivity
                // message just as a timeout is.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + ex.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        { 
            try
            {
                // Returns the server's clock rather than the local one. From here on, error texts
                // join the type name and the message with two spaces.
                return com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        { 
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            } 
        }

        public void BuscarPathProgramaArreglo(
        object pArrPrograma,
        string pStParams,
        string pStTipUsua,
        string pStCodUsua,
        out object pDataOUT)
        { 
            try
            {
                // pArrPrograma must be an object array; otherwise the cast fails into the general
                // catch. The three strings go through unchanged.
                object[] arrPrograma = (object[])pArrPrograma;

                object[] dataOUT;
                 
                com.BuscarPathProgramaArreglo(
                arrPrograma,
                pStParams,
                pStTipUsua,
                pStCodUsua,
                out dataOUT);

                // pDataOUT is assigned only after the service returns. Every failure path throws,
                // so the caller never reads a half-filled value.
                pDataOUT = dataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            } 
        }

        public int GenerarRMT(
        object pDataIN)
        {
            try
            {
                // The service's integer result is returned unchanged. On a connection loss nothing
                // is retried.
                object[] dataIN = (object[])pDataIN;

                return com.GenerarRMT(dataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " +  Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            } 
        }

        public void AsignaEmpresa(
        object pDataIN)
        { 
            try
            {
                // The service returns nothing; only the exceptions tell the caller whether the
                // call failed.
                object[] dataIN = (object[])pDataIN;
                com.AsignaEmpresa(dataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            } 
        }

        public int EjecutarSQL(
        object pDataIN,
        out object pDataOUT,
        out string pStError)
        {
            // dataIN and rpta are declared outside the try so that the catch blocks below are in
            // scope to use them.
            object[] dataIN;
            int rpta;
            try
            {
                // The cast runs inside the try. If it fails, the general catch reports it before
                // any service call is made.
                dataIN = (object[])pDataIN;

                object[] dataOUT;

                rpta = com.EjecutarSQL(
                dataIN,
                out dataOUT,
                out pStError);

                pDataOUT = dataOUT;

                return rpta;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // The retry recasts pDataIN rather than reusing dataIN; both hold the same array,
                // since the first cast succeeded before the service call could fail.
                InicializaServer();
                object[] dataOUT;

                rpta = com.EjecutarSQL(
                (object[])pDataIN,
                out dataOUT,
                out pStError);

                // Only the retry's outputs reach the caller, because the first attempt threw
                // before it assigned pDataOUT or pStError.
                pDataOUT = dataOUT;
                return rpta;
            }
            catch (TimeoutException ex)
            {
                // The server may have run the statement already, so a timeout is not retried.
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.GetType().FullName + "  " + ex.Message);
            } 
        }
        #endregion

		/// <summary>
		/// Close on a faulted channel would throw, so a faulted channel is aborted instead. A
		/// healthy channel is closed normally, which ends the server session.
		/// </summary>
		public void Dispose()
		{
			if (com != null)
			{
				IClientChannel channel = (IClientChannel)com;
				if (channel.State == CommunicationState.Faulted)
					channel.Abort();
				else
					channel.Close();
			}
		}
	}
}
