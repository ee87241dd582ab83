// Stand-in for the Kactus application server (not available here): hosts the contract IKNmRdaltWCF
// over net.tcp, one instance per session, and answers each call from what it receives.
using System;
using System.Linq;
using System.ServiceModel;
using KNmRdaltBD.ServiceReference;

namespace KNmRdaltWCF
{
    // IncludeExceptionDetailInFaults: sin el, Mono no entrega el mensaje de FaultException
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKNmRdalt : IKNmRdaltWCF
    {
        static string[] proveedores = new string[0];
        string usuario;

        public static ServiceHost Abrir(int puerto, string[] pProveedores)
        {
            proveedores = pProveedores;
            ServiceHost host = new ServiceHost(typeof(ServidorKNmRdalt));
            host.AddServiceEndpoint(typeof(IKNmRdaltWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://127.0.0.1:" + puerto + "/IKNmRdaltWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("KNmRdaltWCF escuchando en " + host.Description.Endpoints[0].Address);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        void Validar()
        {
            if (usuario == null)
                throw new FaultException("Sesion sin ingreso: llame primero ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Usuario vacio: ingreso rechazado";
                return 1;
            }
            usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Validar();
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Validar();
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Validar();
            return pDataIN.Length;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Validar();
            RecsOut = Params.Length;
            return ProviderName + ":" + CommandText + "(" + string.Join(",", Params) + ")";
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Validar();
            return ProviderName + "(" + string.Join(",", Data) + ")";
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Validar();
            return ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Validar();
            return Row;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Validar();
            ErrorCount = 0;
            return null;
        }

        public object AS_GetProviderNames()
        {
            Validar();
            return string.Join(",", proveedores);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Validar();
            Console.WriteLine("ActualizarSalidas: " + pStCodProg);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Validar();
            Console.WriteLine("AsignaEmpresa: " + string.Join(",", pDataIN));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Validar();
            Console.WriteLine("AS_Execute: " + ProviderName + " " + CommandText + " " + Params);
        }
    }
}
