// Hace la parte del cliente Delphi Midas: Cliente.exe HOST PUERTO USUARIO CLAVE
using System;
using System.Runtime.InteropServices;
using KNmRdaltBD;

namespace Cliente
{
    public class Cliente
    {
        /// <summary>
        /// Runs one call and prints its name with the result, joining an object[] result with
        /// commas: {"a", 1} prints "a,1". A COMException is caught and its message printed, so one
        /// failing call does not stop the others.
        /// </summary>
        static void Mostrar(string pStNombre, Func<object> pLlamada)
        {
            try
            {
                object varResult = pLlamada();
                Console.WriteLine(pStNombre + ": " + (varResult is object[] ? string.Join(",", (object[])varResult) : varResult));
            }
            catch (COMException ex)
            {
                Console.WriteLine(pStNombre + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Needs at least four arguments, in the order host, port, user, password; the user also
        /// serves as the user code for BuscarPathProgramaArreglo.
        /// </summary>
        public static int Main(string[] args)
        {
            KNmRdalt servidor = new KNmRdalt();
            servidor.Set_Appserver(args[0], args[1]);
            object pDataOUT;
            string pStError;
            int varRValue = servidor.ProgramLogin(new object[] { args[2], args[3] }, out pDataOUT, out pStError);
            Console.WriteLine("ProgramLogin: " + varRValue + " " + pStError);
            // A login result of 1 ends the program with exit code 1 before any other call.
            if (varRValue == 1)
                return 1;

            // OwnerData and Params go by ref to several calls in turn, so what one call leaves in
            // them is what the next one sends. AS_Execute sets Params to "x" first.
            object OwnerData = "dueno";
            object Params = new object[] { "emp", 10 };
            int ErrorCount = 0, RecsOut = 0;
            // Operands are evaluated left to right, so Generic runs before the join reads the
            // pDataOUT it has just written.
            Mostrar("Generic", () => servidor.Generic(new object[] { "nomina", 2026 }, out pDataOUT) + " " + string.Join(",", (object[])pDataOUT));
            Mostrar("BuscarFechaServidor", () => servidor.BuscarFechaServidor());
            // Calls without a result return "hecho" so Mostrar has something to print.
            Mostrar("ActualizarSalidas", () => { servidor.ActualizarSalidas("NM001"); return "hecho"; });
            Mostrar("BuscarPathProgramaArreglo", () => { servidor.BuscarPathProgramaArreglo(new object[] { "NMLIQUI" }, "p=1", "A", args[2], out pDataOUT); return pDataOUT; });
            Mostrar("GenerarRMT", () => servidor.GenerarRMT(new object[] { "rmt", 1, 2 }));
            Mostrar("AsignaEmpresa", () => { servidor.AsignaEmpresa(new object[] { 420, "Empresa" }); return "hecho"; });
            Mostrar("EjecutarSQL", () => servidor.EjecutarSQL(new object[] { "SELECT 1" }, out pDataOUT, out pStError) + " " + string.Join(",", (object[])pDataOUT) + " [" + pStError + "]");
            Mostrar("AS_GetRecords", () => servidor.AS_GetRecords("dspEmpleados", -1, out RecsOut, 0, "SELECT * FROM empleados", ref Params, ref OwnerData) + " RecsOut=" + RecsOut);
            Mostrar("AS_ApplyUpdates", () => servidor.AS_ApplyUpdates("dspEmpleados", new byte[] { 1, 2, 3 }, 0, out ErrorCount, ref OwnerData) + " ErrorCount=" + ErrorCount);
            Mostrar("AS_DataRequest", () => servidor.AS_DataRequest("dspEmpleados", new object[] { "dato", 7 }));
            Mostrar("AS_GetProviderNames", () => servidor.AS_GetProviderNames());
            Mostrar("AS_GetParams", () => servidor.AS_GetParams("dspNomina", ref OwnerData));
            Mostrar("AS_RowRequest", () => servidor.AS_RowRequest("dspNomina", 5, 1, ref OwnerData));
            Mostrar("AS_Execute", () => { Params = "x"; servidor.AS_Execute("dspNomina", "DELETE FROM nomina", ref Params, ref OwnerData); return "hecho"; });
            servidor.Dispose();
            return 0;
        }
    }
}
