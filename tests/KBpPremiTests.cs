using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using Xunit;

namespace KBpPremiBD.Tests
{
	/// <summary>
	/// Each test calls the real KBpPremi as a COM client does, against the stand-in application
	/// server hosted in-process on a free loopback port. Under Mono a lost connection reaches the
	/// client first as a TimeoutException.
	/// </summary>
	public class KBpPremiTests : IDisposable
	{
		private const string Service = "KBpPremiWCF";
		private const string Fixed = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
		private readonly StringWriter served = new StringWriter();
		private readonly string address;
		/// <summary>
		/// Not readonly because Restart replaces it with a new host.
		/// </summary>
		private ServiceHost host;
		/// <summary>
		/// xUnit builds a new instance for each test, so each test gets its own KBpPremi, port and
		/// host.
		/// </summary>
		private readonly KBpPremi premi = new KBpPremi();

		public KBpPremiTests()
		{
			// Must come before the host opens, so that every call the server logs lands in served.
			Console.SetOut(served);
			// Port 0 lets the system choose a free port. The port is read back, and the listener
			// is stopped so the host can bind that same port.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			address = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			host = AppServer.AppServer.Open(address, Service);
			premi.Set_Appserver(address, Service);
		}

		public void Dispose()
		{
			// The client goes first, while its server is still up; the host is aborted whether or
			// not the test restarted it.
			premi.Dispose();
			host.Abort();
		}

		private object[] Login()
		{
			object dataOut;
			string error;
			// Any result other than 0 fails the test at once. On success the stub's answer is the
			// user plus a running login count.
			Assert.Equal(0, premi.ProgramLogin(new object[] { "user", "secret" }, out dataOut, out error));
			return (object[])dataOut;
		}

		/// <summary>
		/// The connection is lost: the server goes away and a new one listens at the same address.
		/// </summary>
		private void Restart()
		{
			// Aborting the host cuts every session. The new host starts a fresh per-session
			// instance, so its provider list is empty.
			host.Abort();
			host = AppServer.AppServer.Open(address, Service);
		}

		private int Served(string call)
		{
			// Escaping is needed because the patterns hold brackets and quotes, as in
			// ActualizarSalidas["P01"]. Without it, the brackets would be read as a character
			// class. The count is of substrings in all output, so "ProgramLogin" matches every
			// login line.
			return Regex.Matches(served.ToString(), Regex.Escape(call)).Count;
		}

		[Fact]
		public void Set_Appserver_OpensTheChannelAtTheAddress()
		{
			// The stub answers with the array length, 2.
			Assert.Equal(2, premi.GenerarRMT(new object[] { 1, 2 }));
			host.Abort();
			// Once the host is gone, Set_Appserver itself is expected to fail, which shows it
			// connects at once rather than on the first call.
			Assert.ThrowsAny<SocketException>(() => premi.Set_Appserver(address, Service));
		}

		[Fact]
		public void ProgramLogin_ReturnsTheAnswerOrTheLoginError()
		{
			Assert.Equal("user", Login()[0]);
			object dataOut;
			string error;
			Assert.Equal(1, premi.ProgramLogin(new object[] { "", "secret" }, out dataOut, out error));
			Assert.Equal("user is empty", error);
			// A bare string where an array is expected comes back as a COMException, not as an
			// error result.
			Assert.Throws<COMException>(() => premi.ProgramLogin("user", out dataOut, out error));
		}

		[Fact]
		public void ProgramLogin_OnALostConnectionReturnsZeroAndTheErrorText()
		{
			Login();
			Restart();
			object dataOut;
			string error;
			Assert.Equal(0, premi.ProgramLogin(new object[] { "user", "secret" }, out dataOut, out error));
			// After a lost connection, the expected data is the number 0 rather than an array.
			Assert.Equal(0, dataOut);
			Assert.NotEmpty(error);
		}

		[Fact]
		public void Generic_SendsDBNullAsOneEmptyItem()
		{
			object dataOut;
			Assert.Equal(2, premi.Generic(new object[] { "a", 1 }, out dataOut));
			Assert.Equal(new object[] { "a", 1 }, dataOut);
			// DBNull travels as the one-item array {""}, which the stub echoes back with length 1.
			Assert.Equal(1, premi.Generic(DBNull.Value, out dataOut));
			Assert.Equal(new object[] { "" }, dataOut);
		}

		[Fact]
		public void BuscarFechaServidor_ReturnsTheServersClock()
		{
			// A one-minute window, since the stub reads the same machine's clock.
			Assert.InRange(premi.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		}

		[Fact]
		public void ActualizarSalidas_SendsTheProgramCode()
		{
			premi.ActualizarSalidas("P01");
			// The stub logs strings in quotes inside brackets, so this matches exactly one served
			// call with "P01".
			Assert.Equal(1, Served("ActualizarSalidas[\"P01\"]"));
		}

		[Fact]
		public void BuscarPathProgramaArreglo_AnswersEachProgram()
		{
			object dataOut;
			premi.BuscarPathProgramaArreglo(new object[] { "A", "B" }, "x=1", "U", "7", out dataOut);
			Assert.Equal(new object[] { "A?x=1", "B?x=1" }, dataOut);
			COMException e = Assert.Throws<COMException>(() => premi.BuscarPathProgramaArreglo("A", "", "U", "7", out dataOut));
			// The message begins with the exception's type name followed by two spaces.
			Assert.StartsWith("System.InvalidCastException  ", e.Message);
		}

		[Fact]
		public void GenerarRMT_SendsTheData()
		{
			Assert.Equal(3, premi.GenerarRMT(new object[] { 1, 2, 3 }));
		}

		[Fact]
		public void AsignaEmpresa_SendsTheData()
		{
			premi.AsignaEmpresa(new object[] { "01" });
			Assert.Equal(1, Served("AsignaEmpresa[\"01\"]"));
		}

		[Fact]
		public void EjecutarSQL_ReturnsTheAnswerOrTheSQLError()
		{
			object dataOut;
			string error;
			Assert.Equal(1, premi.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
			Assert.Equal(new object[] { "select 1" }, dataOut);
			Assert.Equal(1, premi.EjecutarSQL(new object[] { "" }, out dataOut, out error));
			Assert.Equal("SQL text is empty", error);
		}

		[Fact]
		public void ProviderCalls_AnswerFromWhatTheyReceived()
		{
			object owner = "o";
			Assert.Equal("[\"A\", \"o\"]", premi.AS_GetParams("A", ref owner));
			Assert.Equal("[\"B\", \"row\", 2, \"o\"]", premi.AS_RowRequest("B", "row", 2, ref owner));
			Assert.Equal("[\"C\", [\"\"]]", premi.AS_DataRequest("C", DBNull.Value));
			// Names come back in the order each provider was first used in this session: A, B, C.
			Assert.Equal("A,B,C", premi.AS_GetProviderNames());
		}

		[Fact]
		public void AS_GetRecords_SendsParamsAsAnArrayAndResetsThem()
		{
			int recsOut;
			object owner = "o";
			object param = DBNull.Value;
			// A null CommandText reaches the server as "", and DBNull params arrive as [""].
			Assert.Equal("[\"P\", \"\", [\"\"]]", premi.AS_GetRecords("P", -1, out recsOut, 0, null, ref param, ref owner));
			param = 5;
			Assert.Equal("[\"P\", \"q\", [5]]", premi.AS_GetRecords("P", -1, out recsOut, 0, "q", ref param, ref owner));
			// After the call, a scalar param has been wrapped in an array for sending and then
			// reset to "".
			Assert.Equal("", param);
			param = new object[] { 1, "x" };
			premi.AS_GetRecords("P", -1, out recsOut, 0, "q", ref param, ref owner);
			// The stub sets RecsOut to the length of the array it received, here 2.
			Assert.Equal(2, recsOut);
		}

		[Fact]
		public void AS_ApplyUpdates_ReturnsNullAsDBNull()
		{
			int errorCount;
			object owner = "o";
			// The stub returns null, and the caller is expected to see DBNull.Value.
			Assert.Equal(DBNull.Value, premi.AS_ApplyUpdates("P", "delta", -1, out errorCount, ref owner));
			Assert.Equal(0, errorCount);
		}

		[Fact]
		public void AS_Execute_ReturnsTheParamsTheServerSet()
		{
			object param = "", owner = "o";
			premi.AS_Execute("P", "update", ref param, ref owner);
			Assert.Equal("ran update", param);
		}

		[Fact]
		public void RetryingCalls_ReconnectAndLogInAgainWithTheSameData()
		{
			Login();
			object dataOut, owner = "o", param = "";
			string error;
			int count;
			Restart();
			// The stub's EjecutarSQL returns the item count, 1.
			Assert.Equal(1, premi.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
			Restart();
			Assert.Equal("[\"P\", \"q\", [\"\"]]", premi.AS_GetRecords("P", -1, out count, 0, "q", ref param, ref owner));
			Restart();
			Assert.Equal(DBNull.Value, premi.AS_ApplyUpdates("P", "delta", -1, out count, ref owner));
			// One explicit login plus one re-login after each of the three restarts gives 4, each
			// with the same user and password.
			Assert.Equal(4, Served("ProgramLogin[\"user\", \"secret\"]"));
		}

		[Fact]
		public void Reconnect_ThrowsTheErrorTextOfAFailedLogin()
		{
			object dataOut;
			string error;
			// The login fails, but its data is still the data a reconnect logs in with again.
			premi.ProgramLogin(new object[] { "", "secret" }, out dataOut, out error);
			Restart();
			COMException e = Assert.Throws<COMException>(() => premi.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
			// The reconnect's failed re-login surfaces as the call's COMException, carrying the
			// server's error text.
			Assert.Equal("user is empty", e.Message);
		}

		[Fact]
		public void Errors_ReachTheCallerAsCOMException()
		{
			object param = "", owner = "o";
			// Each FaultException text raised by the stub's Require reaches the caller unchanged
			// as the COMException message.
			Assert.Equal("provider name is empty", Assert.Throws<COMException>(() => premi.AS_Execute("", "update", ref param, ref owner)).Message);
			Assert.Equal("company code is empty", Assert.Throws<COMException>(() => premi.AsignaEmpresa(new object[] { "" })).Message);
			Assert.Equal("program code is empty", Assert.Throws<COMException>(() => premi.ActualizarSalidas("")).Message);
			Assert.StartsWith("System.InvalidCastException", Assert.Throws<COMException>(() => premi.GenerarRMT(1)).Message);
		}

		[Fact]
		public void CallsThatDoNotRetryATimeout_ReportTheFixedTextAndDoNotLogInAgain()
		{
			object dataOut, param = "", owner = "o";
			Action[] calls = {
				() => premi.Generic(DBNull.Value, out dataOut),
				() => premi.BuscarFechaServidor(),
				() => premi.ActualizarSalidas("P01"),
				() => premi.AS_GetProviderNames(),
				() => premi.AS_Execute("P", "update", ref param, ref owner) };
			foreach (Action call in calls)
			{
				// A fresh login before each restart, so any re-login would show up in the count
				// below.
				Login();
				Restart();
				string message = Assert.Throws<COMException>(call).Message;
				Assert.StartsWith("System.TimeoutException", message);
				Assert.EndsWith(Fixed, message);
				// Reconnects for the next call, since the failed call leaves the channel unusable.
				premi.Set_Appserver(address, Service);
			}
			// Only the five explicit logins reached the server, so none of these calls logged in
			// again.
			Assert.Equal(calls.Length, Served("ProgramLogin"));
		}

		[Fact]
		public void Dispose_ClosesTheChannel()
		{
			premi.Dispose();
			// After Dispose, a call reports ObjectDisposedException wrapped in a COMException.
			Assert.StartsWith("System.ObjectDisposedException", Assert.Throws<COMException>(() => premi.GenerarRMT(new object[0])).Message);
		}
	}
}
