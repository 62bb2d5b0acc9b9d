// Stand-in for the Kactus application server: hosts ServiceReference.IKactusWcfService
// on net.tcp, one in-memory SQLite database per started host, made from kactus.sql.
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using Mono.Data.Sqlite;
using KWfNtareBD.ServiceReference;

namespace KactusServer
{
    public class Servidor : ServiceHost
    {
        public SqliteConnection Conexion { get; private set; }

        private Servidor(SqliteConnection conexion) : base(typeof(ServicioKactus)) { Conexion = conexion; }

        public static Servidor Iniciar(int puerto)
        {
            SqliteConnection conexion = new SqliteConnection("Data Source=:memory:");
            conexion.Open();
            using (SqliteCommand comando = new SqliteCommand(
                File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "kactus.sql")), conexion))
                comando.ExecuteNonQuery();

            Servidor host = new Servidor(conexion);
            ServiceEndpoint punto = host.AddServiceEndpoint(typeof(IKactusWcfService), new NetTcpBinding(SecurityMode.Transport),
                "net.tcp://localhost:" + puerto + "/KWfNtareWCF");
            KactusDiscovery.SerializadorArreglos.Aplicar(punto.Contract);
            host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
            host.Open();
            host.Closed += (s, e) => conexion.Dispose();
            return host;
        }

        public static void Main(string[] args)
        {
            Servidor host = Iniciar(int.Parse(args[0]));
            Console.WriteLine("Servidor Kactus escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
