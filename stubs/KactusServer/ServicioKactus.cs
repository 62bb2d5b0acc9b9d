// Stand-in for the Kactus application server: each operation of ServiceReference.IKactusWcfService
// computed over the host's SQLite database. A provider is a table; the session keeps its user and company.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Mono.Data.Sqlite;
using KWfNtareBD.ServiceReference;

namespace KactusServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class ServicioKactus : IKactusWcfService
    {
        private string usuario;
        private object empresa;

        private readonly SqliteConnection conexion = ((Servidor)OperationContext.Current.Host).Conexion;

        private void RevisarIngreso()
        {
            if (usuario == null)
                throw new FaultException("Sesión sin ingreso: llame ProgramLogin antes de usar el servidor");
        }

        // Ejecuta sql con @p1, @p2, ... ligados a valores; devuelve las filas leídas.
        private List<object[]> Leer(string sql, IEnumerable<object> valores, out int afectadas)
        {
            List<object[]> filas = new List<object[]>();
            lock (conexion)
                using (SqliteCommand comando = new SqliteCommand(sql, conexion))
                {
                    int i = 0;
                    foreach (object valor in valores)
                        comando.Parameters.AddWithValue("@p" + ++i, valor);
                    using (SqliteDataReader lector = comando.ExecuteReader())
                    {
                        while (lector.Read())
                        {
                            object[] fila = new object[lector.FieldCount];
                            lector.GetValues(fila);
                            filas.Add(fila.Select(v => v is DBNull ? null : v).ToArray());
                        }
                        afectadas = lector.RecordsAffected;
                    }
                }
            return filas;
        }

        private List<object[]> Consultar(string sql, params object[] valores)
        {
            int afectadas;
            RevisarIngreso();
            return Leer(sql, valores, out afectadas);
        }

        private static string Marcas(int cantidad)
        {
            return string.Join(", ", Enumerable.Range(1, cantidad).Select(i => "@p" + i));
        }

        private object[] Columnas(string ProviderName)
        {
            return Consultar("SELECT name FROM pragma_table_info('" + ProviderName + "')").Select(fila => fila[0]).ToArray();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            int afectadas;
            List<object[]> filas = Leer("SELECT COD_USUA, TIP_USUA FROM GN_USUAR WHERE COD_USUA = @p1 AND CLA_USUA = @p2",
                                        pDataIN.Take(2), out afectadas);
            usuario = filas.Count == 1 ? (string)filas[0][0] : null;
            pDataOUT = filas.FirstOrDefault();
            pStError = usuario == null ? "Usuario o clave no válidos" : "";
            return usuario == null ? 1 : 0;
        }

        public DateTime BuscarFechaServidor()
        {
            RevisarIngreso();
            return DateTime.Now;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = null;
            pStError = "";
            try
            {
                pDataOUT = Consultar((string)pDataIN[0]).ToArray<object>();
                return 0;
            }
            catch (SqliteException ex)
            {
                pStError = ex.Message;
                return 1;
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = Consultar((string)pDataIN[0], pDataIN.Skip(1).ToArray()).ToArray<object>();
            return pDataOUT.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            RevisarIngreso();
            empresa = pDataIN[0];
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Consultar("INSERT INTO NM_SOLRM VALUES (@p1, @p2, @p3)", usuario, empresa, string.Join(";", pDataIN));
            return Convert.ToInt32(Consultar("SELECT COUNT(*) FROM NM_SOLRM WHERE COD_EMPR = @p1", empresa)[0][0]);
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Consultar("INSERT INTO GN_SALID VALUES (@p1, @p2, datetime('now', 'localtime'))", pStCodProg, usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma.Select(codigo => Consultar("SELECT PAT_PROG || ' ' || @p2 FROM GN_PROGR WHERE COD_PROG = @p1", codigo, pStParams)
                                                     .Select(fila => fila[0]).FirstOrDefault()).ToArray();
        }

        public int BorrarNM_AUSEN(object[] pDataIN, out object[] pDataOUT, out string pError)
        {
            RevisarIngreso();
            pDataOUT = null;
            pError = "";
            try
            {
                int borradas;
                Leer("DELETE FROM NM_AUSEN WHERE COD_EMPR = @p1 AND COD_EMPL = @p2", pDataIN, out borradas);
                pDataOUT = new object[] { borradas };
                return 0;
            }
            catch (SqliteException ex)
            {
                pError = ex.Message;
                return 1;
            }
        }

        public object AS_GetProviderNames()
        {
            return string.Join(",", Consultar("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name").Select(fila => fila[0]));
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<object[]> filas = string.IsNullOrEmpty(CommandText) ? Consultar("SELECT * FROM " + ProviderName)
                                                                     : Consultar(CommandText, Params);
            object[] registros = (Count >= 0 ? filas.Take(Count) : filas).ToArray<object>();
            RecsOut = registros.Length;
            return registros;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Columnas(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Consultar("SELECT * FROM " + ProviderName + " WHERE " + Columnas(ProviderName)[0] + " = @p1", Row).FirstOrDefault();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Consultar("SELECT * FROM " + ProviderName + " WHERE " + Columnas(ProviderName)[0] + " IN (" + Marcas(Data.Length) + ")", Data).ToArray<object>();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            List<object> errores = new List<object>();
            foreach (object[] fila in (object[])Delta)
            {
                try
                {
                    Consultar("INSERT INTO " + ProviderName + " VALUES (" + Marcas(fila.Length) + ")", fila);
                }
                catch (SqliteException ex)
                {
                    errores.Add(ex.Message);
                }
            }
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : errores.ToArray();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Consultar(CommandText, Params as object[] ?? new[] { Params });
        }
    }
}
