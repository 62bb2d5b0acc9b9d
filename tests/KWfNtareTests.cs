/*
 * Checks how KWfNtare passes each Kactus and MIDAS call to a ServicioKactus host on port 8191, and
 * how it reports results, SQLite errors and WCF failures. xUnit builds a new instance for each
 * test, so the field initializers start a new host with a newly loaded in-memory database and a
 * new client, and Dispose shuts both down; no data carries over between tests. Most tests log in
 * first through Ingresar, because the service refuses calls from a session that has not logged in.
 * Vencer and Reiniciar force timeouts and server restarts, to check what the client does when a
 * call times out or the session is lost.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KactusServer;
using KWfNtareBD;
using Xunit;

// Cada prueba levanta su propio servidor Kactus de reemplazo y llama KWfNtare como el cliente Delphi.
public class KWfNtareTests : IDisposable
{
    /// <summary>
    /// Every host uses this one fixed port, so Reiniciar and Dispose abort the current host before
    /// another one is started on it.
    /// </summary>
    const int Puerto = 8191;
    Servidor host = Servidor.Iniciar(Puerto);
    KWfNtare servidor = new KWfNtare();
    object propietario = null;

    int Ingresar(string clave, out object datos, out string error)
    {
        // Points the client at the current host before each login; user ADMIN with password kactus
        // is the pair the tests expect to succeed.
        servidor.Set_Appserver("localhost", Puerto.ToString());
        return servidor.ProgramLogin(new object[] { "ADMIN", clave }, out datos, out error);
    }

    void Ingresar()
    {
        object datos;
        string error;
        Assert.Equal(0, Ingresar("kactus", out datos, out error));
    }

    object[] Sql(string sql)
    {
        object datos;
        string error;
        Assert.Equal(0, servidor.EjecutarSQL(new object[] { sql }, out datos, out error));
        return (object[])datos;
    }

    object GetRecords(string CommandText, object Params)
    {
        int leidos;
        // Always reads provider NM_AUSEN with Count 2, so at most two rows come back; RecsOut must
        // equal the number of records returned.
        object registros = servidor.AS_GetRecords("NM_AUSEN", 2, out leidos, 0, CommandText, ref Params, ref propietario);
        Assert.Equal(((object[])registros).Length, leidos);
        return registros;
    }

    // Baja la espera del canal a 1 s y retiene la base del servidor 2 s: la llamada vence y el servidor la hace después.
    Exception Vencer(Action llamada)
    {
        // Reads the client's private channel field by reflection so the test can shorten its
        // OperationTimeout without changing KWfNtare.
        FieldInfo canal = typeof(KWfNtare).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance);
        ((IContextChannel)canal.GetValue(servidor)).OperationTimeout = TimeSpan.FromSeconds(1);
        Exception error = null;
        Thread hilo = new Thread(() => error = Record.Exception(llamada));
        // The stub's Leer locks this same connection, so the server side of the call waits the
        // full 2 s, while the client gives up after 1 s.
        lock (host.Conexion)
        {
            hilo.Start();
            Thread.Sleep(2000);
        }
        hilo.Join();
        // Gives the server time to finish the delayed operation before the test checks what it
        // did.
        Thread.Sleep(500);
        return error;
    }

    void Reiniciar()
    {
        // The new host loads its database from scratch and knows nothing of the old session.
        host.Abort();
        host = Servidor.Iniciar(Puerto);
    }

    public void Dispose()
    {
        servidor.Dispose();
        host.Abort();
    }

    [Fact]
    public void ProgramLogin_ValidaUsuarioYClave()
    {
        object datos;
        string error;
        Assert.Equal(0, Ingresar("kactus", out datos, out error));
        Assert.Equal(new object[] { "ADMIN", "A" }, datos);
        Assert.Equal(1, Ingresar("mala", out datos, out error));
        Assert.Equal("Usuario o clave no válidos", error);
        int ingreso = 0;
        // The exception that Vencer records is not checked; a login that times out must simply
        // return failure code 1.
        Vencer(() => ingreso = servidor.ProgramLogin(new object[] { "ADMIN", "kactus" }, out datos, out error));
        Assert.Equal(1, ingreso);
    }

    [Fact]
    public void LeeDatosDelProveedor()
    {
        Ingresar();
        Assert.Equal("GN_PROGR,GN_SALID,GN_USUAR,NM_AUSEN,NM_SOLRM", servidor.AS_GetProviderNames());
        // Empty CommandText reads the whole table, and the Count of 2 caps the result at two rows.
        Assert.Equal(2, ((object[])GetRecords("", DBNull.Value)).Length);
        Assert.Equal(new object[] { new object[] { "1002" } },
                     GetRecords("SELECT COD_EMPL FROM NM_AUSEN WHERE FEC_FINA IS NULL AND COD_EMPR = @p1", new object[] { 1 }));
        Assert.Equal(new object[] { "COD_PROG", "PAT_PROG" }, servidor.AS_GetParams("GN_PROGR", ref propietario));
        // The row is matched on the table's first column, COD_PROG.
        Assert.Equal(new object[] { "NMLIQUI", @"C:\Kactus\NmLiqui.exe" }, servidor.AS_RowRequest("GN_PROGR", "NMLIQUI", 0, ref propietario));
        Assert.Equal(new object[] { new object[] { "GNEMPRE", @"C:\Kactus\GnEmpre.exe" }, new object[] { "NMAUSEN", @"C:\Kactus\NmAusen.exe" } },
                     servidor.AS_DataRequest("GN_PROGR", new object[] { "GNEMPRE", "NMAUSEN" }));
    }

    [Fact]
    public void EscribeDatosDelProveedor()
    {
        Ingresar();
        int errores;
        // The second row repeats the existing key NMAUSEN, so only that insert fails; ErrorCount
        // is 1 and the one message carries SQLite's UNIQUE error.
        object delta = new object[] { new object[] { "NMNUEVO", "nuevo.exe" }, new object[] { "NMAUSEN", "repetido.exe" } };
        object textos = servidor.AS_ApplyUpdates("GN_PROGR", delta, 0, out errores, ref propietario);
        Assert.Equal(1, errores);
        Assert.Contains("UNIQUE", (string)((object[])textos)[0]);
        object parametros = new object[] { @"C:\Kactus\NmNuevo.exe", "NMNUEVO" };
        servidor.AS_Execute("GN_PROGR", "UPDATE GN_PROGR SET PAT_PROG = @p1 WHERE COD_PROG = @p2", ref parametros, ref propietario);
        Assert.Equal(new object[] { "NMNUEVO", @"C:\Kactus\NmNuevo.exe" }, servidor.AS_RowRequest("GN_PROGR", "NMNUEVO", 0, ref propietario));
        delta = new object[] { new object[] { "NMLIQUI", "ADMIN", "2026-12-11" } };
        Exception vencida = Vencer(() => servidor.AS_ApplyUpdates("GN_SALID", delta, 0, out errores, ref propietario));
        // GN_SALID starts empty (see BuscaPathsYActualizaSalidas), so exactly one row means the
        // server ran the insert once, after the client had already timed out.
        Assert.Single(Sql("SELECT * FROM GN_SALID"));
        Assert.IsType<COMException>(vencida);
    }

    [Fact]
    public void EjecutarSQL_DevuelveFilasOError()
    {
        Ingresar();
        // SQLite integer columns come back as long, hence 2L.
        Assert.Equal(new object[] { new object[] { 2L, "2026-04-20" } }, Sql("SELECT COD_EMPR, FEC_INIC FROM NM_AUSEN WHERE COD_EMPR = 2"));
        object datos;
        string error;
        // A SQL error does not throw: the call returns 1 and the SQLite message is placed in
        // error.
        Assert.Equal(1, servidor.EjecutarSQL(new object[] { "SELEC 1" }, out datos, out error));
        Assert.Contains("syntax error", error);
        Exception vencida = Vencer(() => Sql("INSERT INTO GN_SALID VALUES ('NMLIQUI', 'ADMIN', '2026-12-11')"));
        Assert.Single(Sql("SELECT * FROM GN_SALID"));
        Assert.IsType<COMException>(vencida);
    }

    [Fact]
    public void Generic_LigaParametros()
    {
        Ingresar();
        object datos;
        // The items after the SQL text bind to @p1 and @p2 in order; the return value is the row
        // count.
        Assert.Equal(2, servidor.Generic(new object[] { "SELECT FEC_INIC FROM NM_AUSEN WHERE COD_EMPL = @p1 AND COD_EMPR = @p2", "1001", 1 }, out datos));
        Assert.Equal(new object[] { new object[] { "2026-01-12" }, new object[] { "2026-03-02" } }, datos);
    }

    [Fact]
    public void BuscarFechaServidor_DevuelveLaHoraDelServidor()
    {
        Ingresar();
        Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddSeconds(-5), DateTime.Now);
    }

    [Fact]
    public void BuscaPathsYActualizaSalidas()
    {
        Ingresar();
        object paths;
        servidor.BuscarPathProgramaArreglo(new object[] { "NMAUSEN", "NOEXISTE" }, "/e:1", "A", "ADMIN", out paths);
        // An unknown program code gives null at its position, and the parameters are appended
        // after a space.
        Assert.Equal(new object[] { @"C:\Kactus\NmAusen.exe /e:1", null }, paths);
        servidor.ActualizarSalidas("NMLIQUI");
        Assert.Equal(new object[] { new object[] { "NMLIQUI", "ADMIN" } }, Sql("SELECT COD_PROG, COD_USUA FROM GN_SALID"));
    }

    [Fact]
    public void AsignaEmpresaYGeneraRMT()
    {
        Ingresar();
        servidor.AsignaEmpresa(new object[] { "7" });
        // GenerarRMT returns the number of requests stored for company "7", so 1 and then 2; each
        // request's data is joined with ";".
        Assert.Equal(1, servidor.GenerarRMT(new object[] { 2026, 11 }));
        Assert.Equal(2, servidor.GenerarRMT(new object[] { 2026, 12 }));
        Assert.Equal(new object[] { "ADMIN", "7", "2026;12" }, Sql("SELECT COD_USUA, COD_EMPR, DAT_SOLI FROM NM_SOLRM")[1]);
    }

    [Fact]
    public void BorrarNM_AUSEN_BorraLasAusenciasDelEmpleado()
    {
        Ingresar();
        object datos;
        string error;
        Assert.Equal(0, servidor.BorrarNM_AUSEN(new object[] { 1, "1001" }, out datos, out error));
        // Both absences of employee 1001 in company 1 are deleted; the 1001 row that remains
        // belongs to another company.
        Assert.Equal(new object[] { 2 }, datos);
        Assert.Equal(new object[] { new object[] { "1002" }, new object[] { "1001" } }, Sql("SELECT COD_EMPL FROM NM_AUSEN"));
    }

    [Fact]
    public void Reconecta_ConElUltimoIngreso()
    {
        Ingresar();
        Reiniciar();
        // The restart loses the session, yet the call succeeds, so the client is expected to log
        // in again with the credentials it last used.
        Assert.Equal(2, ((object[])GetRecords("", DBNull.Value)).Length);

        object datos;
        string error;
        Ingresar("mala", out datos, out error);
        Reiniciar();
        // The last login used a wrong password, so logging in again fails and its error text
        // becomes the exception message.
        Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => GetRecords("", DBNull.Value)).Message);
    }

    [Fact]
    public void Fallas_LleganComoCOMException()
    {
        servidor.Set_Appserver("localhost", Puerto.ToString());
        // A server fault raised before login must reach the caller as a COMException with the
        // fault text.
        Assert.Contains("Sesión sin ingreso", Assert.Throws<COMException>(() => servidor.BuscarFechaServidor()).Message);
        Ingresar();
        Reiniciar();
        Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => servidor.BuscarFechaServidor()).Message);
    }

    [Fact]
    public void Dispose_CierraElCanal()
    {
        Ingresar();
        servidor.Dispose();
        Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
    }
}
