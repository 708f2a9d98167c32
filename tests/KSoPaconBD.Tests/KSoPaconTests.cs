using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KSoPaconBD;
using Xunit;

namespace KSoPaconBD.Tests
{
    /// <summary>
    /// Drives KSoPacon as the client program does, against the stand-in application server
    /// started in process on a free loopback port.
    /// </summary>
    public class KSoPaconTests : IDisposable
    {
        readonly int port = FreePort();
        ServiceHost host;

        public KSoPaconTests()
        {
            host = AppServer.AppServer.Start(port, "ana", "clave");
        }

        public void Dispose()
        {
            // Abort tears the host down at once, without waiting for sessions that clients left
            // open.
            host.Abort();
        }

        /// <summary>
        /// Binding to port 0 makes the OS pick an unused port, and stopping the listener frees it
        /// for the host.
        /// </summary>
        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        KSoPacon SignedIn()
        {
            KSoPacon client = new KSoPacon();
            client.Set_Appserver("localhost", port.ToString());
            // Asserting the login here keeps a later failure from being mistaken for a sign-in
            // failure.
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out object data, out string error));
            return client;
        }

        void RestartServer()
        {
            // The client's session channel belongs to the closed host, so its next call meets a
            // dropped channel.
            host.Close();
            host = AppServer.AppServer.Start(port, "ana", "clave");
        }

        [Fact]
        public void ProgramLogin_AcceptsThePair_RefusesAWrongPassword_AndReportsAStoppedServer()
        {
            KSoPacon client = new KSoPacon();
            client.Set_Appserver("localhost", port.ToString());
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out object data, out string error));
            Assert.Equal(new object[] { "ana" }, (object[])data);
            Assert.Equal(1, client.ProgramLogin(new object[] { "ana", "mala" }, out data, out error));
            Assert.Equal("Usuario o clave invalidos", error);

            host.Close();
            // With the host closed, the result code is still 0; the failure shows only as data 0
            // and a non-empty error.
            Assert.Equal(0, client.ProgramLogin(new object[] { "ana", "clave" }, out data, out error));
            Assert.Equal(0, data);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Providers_StoreAndReadBackAPacket()
        {
            KSoPacon client = SignedIn();
            byte[] packet = Encoding.UTF8.GetBytes("paquete");
            object owner = "";
            Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("clientes", packet, 0, out int errors, ref owner));

            object parameters = DBNull.Value;
            Assert.Equal(packet, client.AS_GetRecords("clientes", -1, out int records, 0, null, ref parameters, ref owner));
            // DBNull.Value sent in Params comes back through the ref as an empty string.
            Assert.Equal("", parameters);
            Assert.Contains("clientes", ((string)client.AS_GetProviderNames()).Split(','));
            Assert.Equal(packet, client.AS_GetParams("clientes", ref owner));
            Assert.Equal("fila", client.AS_RowRequest("clientes", "fila", 0, ref owner));
            Assert.Equal("", client.AS_DataRequest("clientes", DBNull.Value));
        }

        [Fact]
        public void ServerFault_ReachesTheClientAsCOMExceptionWithTheServerMessage()
        {
            KSoPacon client = SignedIn();
            object parameters = "", owner = "";
            COMException ex = Assert.Throws<COMException>(() =>
                client.AS_GetRecords("nadie", -1, out int records, 0, "", ref parameters, ref owner));
            // The client's exception carries the server's fault text unchanged.
            Assert.Equal("Proveedor desconocido: nadie", ex.Message);
        }

        [Fact]
        public void Generic_ReturnsWhatItWasSent_AndSendsDBNullAsEmptyString()
        {
            KSoPacon client = SignedIn();
            Assert.Equal(2, client.Generic(new object[] { "a", 7 }, out object data));
            Assert.Equal(new object[] { "a", 7 }, (object[])data);
            // DBNull.Value is sent as a one-element array holding "", hence the count of 1.
            Assert.Equal(1, client.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, (object[])data);
        }

        [Fact]
        public void BuscarFechaServidor_GivesTheServerClock()
        {
            DateTime before = DateTime.Now;
            DateTime date = SignedIn().BuscarFechaServidor();
            // The server shares this process's clock; a second of slack on each side covers the
            // round trip.
            Assert.InRange(date, before.AddSeconds(-1), DateTime.Now.AddSeconds(1));
        }

        [Fact]
        public void EjecutarSQL_RunsStatements_AndGivesSQLiteErrorOfABadOne()
        {
            KSoPacon client = SignedIn();
            object parameters = "", owner = "";
            client.AS_Execute("ciudades", "create table ciudad (codigo int, nombre text)", ref parameters, ref owner);
            Assert.Equal(0, client.EjecutarSQL(new object[] { "insert into ciudad values (1, 'Cali')" }, out object rows, out string error));
            Assert.Equal(0, client.EjecutarSQL(new object[] { "select * from ciudad" }, out rows, out error));
            // Each row comes back as one string, with its column values joined by a tab.
            Assert.Equal(new object[] { "1\tCali" }, (object[])rows);

            Assert.Equal(1, client.EjecutarSQL(new object[] { "selec 1" }, out rows, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void ProgramCalls_ReachTheServerWithTheirInput()
        {
            KSoPacon client = SignedIn();
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                client.ActualizarSalidas("NOM01");
                client.AsignaEmpresa(new object[] { "EMP7" });
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("Salida de ana: NOM01", output.ToString());
            Assert.Contains("Empresa de ana: EMP7", output.ToString());

            client.BuscarPathProgramaArreglo(new object[] { "NOM01", "CON02" }, "", "", "ana", out object paths);
            Assert.Equal(new object[] { "programas/NOM01.exe", "programas/CON02.exe" }, (object[])paths);
            Assert.Equal(3, client.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void DroppedChannel_IsRebuiltAndSignedInAgainByTheRetryingCalls()
        {
            KSoPacon client = SignedIn();
            object owner = "", parameters = DBNull.Value;
            client.AS_ApplyUpdates("clientes", "paquete", 0, out int errors, ref owner);

            RestartServer();
            Assert.Equal("paquete", client.AS_GetRecords("clientes", -1, out int records, 0, null, ref parameters, ref owner));

            // A statement that outlasts the call's timeout has already run on the server: it is not
            // sent again, and the rebuilt channel answers the next call.
            client.EjecutarSQL(new object[] { "create table conteo (total int)" }, out object rows, out string error);
            // Reflection reaches the private channel field named com so its timeout can be cut to
            // 200 ms.
            object channel = typeof(KSoPacon).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(client);
            ((IContextChannel)channel).OperationTimeout = TimeSpan.FromMilliseconds(200);
            // Counting five million recursive rows outlasts the 200 ms timeout, so the call throws
            // while the insert still finishes on the server.
            Assert.Throws<COMException>(() => client.EjecutarSQL(new object[] { "with recursive c(x) as (select 1 union all select x + 1 from c where x < 5000000) insert into conteo select count(*) from c" }, out rows, out error));
            // Exactly one row in conteo shows the timed-out statement ran once and was not sent
            // again.
            Assert.Equal(0, client.EjecutarSQL(new object[] { "select count(*) from conteo" }, out rows, out error));
            Assert.Equal(new object[] { "1" }, (object[])rows);

            RestartServer();
            // After a restart, Generic and AS_Execute surface the dropped channel as a
            // COMException instead of recovering.
            Assert.Throws<COMException>(() => client.Generic(new object[] { "a" }, out object data));
            RestartServer();
            Assert.Throws<COMException>(() => client.AS_Execute("ciudades", "select 1", ref parameters, ref owner));
        }

        [Fact]
        public void Dispose_ClosesTheChannel()
        {
            KSoPacon client = SignedIn();
            client.Dispose();
            // Once the client is disposed, any call fails with a COMException.
            Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        }
    }
}
