// Stand-in for the application server: a small WCF host, run under Mono, that implements the
// IKEdPmaptWCF contract with rows kept in memory, so that KEdPmapt's code can run here.
// Usage: mono AppServer.exe PORT [DELAY_MS]; with DELAY_MS it answers each call that many
// milliseconds late, as a slow server does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using KEdPmaptBD.ServiceReference;

namespace AppServer
{
	public class KEdPmaptWCF : IKEdPmaptWCF
	{
		#region Datos
		// Shared by all sessions: the rows and the params of each provider.
		static readonly Dictionary<string, List<object>> filas = new Dictionary<string, List<object>>();
		static readonly Dictionary<string, object> parametros = new Dictionary<string, object>();
		// Per session.
		object empresa;
		internal static int demora;

		static void Log(string texto)
		{
			Console.WriteLine(texto);
			// Every operation logs before it answers, so a slow stand-in waits here.
			Thread.Sleep(demora);
		}

		static string Texto(object[] datos, int indice)
		{
			return datos != null && datos.Length > indice ? Convert.ToString(datos[indice]) : "";
		}
		#endregion

		#region AS
		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			Log("AS_ApplyUpdates " + ProviderName);
			lock (filas)
			{
				if (!filas.ContainsKey(ProviderName))
					filas[ProviderName] = new List<object>();
				filas[ProviderName].AddRange((object[])Delta);
			}
			ErrorCount = 0;
			return null;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			Log("AS_GetRecords " + ProviderName);
			lock (filas)
			{
				if (!filas.ContainsKey(ProviderName))
					throw new FaultException("Proveedor desconocido: " + ProviderName);
				object[] registros = (Count < 0 ? filas[ProviderName] : filas[ProviderName].Take(Count)).ToArray();
				RecsOut = registros.Length;
				return registros;
			}
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			Log("AS_DataRequest " + ProviderName);
			return Data;
		}

		public object AS_GetProviderNames()
		{
			Log("AS_GetProviderNames");
			lock (filas)
				return filas.Keys.Cast<object>().ToArray();
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			Log("AS_GetParams " + ProviderName);
			lock (parametros)
				return parametros.ContainsKey(ProviderName) ? parametros[ProviderName] : null;
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			Log("AS_RowRequest " + ProviderName);
			object clave = ((object[])Row)[0];
			lock (filas)
			{
				if (!filas.ContainsKey(ProviderName))
					return null;
				return filas[ProviderName].FirstOrDefault(f => f is object[] && ((object[])f).Length > 0 && Equals(((object[])f)[0], clave));
			}
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			Log("AS_Execute " + ProviderName + " " + CommandText);
			lock (parametros)
				parametros[ProviderName] = Params;
		}
		#endregion

		#region Login
		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			string usuario = Texto(pDataIN, 0);
			Log("ProgramLogin " + usuario);
			if (usuario == "" || Texto(pDataIN, 1) == "")
			{
				pDataOUT = new object[0];
				pStError = "Falta el usuario o la clave";
				return 1;
			}
			pDataOUT = new object[] { usuario };
			pStError = "";
			return 0;
		}
		#endregion

		#region Global
		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			Log("Generic");
			pDataOUT = pDataIN;
			return pDataIN.Length;
		}

		public DateTime BuscarFechaServidor()
		{
			Log("BuscarFechaServidor");
			return DateTime.Now;
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			Log("ActualizarSalidas " + pStCodProg);
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			Log("BuscarPathProgramaArreglo");
			pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe")).ToArray();
		}

		public int GenerarRMT(object[] pDataIN)
		{
			Log("GenerarRMT");
			return pDataIN.Length;
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			empresa = pDataIN[0];
			Log("AsignaEmpresa " + empresa);
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			string sentencia = Texto(pDataIN, 0);
			Log("EjecutarSQL " + sentencia);
			pDataOUT = null;
			pStError = "";
			if (sentencia == "")
			{
				pStError = "La sentencia SQL esta vacia";
				return 1;
			}
			pDataOUT = pDataIN;
			return 0;
		}
		#endregion
	}

	#region Arreglos de Mono
	/// <summary>
	/// Mono ignores ServiceKnownType(typeof(object[])) for synchronous operations, so the
	/// serializer of each operation is given object[] as a known type here.
	/// </summary>
	class SerializadorConArreglos : DataContractSerializerOperationBehavior
	{
		public SerializadorConArreglos(OperationDescription operacion) : base(operacion) { }

		public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
		{
			return base.CreateSerializer(type, name, ns, knownTypes.Concat(new[] { typeof(object[]) }).ToList());
		}
	}

	/// <summary>
	/// A FaultException thrown by the service never reaches the .NET client under Mono, so the
	/// fault message is built here, related to the request, and the session stays open.
	/// </summary>
	class ErroresComoFault : IServiceBehavior, IErrorHandler
	{
		public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
		{
			fault = Message.CreateMessage(version,
				MessageFault.CreateFault(new FaultCode("Sender"), new FaultReason(error.Message)),
				"http://www.w3.org/2005/08/addressing/soap/fault");
			fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
		}

		public bool HandleError(Exception error)
		{
			return true;
		}

		public void ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
		{
			foreach (ChannelDispatcher dispatcher in serviceHostBase.ChannelDispatchers)
				dispatcher.ErrorHandlers.Add(this);
		}

		public void AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, System.Collections.ObjectModel.Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters) { }

		public void Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase) { }
	}
	#endregion

	static class Program
	{
		static void Main(string[] args)
		{
			string direccion = "net.tcp://127.0.0.1:" + args[0] + "/KEdPmaptWCF";
			KEdPmaptWCF.demora = args.Length > 1 ? int.Parse(args[1]) : 0;
			ServiceHost host = new ServiceHost(typeof(KEdPmaptWCF));
			ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKEdPmaptWCF), new NetTcpBinding(SecurityMode.None), direccion);
			foreach (OperationDescription operacion in endpoint.Contract.Operations)
			{
				operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
				operacion.Behaviors.Add(new SerializadorConArreglos(operacion));
			}
			host.Description.Behaviors.Add(new ErroresComoFault());
			host.Open();
			Console.WriteLine("Escuchando en " + direccion);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
