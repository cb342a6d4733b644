/*
 * Reads and writes the filiaciones table in MySQL. It can empty the table through a stored
 * procedure, or load it from an in-memory list with batched multi-row parameterized INSERTs, or
 * from a pipe-delimited file with MySqlBulkLoader. It reads back a row count and a page of rows,
 * with an optional substring search across all 33 columns. Each method wraps the connection from
 * ConexionSingleton.Instancia.ObtenerConexion() in its own using block, and no other state is
 * shared between calls. The 33 columns appear in the same order in the INSERT, the bulk-loader
 * column list and the SELECT, and the reader maps them by ordinal, so all of these must change
 * together.
 */
using System;
using System.Collections.Generic;
using MySqlConnector;
using CapaEntidad;

namespace CapaDatos
{
    /// <summary>
    /// Every method either returns its result or throws. The boolean methods reach their return
    /// only after every step has succeeded, so callers effectively get true or an exception.
    /// </summary>
    public class DatFiliaciones
    {
        /// <summary>
        /// Calls the stored procedure SP_Filiaciones_Vaciar with no parameters. Any failure,
        /// including failing to open the connection, is rethrown wrapped with the message "Error al
        /// vaciar filiaciones", with the original exception kept as the inner exception.
        /// </summary>
        public bool VaciarDatos()
        {
            bool respuesta = false;
            using (var conexion = ConexionSingleton.Instancia.ObtenerConexion())
            {
                using (var comando = new MySqlCommand("SP_Filiaciones_Vaciar", conexion))
                {
                    comando.CommandType = System.Data.CommandType.StoredProcedure;
                    try
                    {
                        // Opening inside the try means connection failures get the same wrapped
                        // message as failures of the procedure itself.
                        conexion.Open();
                        comando.ExecuteNonQuery();
                        respuesta = true;
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Error al vaciar filiaciones", ex);
                    }
                }
            }
            return respuesta;
        }

        /// <summary>
        /// Inserta masivamente registros usando INSERT multi-row con parámetros.
        /// </summary>
        public bool InsertarBulk(List<Filiacion> lista)
        {
            // Sends the list as one INSERT statement per batch over a single connection that is
            // opened once for all batches.
            bool respuesta = false;

            using (var conexion = ConexionSingleton.Instancia.ObtenerConexion())
            {
                conexion.Open();

                // The row count per batch is what bounds the statement size. If a column is added,
                // the per-batch parameter total in the comment grows with it.
                int loteRegistros = 1000; // 1000 registros x 33 parametros = 33,000 parametros por lote

                // Example: 2,500 records give i = 0, 1000 and 2000, so the batches hold 1000, 1000
                // and 500 rows. An empty list runs no statement and still returns true. A null
                // list throws NullReferenceException at lista.Count.
                for (int i = 0; i < lista.Count; i += loteRegistros)
                {
                    // Math.Min trims the last batch to the records that remain, so GetRange never
                    // reads past the end of the list.
                    var subLista = lista.GetRange(i, Math.Min(loteRegistros, lista.Count - i));

                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    sb.Append("INSERT INTO filiaciones (RFC, A_PAT, A_MAT, NOM, CURP, CVEPRE, DESDE, HASTA, ST, MOT, ING_SEP, ING_SUBUNI, FRI, NS, NP, CT, UD, MUN, GRAD_EST, NSS, DIRECCION, COLONIA, LOCALIDAD, DOMX, COD01, NEWFLD, COD02, NEWFLD1, COD03, FONE, ACT_PLZ, ACT_RFC, ANT_LIC) VALUES ");

                    // Each batch gets a fresh command, so the parameter names restart at @p0_
                    // without colliding with the previous batch's names.
                    using (var cmd = new MySqlCommand())
                    {
                        cmd.Connection = conexion;
                        cmd.CommandTimeout = 300;
                        // Holds one parenthesized placeholder tuple per row; these are
                        // comma-joined after the loop.
                        List<string> valores = new List<string>();

                        for (int j = 0; j < subLista.Count; j++)
                        {
                            var f = subLista[j];

                            // Each placeholder is suffixed with the row's index within the batch,
                            // so row 2's RFC is @p2_rfc. The order of the placeholders must match
                            // the column list appended above.
                            valores.Add($"( @p{j}_rfc, @p{j}_apat, @p{j}_amat, @p{j}_nom, @p{j}_curp, @p{j}_cvepre, " +
                                        $"@p{j}_desde, @p{j}_hasta, @p{j}_st, @p{j}_mot, @p{j}_ing_sep, @p{j}_ing_subuni, " +
                                        $"@p{j}_fri, @p{j}_ns, @p{j}_np, @p{j}_ct, @p{j}_ud, @p{j}_mun, @p{j}_grad_est, " +
                                        $"@p{j}_nss, @p{j}_dir, @p{j}_colonia, @p{j}_loc, @p{j}_domx, @p{j}_cod01, " +
                                        $"@p{j}_newfld, @p{j}_cod02, @p{j}_newfld1, @p{j}_cod03, @p{j}_fone, " +
                                        $"@p{j}_actplz, @p{j}_actrfc, @p{j}_antlic )");

                            // A null or empty string is stored as SQL NULL, not as ''.
                            // ObtenerFiliacionesPaginadas turns NULL back into "", so both cases
                            // read back the same.
                            cmd.Parameters.AddWithValue($"@p{j}_rfc", string.IsNullOrEmpty(f.RFC) ? (object)DBNull.Value : f.RFC);
                            cmd.Parameters.AddWithValue($"@p{j}_apat", string.IsNullOrEmpty(f.A_PAT) ? (object)DBNull.Value : f.A_PAT);
                            cmd.Parameters.AddWithValue($"@p{j}_amat", string.IsNullOrEmpty(f.A_MAT) ? (object)DBNull.Value : f.A_MAT);
                            cmd.Parameters.AddWithValue($"@p{j}_nom", string.IsNullOrEmpty(f.NOM) ? (object)DBNull.Value : f.NOM);
                            cmd.Parameters.AddWithValue($"@p{j}_curp", string.IsNullOrEmpty(f.CURP) ? (object)DBNull.Value : f.CURP);
                            cmd.Parameters.AddWithValue($"@p{j}_cvepre", string.IsNullOrEmpty(f.CVEPRE) ? (object)DBNull.Value : f.CVEPRE);
                            cmd.Parameters.AddWithValue($"@p{j}_desde", string.IsNullOrEmpty(f.DESDE) ? (object)DBNull.Value : f.DESDE);
                            cmd.Parameters.AddWithValue($"@p{j}_hasta", string.IsNullOrEmpty(f.HASTA) ? (object)DBNull.Value : f.HASTA);
                            cmd.Parameters.AddWithValue($"@p{j}_st", string.IsNullOrEmpty(f.ST) ? (object)DBNull.Value : f.ST);
                            cmd.Parameters.AddWithValue($"@p{j}_mot", string.IsNullOrEmpty(f.MOT) ? (object)DBNull.Value : f.MOT);
                            cmd.Parameters.AddWithValue($"@p{j}_ing_sep", string.IsNullOrEmpty(f.ING_SEP) ? (object)DBNull.Value : f.ING_SEP);
                            cmd.Parameters.AddWithValue($"@p{j}_ing_subuni", string.IsNullOrEmpty(f.ING_SUBUNI) ? (object)DBNull.Value : f.ING_SUBUNI);
                            cmd.Parameters.AddWithValue($"@p{j}_fri", string.IsNullOrEmpty(f.FRI) ? (object)DBNull.Value : f.FRI);
                            cmd.Parameters.AddWithValue($"@p{j}_ns", string.IsNullOrEmpty(f.NS) ? (object)DBNull.Value : f.NS);
                            cmd.Parameters.AddWithValue($"@p{j}_np", string.IsNullOrEmpty(f.NP) ? (object)DBNull.Value : f.NP);
                            cmd.Parameters.AddWithValue($"@p{j}_ct", string.IsNullOrEmpty(f.CT) ? (object)DBNull.Value : f.CT);
                            cmd.Parameters.AddWithValue($"@p{j}_ud", string.IsNullOrEmpty(f.UD) ? (object)DBNull.Value : f.UD);
                            cmd.Parameters.AddWithValue($"@p{j}_mun", string.IsNullOrEmpty(f.MUN) ? (object)DBNull.Value : f.MUN);
                            cmd.Parameters.AddWithValue($"@p{j}_grad_est", string.IsNullOrEmpty(f.GRAD_EST) ? (object)DBNull.Value : f.GRAD_EST);
                            cmd.Parameters.AddWithValue($"@p{j}_nss", string.IsNullOrEmpty(f.NSS) ? (object)DBNull.Value : f.NSS);
                            cmd.Parameters.AddWithValue($"@p{j}_dir", string.IsNullOrEmpty(f.DIRECCION) ? (object)DBNull.Value : f.DIRECCION);
                            cmd.Parameters.AddWithValue($"@p{j}_colonia", string.IsNullOrEmpty(f.COLONIA) ? (object)DBNull.Value : f.COLONIA);
                            cmd.Parameters.AddWithValue($"@p{j}_loc", string.IsNullOrEmpty(f.LOCALIDAD) ? (object)DBNull.Value : f.LOCALIDAD);
                            cmd.Parameters.AddWithValue($"@p{j}_domx", string.IsNullOrEmpty(f.DOMX) ? (object)DBNull.Value : f.DOMX);
                            cmd.Parameters.AddWithValue($"@p{j}_cod01", string.IsNullOrEmpty(f.COD01) ? (object)DBNull.Value : f.COD01);
                            cmd.Parameters.AddWithValue($"@p{j}_newfld", string.IsNullOrEmpty(f.NEWFLD) ? (object)DBNull.Value : f.NEWFLD);
                            cmd.Parameters.AddWithValue($"@p{j}_cod02", string.IsNullOrEmpty(f.COD02) ? (object)DBNull.Value : f.COD02);
                            cmd.Parameters.AddWithValue($"@p{j}_newfld1", string.IsNullOrEmpty(f.NEWFLD1) ? (object)DBNull.Value : f.NEWFLD1);
                            cmd.Parameters.AddWithValue($"@p{j}_cod03", string.IsNullOrEmpty(f.COD03) ? (object)DBNull.Value : f.COD03);
                            cmd.Parameters.AddWithValue($"@p{j}_fone", string.IsNullOrEmpty(f.FONE) ? (object)DBNull.Value : f.FONE);
                            cmd.Parameters.AddWithValue($"@p{j}_actplz", string.IsNullOrEmpty(f.ACT_PLZ) ? (object)DBNull.Value : f.ACT_PLZ);
                            cmd.Parameters.AddWithValue($"@p{j}_actrfc", string.IsNullOrEmpty(f.ACT_RFC) ? (object)DBNull.Value : f.ACT_RFC);
                            cmd.Parameters.AddWithValue($"@p{j}_antlic", string.IsNullOrEmpty(f.ANT_LIC) ? (object)DBNull.Value : f.ANT_LIC);
                        }

                        // Example: a two-row batch yields "VALUES ( @p0_rfc, … ),( @p1_rfc, … )".
                        sb.Append(string.Join(",", valores));
                        cmd.CommandText = sb.ToString();

                        // No transaction is opened here, so batches that have already executed
                        // stay in the table when a later batch fails. The exception message
                        // reports only that a batch failed, not which one.
                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Error insertando el bloque masivo: " + ex.Message, ex);
                        }
                    }
                }

                // This is reached only after every batch has executed without throwing.
                respuesta = true;
            }

            return respuesta;
        }

        /// <summary>
        /// Importa un archivo físico CSV o TXT o PIPE/DAT directamente mediante MySqlBulkLoader.
        /// </summary>
        public bool ImportarCsvBulk(string csvPath)
        {
            // Loads a file into the table through MySqlBulkLoader. Whatever the extension, each
            // line is one row with fields split by '|'.
            bool respuesta = false;

            using (var conexion = ConexionSingleton.Instancia.ObtenerConexion())
            {
                try
                {
                    // Opening inside the try means connection errors are also wrapped with the
                    // "Error en BulkLoader" message.
                    conexion.Open();

                    // Local = true makes the client read csvPath and send its contents, so the
                    // path is resolved on the application's machine. Replace means an incoming row
                    // that matches an existing row on a unique key overwrites that row instead of
                    // failing. Lines end at '\n' only, so a file with "\r\n" endings leaves a '\r'
                    // at the end of the last field, ANT_LIC. With no lines skipped, a header line
                    // would be loaded as data. A quote inside a quoted field is written as two
                    // quote characters.
                    var bulkLoader = new MySqlBulkLoader(conexion)
                    {
                        TableName = "filiaciones",
                        FileName = csvPath,
                        FieldTerminator = "|",
                        LineTerminator = "\n",
                        FieldQuotationCharacter = '"',
                        EscapeCharacter = '"',
                        ConflictOption = MySqlBulkLoaderConflictOption.Replace,
                        Local = true,
                        NumberOfLinesToSkip = 0
                    };

                    // File fields are assigned to these columns by position, so the first field on
                    // each line goes to RFC and the 33rd to ANT_LIC.
                    bulkLoader.Columns.AddRange(new string[]
                    {
                        "RFC", "A_PAT", "A_MAT", "NOM", "CURP", "CVEPRE", "DESDE", "HASTA", "ST", "MOT", 
                        "ING_SEP", "ING_SUBUNI", "FRI", "NS", "NP", "CT", "UD", "MUN", "GRAD_EST", "NSS", 
                        "DIRECCION", "COLONIA", "LOCALIDAD", "DOMX", "COD01", "NEWFLD", "COD02", "NEWFLD1", 
                        "COD03", "FONE", "ACT_PLZ", "ACT_RFC", "ANT_LIC"
                    });

                    bulkLoader.Load();
                    respuesta = true;
                }
                catch (Exception ex)
                {
                    throw new Exception("Error en BulkLoader: " + ex.Message, ex);
                }
            }

            return respuesta;
        }

        /// <summary>
        /// Gets total count of records in the filiaciones table with optional search filter.
        /// </summary>
        public int ObtenerTotalFiliaciones(string search = "")
        {
            // With a null or empty search the count covers the whole table. Otherwise it counts
            // rows whose combined text contains the search string.
            int respuesta = 0;

            using (var conexion = ConexionSingleton.Instancia.ObtenerConexion())
            {
                conexion.Open();

                string sql = "SELECT COUNT(*) FROM filiaciones";

                if (!string.IsNullOrEmpty(search))
                {
                    // CONCAT_WS joins the columns with single spaces and skips NULLs. A search can
                    // therefore match across a column boundary: "PEREZ LOPEZ" matches a row with
                    // A_PAT "PEREZ" and A_MAT "LOPEZ". This clause is identical to the one in
                    // ObtenerFiliacionesPaginadas, so the total agrees with the rows that paging
                    // returns.
                    sql += " WHERE CONCAT_WS(' ', RFC, A_PAT, A_MAT, NOM, CURP, CVEPRE, DESDE, HASTA, ST, MOT, ING_SEP, ING_SUBUNI, FRI, NS, NP, CT, UD, MUN, GRAD_EST, NSS, DIRECCION, COLONIA, LOCALIDAD, DOMX, COD01, NEWFLD, COD02, NEWFLD1, COD03, FONE, ACT_PLZ, ACT_RFC, ANT_LIC) LIKE @search";
                }

                using (var comando = new MySqlCommand(sql, conexion))
                {
                    if (!string.IsNullOrEmpty(search))
                    {
                        // Wrapping the term in % makes LIKE a substring match. A '%' or '_' typed
                        // in the search itself also acts as a wildcard, because those characters
                        // are not escaped.
                        comando.Parameters.AddWithValue("@search", $"%{search}%");
                    }

                    // COUNT(*) comes back as a 64-bit value. Convert.ToInt32 throws
                    // OverflowException if the count exceeds int.MaxValue.
                    respuesta = Convert.ToInt32(comando.ExecuteScalar());
                }
            }

            return respuesta;
        }

        /// <summary>
        /// Gets a paginated list of filiaciones with optional search filter.
        /// </summary>
        public List<Filiacion> ObtenerFiliacionesPaginadas(int offset, int limit, string search = "")
        {
            // Returns an empty list when no row matches or when the offset is past the last
            // matching row.
            List<Filiacion> respuesta = new List<Filiacion>();

            using (var conexion = ConexionSingleton.Instancia.ObtenerConexion())
            {
                conexion.Open();

                // The reader below reads by ordinal 0 to 32, so this column order fixes which
                // entity property each value lands in.
                string sql = "SELECT " +
                             "RFC, A_PAT, A_MAT, NOM, CURP, CVEPRE, DESDE, HASTA, ST, MOT, " +
                             "ING_SEP, ING_SUBUNI, FRI, NS, NP, CT, UD, MUN, GRAD_EST, NSS, " +
                             "DIRECCION, COLONIA, LOCALIDAD, DOMX, COD01, NEWFLD, COD02, NEWFLD1, " +
                             "COD03, FONE, ACT_PLZ, ACT_RFC, ANT_LIC " +
                             "FROM filiaciones";

                // Uses the same filter as ObtenerTotalFiliaciones, so the total reported there and
                // the pages returned here describe the same set of rows.
                if (!string.IsNullOrEmpty(search))
                {
                    sql += " WHERE CONCAT_WS(' ', RFC, A_PAT, A_MAT, NOM, CURP, CVEPRE, DESDE, HASTA, ST, MOT, ING_SEP, ING_SUBUNI, FRI, NS, NP, CT, UD, MUN, GRAD_EST, NSS, DIRECCION, COLONIA, LOCALIDAD, DOMX, COD01, NEWFLD, COD02, NEWFLD1, COD03, FONE, ACT_PLZ, ACT_RFC, ANT_LIC) LIKE @search";
                }

                // offset is a row count, not a page number. For example, page 3 with 50 rows per
                // page is offset 100, limit 50. Rows are sorted by Id so successive pages neither
                // repeat nor skip a row.
                sql += " ORDER BY Id LIMIT @limit OFFSET @offset";

                using (var comando = new MySqlCommand(sql, conexion))
                {
                    // Limit and offset are passed as parameters rather than spliced into the SQL
                    // text.
                    comando.Parameters.AddWithValue("@limit", limit);
                    comando.Parameters.AddWithValue("@offset", offset);

                    if (!string.IsNullOrEmpty(search))
                    {
                        comando.Parameters.AddWithValue("@search", $"%{search}%");
                    }

                    using (var reader = comando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // A NULL column becomes "", so callers never see null in these
                            // properties.
                            var f = new Filiacion
                            {
                                RFC = reader.IsDBNull(0) ? "" : reader.GetString(0),
                                A_PAT = reader.IsDBNull(1) ? "" : reader.GetString(1),
                                A_MAT = reader.IsDBNull(2) ? "" : reader.GetString(2),
                                NOM = reader.IsDBNull(3) ? "" : reader.GetString(3),
                                CURP = reader.IsDBNull(4) ? "" : reader.GetString(4),
                                CVEPRE = reader.IsDBNull(5) ? "" : reader.GetString(5),
                                DESDE = reader.IsDBNull(6) ? "" : reader.GetString(6),
                                HASTA = reader.IsDBNull(7) ? "" : reader.GetString(7),
                                ST = reader.IsDBNull(8) ? "" : reader.GetString(8),
                                MOT = reader.IsDBNull(9) ? "" : reader.GetString(9),
                                ING_SEP = reader.IsDBNull(10) ? "" : reader.GetString(10),
                                ING_SUBUNI = reader.IsDBNull(11) ? "" : reader.GetString(11),
                                FRI = reader.IsDBNull(12) ? "" : reader.GetString(12),
                                NS = reader.IsDBNull(13) ? "" : reader.GetString(13),
                                NP = reader.IsDBNull(14) ? "" : reader.GetString(14),
                                CT = reader.IsDBNull(15) ? "" : reader.GetString(15),
                                UD = reader.IsDBNull(16) ? "" : reader.GetString(16),
                                MUN = reader.IsDBNull(17) ? "" : reader.GetString(17),
                                GRAD_EST = reader.IsDBNull(18) ? "" : reader.GetString(18),
                                NSS = reader.IsDBNull(19) ? "" : reader.GetString(19),
                                DIRECCION = reader.IsDBNull(20) ? "" : reader.GetString(20),
                                COLONIA = reader.IsDBNull(21) ? "" : reader.GetString(21),
                                LOCALIDAD = reader.IsDBNull(22) ? "" : reader.GetString(22),
                                DOMX = reader.IsDBNull(23) ? "" : reader.GetString(23),
                                COD01 = reader.IsDBNull(24) ? "" : reader.GetString(24),
                                NEWFLD = reader.IsDBNull(25) ? "" : reader.GetString(25),
                                COD02 = reader.IsDBNull(26) ? "" : reader.GetString(26),
                                NEWFLD1 = reader.IsDBNull(27) ? "" : reader.GetString(27),
                                COD03 = reader.IsDBNull(28) ? "" : reader.GetString(28),
                                FONE = reader.IsDBNull(29) ? "" : reader.GetString(29),
                                ACT_PLZ = reader.IsDBNull(30) ? "" : reader.GetString(30),
                                ACT_RFC = reader.IsDBNull(31) ? "" : reader.GetString(31),
                                ANT_LIC = reader.IsDBNull(32) ? "" : reader.GetString(32)
                            };
                            respuesta.Add(f);
                        }
                    }
                }
            }

            return respuesta;
        }
    }
}
