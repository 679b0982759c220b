using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.ServiceModel;
using KEdPmaptBD;

namespace KEdPmaptBD.Tests
{
	/// <summary>The stand-in application server, run with mono on a port of 127.0.0.1.</summary>
	public sealed class StandIn : IDisposable
	{
		public readonly string Port = PuertoLibre();
		readonly int demora;
		Process proceso;

		public StandIn() : this(0) { }

		/// <summary>A slow stand-in, that answers each call demora milliseconds late.</summary>
		internal StandIn(int demora)
		{
			this.demora = demora;
			Start();
		}

		public static string PuertoLibre()
		{
			// Port 0 makes the system pick a free port, which is released before returning.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int puerto = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return puerto.ToString();
		}

		public void Start()
		{
			string exe = typeof(StandIn).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "AppServer").Value;
			proceso = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port + " " + demora) { RedirectStandardOutput = true, RedirectStandardInput = true });
			string linea = proceso.StandardOutput.ReadLine();
			if (linea == null || !linea.StartsWith("Escuchando"))
				throw new InvalidOperationException("The stand-in did not start: " + linea);
			proceso.StandardOutput.ReadToEndAsync();
		}

		public void Kill()
		{
			proceso.Kill();
			proceso.WaitForExit();
		}

		public void Dispose()
		{
			Kill();
		}

		public static KEdPmapt Conectar(string port, params object[] login)
		{
			KEdPmapt kedpmapt = new KEdPmapt();
			kedpmapt.Set_Appserver("127.0.0.1", port);
			// ProgramLogin's result and error are ignored here.
			if (login.Length > 0)
				kedpmapt.ProgramLogin(login, out object dataOut, out string error);
			return kedpmapt;
		}

		/// <summary>Gives the channel that kedpmapt holds now this operation timeout.</summary>
		public static void Plazo(KEdPmapt kedpmapt, TimeSpan plazo)
		{
			((IContextChannel)typeof(KEdPmapt).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kedpmapt)).OperationTimeout = plazo;
		}
	}
}
