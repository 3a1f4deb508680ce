/*
 * Runs the KNmNcipr client against the stub application server, which is hosted in the test
 * process on a free loopback port. xUnit builds a new instance of this class for each test, so
 * each test gets its own port, host and client, and Dispose tears them down afterwards. Most tests
 * call Login first, because the stub faults every call except ProgramLogin until its session has a
 * user. The stub's Salidas list and providers table are static, so they outlive Restart and are
 * shared by every test in the process; the tests therefore use separate provider names and check
 * Salidas only with Contains.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmNciprBD;
using Xunit;

namespace KNmNciprBD.Tests
{
    public class KNmNciprTests : IDisposable
    {
        private readonly int port;
        private ServiceHost host;
        private readonly KNmNcipr server = new KNmNcipr();
        /// <summary>
        /// OwnerData passed by reference to every provider call; it starts as null.
        /// </summary>
        private object owner;

        public KNmNciprTests()
        {
            // Binding port 0 lets the OS pick a free port; the listener is stopped at once so the
            // stub host can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The host must be open before the client is pointed at it and makes its first call.
            host = AppServerService.Open(port);
            server.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            // The client is disposed before the host goes down; Abort shuts the host down at once
            // instead of waiting for open sessions to end, as Close does.
            server.Dispose();
            host.Abort();
        }

        private void Login()
        {
            // The stub accepts any non-empty first element as the user and never reads the
            // password.
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out object dataOut, out string error));
        }

        private void Restart()
        {
            // Closing and reopening on the same port drops the client's session, and the new
            // per-session stub instance starts without a user, so the next call needs a new
            // channel and a new login.
            host.Close();
            host = AppServerService.Open(port);
        }

        [Fact]
        public void ProgramLogin_returns_the_user_or_the_servers_error()
        {
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out object dataOut, out string error));
            // The stub returns the user name as the only element of the output array.
            Assert.Equal(new object[] { "ana" }, dataOut);

            // An empty user makes the stub return 1 and set its error text.
            Assert.Equal(1, server.ProgramLogin(new object[] { "", "" }, out dataOut, out error));
            Assert.Equal("Usuario o contraseña no válidos", error);
        }

        [Fact]
        public void Generic_sends_an_array_and_DBNull_as_one_empty_string()
        {
            Login();
            // The stub echoes the input array and returns its length.
            Assert.Equal(2, server.Generic(new object[] { "a", 7 }, out object dataOut));
            Assert.Equal(new object[] { "a", 7 }, dataOut);

            // The stub returns the array's length, so 1 and an echoed empty string show that
            // DBNull went over the wire as an array holding one empty string.
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_gives_the_servers_date()
        {
            Login();
            // Server and test share this machine's clock, so a one-minute window on either side
            // covers the round trip.
            Assert.InRange(server.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_reaches_the_server()
        {
            Login();
            server.ActualizarSalidas("NOMINA01");
            // Salidas is static and written by the server's threads, so it is read under the same
            // lock the stub takes when adding to it.
            lock (AppServerService.Salidas) Assert.Contains("NOMINA01", AppServerService.Salidas);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_gives_a_path_for_each_program()
        {
            Login();
            server.BuscarPathProgramaArreglo(new object[] { "NOM", "CON" }, "-x", "A", "ana", out object dataOut);
            // The stub appends ".exe" and, when params are given, a space and the params to each
            // name: NOM with -x gives "NOM.exe -x".
            Assert.Equal(new object[] { "NOM.exe -x", "CON.exe -x" }, dataOut);
        }

        [Fact]
        public void GenerarRMT_returns_the_servers_count()
        {
            Login();
            // The stub returns the number of elements sent.
            Assert.Equal(3, server.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_is_seen_by_EjecutarSQL_and_an_empty_statement_is_an_error()
        {
            Login();
            // The company is kept on this session's stub instance, so EjecutarSQL in the same
            // session returns it as the second element.
            server.AsignaEmpresa(new object[] { "EMP01" });
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out object dataOut, out string error));
            Assert.Equal(new object[] { "SELECT 1", "EMP01" }, dataOut);

            // An empty statement makes the stub return 1 and set its error text.
            Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void Data_provider_calls_reach_the_providers_table()
        {
            Login();
            // The stub returns null from AS_ApplyUpdates; the test expects the client to hand it
            // back as DBNull.Value.
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("PROV_DATOS", "1;Ana", 0, out int errors, ref owner));
            server.AS_ApplyUpdates("PROV_DATOS", "2;Luis", 0, out errors, ref owner);
            Assert.Equal(0, errors);

            object parameters = DBNull.Value;
            // Count -1 asks for every record, which the stub joins with newlines in insertion
            // order; the stub ignores CommandText, so null is accepted.
            Assert.Equal("1;Ana\n2;Luis", server.AS_GetRecords("PROV_DATOS", -1, out int recsOut, 0, null, ref parameters, ref owner));
            Assert.Equal(2, recsOut);
            parameters = new object[] { "p1", "p2" };
            // Count 1 takes only the first record.
            Assert.Equal("1;Ana", server.AS_GetRecords("PROV_DATOS", 1, out recsOut, 0, "", ref parameters, ref owner));
            // The stub never assigns Params, yet the test expects the client to hand back an empty
            // string in place of the array it passed.
            Assert.Equal("", parameters);

            Assert.Contains("PROV_DATOS", ((string)server.AS_GetProviderNames()).Split(','));
            // In the stub, AS_GetParams returns the provider's record count, here 2.
            Assert.Equal(2, server.AS_GetParams("PROV_DATOS", ref owner));
            Assert.Equal("fila", server.AS_RowRequest("PROV_DATOS", "fila", 0, ref owner));
            // The stub returns Data.Length, so 1 shows that DBNull was sent as a one-element
            // array.
            Assert.Equal(1, server.AS_DataRequest("PROV_DATOS", DBNull.Value));

            object executeParams = null;
            // In the stub, AS_Execute clears the provider whatever the command text, so the count
            // drops to 0.
            server.AS_Execute("PROV_DATOS", "DELETE", ref executeParams, ref owner);
            Assert.Equal(0, server.AS_GetParams("PROV_DATOS", ref owner));
        }

        [Fact]
        public void A_server_fault_comes_back_as_a_COMException()
        {
            // Without a login the stub throws a FaultException with this text; the client is
            // expected to raise it as a COMException with the same message.
            var ex = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            Assert.Equal("Sesión no iniciada", ex.Message);
        }

        [Fact]
        public void After_a_server_restart_the_call_reconnects_and_logs_in_again()
        {
            Login();
            // The record goes into the stub's static table, so it survives Restart.
            server.AS_ApplyUpdates("PROV_RECONEXION", "1;Ana", 0, out int errors, ref owner);

            Restart();
            object parameters = DBNull.Value;
            // This only returns the record if the client reconnected and logged in again, since
            // the new stub instance has no user.
            Assert.Equal("1;Ana", server.AS_GetRecords("PROV_RECONEXION", -1, out int recsOut, 0, "", ref parameters, ref owner));

            Restart();
            // A second restart checks reconnection on another call; only the statement is checked,
            // because the new session has no company set.
            Assert.Equal(0, server.EjecutarSQL(new object[] { "SELECT 1" }, out object dataOut, out string error));
            Assert.Equal("SELECT 1", ((object[])dataOut)[0]);
        }

        [Fact]
        public void A_call_after_Dispose_fails_with_a_COMException()
        {
            Login();
            server.Dispose();
            // After Dispose the client is expected to fail with a COMException rather than
            // reconnect.
            Assert.Throws<COMException>(() => server.GenerarRMT(new object[] { "a" }));
        }
    }
}
