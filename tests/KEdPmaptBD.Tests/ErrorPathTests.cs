using System;
using System.Runtime.InteropServices;
using System.Threading;
using KEdPmaptBD;
using Xunit;

namespace KEdPmaptBD.Tests
{
	/// <summary>The error paths, the reconnect and Dispose.</summary>
	public class ErrorPathTests
	{
		const string Inactividad = "El tiempo de inactividad ha sido superado";

		[Fact]
		public void A_server_fault_arrives_as_a_COMException_with_its_text()
		{
			using (StandIn standIn = new StandIn())
			{
				object parametros = DBNull.Value, ownerData = "x";
				COMException ex = Assert.Throws<COMException>(() => StandIn.Conectar(standIn.Port, "ana", "secreto").AS_GetRecords("nadie", -1, out int recsOut, 0, "", ref parametros, ref ownerData));
				Assert.Equal("Proveedor desconocido: nadie", ex.Message);
			}
		}

		[Fact]
		public void ProgramLogin_with_nothing_listening_returns_0_and_the_error()
		{
			// Nothing listens there, yet ProgramLogin is expected to return 0, set dataOut to 0
			// and report the failure in error.
			Assert.Equal(0, StandIn.Conectar(StandIn.PuertoLibre()).ProgramLogin(new object[] { "ana", "secreto" }, out object dataOut, out string error));
			Assert.Equal(0, dataOut);
			Assert.NotEmpty(error);
		}

		[Fact]
		public void After_a_restart_the_calls_reconnect_and_log_in_again()
		{
			using (StandIn standIn = new StandIn())
			{
				KEdPmapt kedpmapt = StandIn.Conectar(standIn.Port, "ana", "secreto");
				// The restart breaks KEdPmapt's channel, so this call needs a new one; the fresh
				// process has no rows, hence the empty list.
				standIn.Kill();
				standIn.Start();
				Assert.Empty((object[])kedpmapt.AS_GetProviderNames());
				standIn.Kill();
				standIn.Start();
				Assert.Equal(0, kedpmapt.EjecutarSQL(new object[] { "select 1" }, out object dataOut, out string error));
			}
		}

		[Fact]
		public void A_timeout_does_not_send_the_updates_or_the_SQL_again()
		{
			using (StandIn lento = new StandIn(1000))
			{
				KEdPmapt kedpmapt = StandIn.Conectar(lento.Port, "ana", "secreto");
				StandIn.Plazo(kedpmapt, TimeSpan.FromMilliseconds(500));
				object ownerData = "x", parametros = DBNull.Value;
				Assert.Contains(Inactividad, Assert.Throws<COMException>(() => kedpmapt.AS_ApplyUpdates("lentos", new object[] { new object[] { "1", "Ana" } }, -1, out int errorCount, ref ownerData)).Message);
				// A connection opened while the stand-in under Mono is still in the timed-out call waits, so the reconnect waits for that call to end.
				Thread.Sleep(1000);
				kedpmapt.AS_GetRecords("lentos", -1, out int recsOut, 0, "", ref parametros, ref ownerData);
				Assert.Equal(1, recsOut);
				// The reconnect made a new channel with the default timeout, so the short one is
				// set again.
				StandIn.Plazo(kedpmapt, TimeSpan.FromMilliseconds(500));
				Assert.Contains(Inactividad, Assert.Throws<COMException>(() => kedpmapt.EjecutarSQL(new object[] { "select 1" }, out object dataOut, out string error)).Message);
			}
		}

		[Fact]
		public void A_reconnect_with_a_refused_login_throws_the_server_text()
		{
			using (StandIn standIn = new StandIn())
			{
				KEdPmapt kedpmapt = StandIn.Conectar(standIn.Port, "ana", "");
				standIn.Kill();
				standIn.Start();
				Assert.Equal("Falta el usuario o la clave", Assert.Throws<COMException>(() => kedpmapt.AS_GetProviderNames()).Message);
			}
		}

		[Fact]
		public void Calls_that_do_not_reconnect_fail_with_the_server_down()
		{
			KEdPmapt kedpmapt = StandIn.Conectar(StandIn.PuertoLibre());
			Assert.Contains(Inactividad, Assert.Throws<COMException>(() => kedpmapt.Generic(DBNull.Value, out object dataOut)).Message);
			object parametros = DBNull.Value, ownerData = "x";
			Assert.Throws<COMException>(() => kedpmapt.AS_Execute("pedidos", "upd", ref parametros, ref ownerData));
		}

		[Fact]
		public void Dispose_closes_an_open_channel_and_aborts_a_faulted_one()
		{
			using (StandIn standIn = new StandIn())
			{
				KEdPmapt abierto = StandIn.Conectar(standIn.Port, "ana", "secreto");
				abierto.Dispose();
				Assert.Throws<COMException>(() => abierto.BuscarFechaServidor());
			}
			KEdPmapt fallido = StandIn.Conectar(StandIn.PuertoLibre());
			Assert.Throws<COMException>(() => fallido.BuscarFechaServidor());
			fallido.Dispose();
		}
	}
}
