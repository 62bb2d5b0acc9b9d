// Hace la parte del cliente Delphi: Example <host> <puerto> <usuario> <clave>
using System;
using KWfNtareBD;

class Program
{
    static void Main(string[] args)
    {
        // Disposing the client at the end of the block closes its channel; the tests show that
        // calls fail afterwards.
        using (KWfNtare servidor = new KWfNtare())
        {
            servidor.Set_Appserver(args[0], args[1]);
            // Both are passed by ref to AS_GetRecords; DBNull.Value means no parameters, as in the
            // tests.
            object datos, propietario = null, parametros = DBNull.Value;
            string error;
            int ingreso = servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
            Console.WriteLine("ProgramLogin: " + ingreso + (ingreso == 0 ? "" : " " + error));
            // Any nonzero code means the login failed, and the later calls would be refused
            // without a session.
            if (ingreso != 0) return;

            Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
            Console.WriteLine("Proveedores: " + servidor.AS_GetProviderNames());
            int leidos;
            object registros = servidor.AS_GetRecords("GN_PROGR", -1, out leidos, 0, "", ref parametros, ref propietario);
            Console.WriteLine("GN_PROGR (" + leidos + "):");
            Imprimir(registros);
            servidor.EjecutarSQL(new object[] { "SELECT COD_EMPR, COD_EMPL, FEC_INIC FROM NM_AUSEN" }, out datos, out error);
            Console.WriteLine("EjecutarSQL NM_AUSEN:");
            Imprimir(datos);
        }
    }

    /// <summary>
    /// Expects an array of rows, each itself an object array, and prints one line per row with its
    /// columns joined by a bar.
    /// </summary>
    static void Imprimir(object filas)
    {
        foreach (object[] fila in (object[])filas)
            Console.WriteLine("  " + string.Join(" | ", fila));
    }
}
