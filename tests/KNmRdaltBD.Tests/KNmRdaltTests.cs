/*
 * Each test gets its own ServidorKNmRdalt host on a free loopback port, offering the providers
 * dspEmpleados and dspNomina; xUnit builds a new instance per test and calls Dispose afterwards,
 * so no host or field carries over between tests. Conectar opens a KNmRdalt client against that
 * host and logs in. Each test then checks a result that the server computes from its arguments,
 * which shows what the client sent and how it converted the reply. Reiniciar drops every session
 * to test reconnection, and Consola captures what the in-process server prints for calls that
 * return nothing.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmRdaltBD;
using KNmRdaltWCF;
using Xunit;

namespace KNmRdaltBD.Tests
{
    public class KNmRdaltTests : IDisposable
    {
        /// <summary>
        /// The port is kept when the host is restarted, so an existing client still points to the
        /// same address.
        /// </summary>
        readonly int puerto;
        ServiceHost host;
        /// <summary>
        /// These are the out targets of Conectar and of the tests, so a test can read what the last
        /// login or call left in them.
        /// </summary>
        object pDataOUT;
        string pStError;
        object OwnerData = "dueno";

        public KNmRdaltTests()
        {
            // Port 0 lets the system choose a free port; the listener is stopped again so the host
            // can bind the port that was read.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServidorKNmRdalt.Abrir(puerto, new[] { "dspEmpleados", "dspNomina" });
        }

        public void Dispose()
        {
            host.Abort();
        }

        /// <summary>
        /// esperado is the login result the test expects: 0 by default, or 1 to assert a rejection
        /// such as an empty user.
        /// </summary>
        KNmRdalt Conectar(string usuario, int esperado = 0)
        {
            KNmRdalt cliente = new KNmRdalt();
            cliente.Set_Appserver("127.0.0.1", puerto.ToString());
            Assert.Equal(esperado, cliente.ProgramLogin(new object[] { usuario, "clave" }, out pDataOUT, out pStError));
            return cliente;
        }

        /// <summary>
        /// Abort ends all sessions of the old host, so the per-session user is lost. The new host
        /// sets the static provider list to empty.
        /// </summary>
        void Reiniciar()
        {
            host.Abort();
            host = ServidorKNmRdalt.Abrir(puerto, new string[0]);
        }

        /// <summary>
        /// Redirects Console.Out while the call runs and restores it in finally, even when the call
        /// throws. The server runs in this process, so its WriteLine output lands in the capture.
        /// </summary>
        string Consola(Action llamada)
        {
            TextWriter original = Console.Out;
            StringWriter salida = new StringWriter();
            Console.SetOut(salida);
            try { llamada(); } finally { Console.SetOut(original); }
            return salida.ToString();
        }

        [Fact]
        public void ProgramLogin_IngresaYRechazaUsuarioVacio()
        {
            Conectar("ana");
            Assert.Equal(new object[] { "ana" }, pDataOUT);
            Conectar("", 1);
            Assert.Equal("Usuario vacio: ingreso rechazado", pStError);
        }

        [Fact]
        public void Generic_EnviaArregloODBNullComoVacio()
        {
            KNmRdalt cliente = Conectar("ana");
            Assert.Equal(2, cliente.Generic(new object[] { "a", 1 }, out pDataOUT));
            Assert.Equal(new object[] { "a", 1 }, pDataOUT);
            // The server echoes its input, so {""} here shows that the client sent DBNull as a
            // one-element array holding an empty string; the length is therefore 1.
            Assert.Equal(1, cliente.Generic(DBNull.Value, out pDataOUT));
            Assert.Equal(new object[] { "" }, pDataOUT);
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            // Both ends read the clock of the same machine, so a minute either way is enough
            // margin.
            Assert.InRange(Conectar("ana").BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidasAsignaEmpresaYAS_Execute_LleganAlServidor()
        {
            KNmRdalt cliente = Conectar("ana");
            object Params = "p";
            string salida = Consola(() =>
            {
                cliente.ActualizarSalidas("NM001");
                cliente.AsignaEmpresa(new object[] { 420, "Empresa" });
                cliente.AS_Execute("dspNomina", "DELETE", ref Params, ref OwnerData);
            });
            Assert.Contains("ActualizarSalidas: NM001", salida);
            Assert.Contains("AsignaEmpresa: 420,Empresa", salida);
            Assert.Contains("AS_Execute: dspNomina DELETE p", salida);
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            // The server appends the parameters, type and user after the program array:
            // {"NMLIQUI"} plus "p", "A", "ana".
            Conectar("ana").BuscarPathProgramaArreglo(new object[] { "NMLIQUI" }, "p", "A", "ana", out pDataOUT);
            Assert.Equal(new object[] { "NMLIQUI", "p", "A", "ana" }, pDataOUT);
        }

        [Fact]
        public void GenerarRMT()
        {
            Assert.Equal(3, Conectar("ana").GenerarRMT(new object[] { "rmt", 1, 2 }));
        }

        [Fact]
        public void EjecutarSQL()
        {
            Assert.Equal(1, Conectar("ana").EjecutarSQL(new object[] { "SELECT 1" }, out pDataOUT, out pStError));
            Assert.Equal(new object[] { "SELECT 1" }, pDataOUT);
            Assert.Equal("", pStError);
        }

        [Fact]
        public void AS_GetRecords_ConvierteParamsYLosDejaVacios()
        {
            KNmRdalt cliente = Conectar("ana");
            int RecsOut;
            object Params = new object[] { "emp", 10 };
            // The server returns Params joined with commas and their count as RecsOut ({"emp",10}
            // gives "emp,10" and 2). Afterwards the client is expected to leave Params as an empty
            // string.
            Assert.Equal("dspEmpleados:SELECT(emp,10)", cliente.AS_GetRecords("dspEmpleados", -1, out RecsOut, 0, "SELECT", ref Params, ref OwnerData));
            Assert.Equal(2, RecsOut);
            Assert.Equal("", Params);
            Params = 7;
            // A single value 7 must reach the server as a one-element array, giving "(7)" and
            // RecsOut 1; a null CommandText adds nothing to the text.
            Assert.Equal("dspEmpleados:(7)", cliente.AS_GetRecords("dspEmpleados", -1, out RecsOut, 0, null, ref Params, ref OwnerData));
            Assert.Equal(1, RecsOut);
            Params = DBNull.Value;
            // DBNull must arrive as {""}: the join gives "", so "SELECT()", yet RecsOut is 1.
            Assert.Equal("dspEmpleados:SELECT()", cliente.AS_GetRecords("dspEmpleados", -1, out RecsOut, 0, "SELECT", ref Params, ref OwnerData));
            Assert.Equal(1, RecsOut);
        }

        [Fact]
        public void AS_ApplyUpdates_ResultadoNuloEsDBNull()
        {
            int ErrorCount;
            // The server returns null, which the client is expected to hand back as DBNull.Value.
            Assert.Equal(DBNull.Value, Conectar("ana").AS_ApplyUpdates("dspEmpleados", new byte[] { 1, 2 }, 0, out ErrorCount, ref OwnerData));
            Assert.Equal(0, ErrorCount);
        }

        [Fact]
        public void AS_DataRequest_EnviaArregloODBNullComoVacio()
        {
            KNmRdalt cliente = Conectar("ana");
            Assert.Equal("dspEmpleados(dato,7)", cliente.AS_DataRequest("dspEmpleados", new object[] { "dato", 7 }));
            Assert.Equal("dspEmpleados()", cliente.AS_DataRequest("dspEmpleados", DBNull.Value));
        }

        [Fact]
        public void AS_GetProviderNames()
        {
            Assert.Equal("dspEmpleados,dspNomina", Conectar("ana").AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams()
        {
            Assert.Equal("dspNomina", Conectar("ana").AS_GetParams("dspNomina", ref OwnerData));
        }

        [Fact]
        public void AS_RowRequest()
        {
            Assert.Equal(5, Conectar("ana").AS_RowRequest("dspNomina", 5, 1, ref OwnerData));
        }

        [Fact]
        public void SinIngreso_FallaConElMensajeDelServidor()
        {
            // A rejected login leaves the session with no user, so Validar throws a
            // FaultException. The client is expected to raise a COMException carrying the same
            // message.
            KNmRdalt cliente = Conectar("", 1);
            COMException ex = Assert.Throws<COMException>(() => cliente.GenerarRMT(new object[] { 1 }));
            Assert.Equal("Sesion sin ingreso: llame primero ProgramLogin", ex.Message);
        }

        [Fact]
        public void SesionPerdida_ReconectaEIngresaOTieneMensajeDeInactividad()
        {
            // After each restart the client is expected to open a new session and log in again, so
            // the first two calls succeed. On the third lost session, Generic is expected to fail
            // with the inactivity message instead.
            KNmRdalt cliente = Conectar("ana");
            Reiniciar();
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELECT 1" }, out pDataOUT, out pStError));
            Reiniciar();
            int RecsOut;
            object Params = "x";
            Assert.Equal("dspEmpleados:SELECT(x)", cliente.AS_GetRecords("dspEmpleados", -1, out RecsOut, 0, "SELECT", ref Params, ref OwnerData));
            Reiniciar();
            COMException ex = Assert.Throws<COMException>(() => cliente.Generic(new object[] { "a" }, out pDataOUT));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        [Fact]
        public void SesionPerdida_IngresoRechazadoAlReconectar()
        {
            // After the restart the client is expected to retry the empty login. The rejection
            // text then comes back as the message of a COMException.
            KNmRdalt cliente = Conectar("", 1);
            Reiniciar();
            COMException ex = Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "SELECT 1" }, out pDataOUT, out pStError));
            Assert.Equal("Usuario vacio: ingreso rechazado", ex.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            // Once the client is disposed, any further call is expected to raise a COMException.
            KNmRdalt cliente = Conectar("ana");
            cliente.Dispose();
            Assert.Throws<COMException>(() => cliente.GenerarRMT(new object[] { 1 }));
        }
    }
}
