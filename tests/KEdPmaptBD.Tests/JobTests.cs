using System;
using KEdPmaptBD;
using Xunit;

namespace KEdPmaptBD.Tests
{
	/// <summary>One test a job, through KEdPmapt against the stand-in server.</summary>
	public class JobTests : IClassFixture<StandIn>
	{
		readonly KEdPmapt kedpmapt;

		public JobTests(StandIn standIn)
		{
			kedpmapt = StandIn.Conectar(standIn.Port, "ana", "secreto");
		}

		[Fact]
		public void ProgramLogin_returns_the_result_and_data_or_the_refusal()
		{
			Assert.Equal(0, kedpmapt.ProgramLogin(new object[] { "ana", "secreto" }, out object dataOut, out string error));
			Assert.Equal(new object[] { "ana" }, dataOut);
			Assert.Equal(1, kedpmapt.ProgramLogin(new object[] { "ana", "" }, out dataOut, out error));
			Assert.Equal("Falta el usuario o la clave", error);
		}

		[Fact]
		public void Rows_written_are_read_back_and_the_provider_listed()
		{
			object ownerData = "x";
			Assert.Equal(DBNull.Value, kedpmapt.AS_ApplyUpdates("escritos", new object[] { new object[] { "1", "Ana" }, new object[] { "2", "Luis" } }, -1, out int errorCount, ref ownerData));
			object parametros = DBNull.Value;
			// Count -1 returns every row; the DBNull params are expected back as an empty string.
			object filas = kedpmapt.AS_GetRecords("escritos", -1, out int recsOut, 0, null, ref parametros, ref ownerData);
			Assert.Equal(new object[] { new object[] { "1", "Ana" }, new object[] { "2", "Luis" } }, filas);
			Assert.Equal(2, recsOut);
			Assert.Equal("", parametros);
			Assert.Contains("escritos", (object[])kedpmapt.AS_GetProviderNames());
		}

		[Fact]
		public void Provider_requests_are_relayed()
		{
			object ownerData = "x";
			object parametros = new object[] { "p1" };
			kedpmapt.AS_Execute("pedidos", "upd", ref parametros, ref ownerData);
			Assert.Equal(new object[] { "p1" }, kedpmapt.AS_GetParams("pedidos", ref ownerData));
			kedpmapt.AS_ApplyUpdates("pedidos", new object[] { new object[] { "7", "Caja" } }, -1, out int errorCount, ref ownerData);
			Assert.Equal(new object[] { "7", "Caja" }, kedpmapt.AS_RowRequest("pedidos", new object[] { "7" }, 0, ref ownerData));
			Assert.Equal(new object[] { "" }, kedpmapt.AS_DataRequest("pedidos", DBNull.Value));
		}

		[Fact]
		public void Generic_sends_DBNull_as_an_empty_string()
		{
			Assert.Equal(1, kedpmapt.Generic(DBNull.Value, out object dataOut));
			Assert.Equal(new object[] { "" }, dataOut);
		}

		[Fact]
		public void BuscarFechaServidor_returns_the_server_date()
		{
			Assert.Equal(DateTime.Now.Date, kedpmapt.BuscarFechaServidor().Date);
		}

		[Fact]
		public void BuscarPathProgramaArreglo_returns_the_paths()
		{
			kedpmapt.BuscarPathProgramaArreglo(new object[] { "nomina", "caja" }, "", "", "", out object dataOut);
			Assert.Equal(new object[] { "nomina.exe", "caja.exe" }, dataOut);
		}

		[Fact]
		public void EjecutarSQL_returns_the_result_and_the_error()
		{
			Assert.Equal(0, kedpmapt.EjecutarSQL(new object[] { "select 1" }, out object dataOut, out string error));
			Assert.Equal(new object[] { "select 1" }, dataOut);
			Assert.Equal(1, kedpmapt.EjecutarSQL(new object[] { "" }, out dataOut, out error));
			Assert.Equal("La sentencia SQL esta vacia", error);
		}

		[Fact]
		public void Global_calls_without_data_are_relayed()
		{
			kedpmapt.ActualizarSalidas("NOM");
			kedpmapt.AsignaEmpresa(new object[] { "01" });
			Assert.Equal(3, kedpmapt.GenerarRMT(new object[] { "a", "b", "c" }));
		}
	}
}
