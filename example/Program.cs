// The client program's part: creates KSoPacon, signs in, and makes a few calls.
// dotnet run --project example -- <host> <port> <user> <password>
using System;
using System.Text;
using KSoPaconBD;

class Program
{
    static void Main(string[] args)
    {
        KSoPacon server = new KSoPacon();
        // Host and port go in as the command-line strings; args[2] and args[3] are the user and
        // password, sent to ProgramLogin as a two-element array.
        server.Set_Appserver(args[0], args[1]);
        int codigo = server.ProgramLogin(new object[] { args[2], args[3] }, out object dataOut, out string error);
        Console.WriteLine("ProgramLogin: " + codigo + " " + error);
        // The tests show that a refused pair gives 1 with an error text, while an unreachable
        // server still gives 0, with the failure only in the error text.
        if (codigo == 0)
        {
            object owner = "";
            server.AS_ApplyUpdates("clientes", Encoding.UTF8.GetBytes("paquete de ejemplo"), 0, out int errores, ref owner);
            // DBNull.Value stands for "no parameters"; the tests show it comes back through the
            // ref as an empty string.
            object parametros = DBNull.Value;
            object paquete = server.AS_GetRecords("clientes", -1, out int registros, 0, null, ref parametros, ref owner);
            Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString((byte[])paquete));
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            // Order matters: the insert and the select need the table that the first statement
            // creates.
            foreach (string sql in new[] { "create table ciudad (codigo int, nombre text)",
                "insert into ciudad values (1, 'Bogota'), (2, 'Cali')", "select * from ciudad" })
            {
                Console.WriteLine("EjecutarSQL: " + server.EjecutarSQL(new object[] { sql }, out object filas, out string errorSql) + " " + errorSql);
                foreach (object fila in (object[])filas)
                    Console.WriteLine("  " + fila);
            }
        }
        server.Dispose();
    }
}
