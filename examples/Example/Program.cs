// Does a Delphi client's part, since COM is not available here: Example.exe <host> <port> <user> <password>
using System;
using KNmNciprBD;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var server = new KNmNcipr())
            {
                server.Set_Appserver(args[0], args[1]);
                // A result of 1 means the login failed and error holds the reason, which is
                // printed before quitting.
                if (server.ProgramLogin(new object[] { args[2], args[3] }, out object dataOut, out string error) == 1)
                {
                    Console.WriteLine(error);
                    return;
                }
                Console.WriteLine("Fecha del servidor: " + server.BuscarFechaServidor());

                object owner = null;
                // With the stub server, each delta string is stored as one record of the CLIENTES
                // provider; owner is passed by reference and reused across calls.
                server.AS_ApplyUpdates("CLIENTES", "1;Ana", 0, out int errors, ref owner);
                server.AS_ApplyUpdates("CLIENTES", "2;Luis", 0, out errors, ref owner);
                object parameters = DBNull.Value;
                // Count -1 asks for every record and DBNull.Value is passed for no parameters;
                // with the stub this prints both records, one per line.
                Console.WriteLine(server.AS_GetRecords("CLIENTES", -1, out int count, 0, "", ref parameters, ref owner));

                server.EjecutarSQL(new object[] { "SELECT * FROM CLIENTES" }, out object sqlOut, out error);
                // With the stub, sqlOut holds the statement and the session's company, which is
                // null here because AsignaEmpresa is never called.
                Console.WriteLine("EjecutarSQL: " + string.Join(", ", (object[])sqlOut));
                server.ActualizarSalidas("EXAMPLE");
            }
        }
    }
}
