/*
 * Reads and writes rows of the Analitico table as EntAnalitico objects. Every method takes a fresh
 * connection from ConexionSingleton, opens it, runs one command and disposes both on exit, so
 * calls share nothing but the static connection string. Inserts go out as one multi-row INSERT
 * built here, while count, paging, update and delete go through stored procedures. Null or empty
 * strings are written as NULL and NULL columns are read back as empty strings, so a blank field
 * comes back as "" either way. ObtenerTotal and ObtenerPaginados take the same search text, so a
 * caller can pair a total with the pages it splits into.
 */
using MySqlConnector;
using CapaEntidad;
using System.Data;

namespace CapaDatos
{
    public class DatAnalitico
    {
        /// <summary>
        /// Sends the whole list as a single INSERT with one VALUES tuple and 33 parameters per
        /// entity, in one round trip. A null or empty list returns true without opening a
        /// connection. Errors from opening or executing are not caught here, so they reach the
        /// caller as exceptions rather than as false.
        /// </summary>
        public bool InsertarBatch(List<EntAnalitico> batch)
        {
            if (batch == null || batch.Count == 0) return true;
            bool resultado = false;
            using (MySqlConnection con = ConexionSingleton.Instancia.ObtenerConexion())
            {
                // The connection is opened before the statement is assembled. The command is
                // attached to it below and runs only once every tuple and parameter has been
                // added.
                con.Open();
                // Construir query dinámica para Bulk Insert MySQL
                var query = new System.Text.StringBuilder();
                // The order of this column list must match the parameter suffixes _1 to _33 below.
                // Moving a column in one place but not the other puts values into the wrong
                // columns. Id is not listed, so its value is left to the database.
                query.Append("INSERT INTO Analitico (RFC, A_PAT, A_MAT, NOM, CURP, CVEPRE, DESDE, HASTA, ST, MOT, ING_SEP, ING_SUBUNI, FRI, NS, NP, CT, UD, MUN, GRAD_EST, NSS, DIRECCION, COLONIA, LOCALIDAD, DOMX, COD01, NEWFLD, COD02, NEWFLD1, COD03, FONE, ACT_PLZ, ACT_RFC, ANT_LIC) VALUES ");
                
                using (MySqlCommand cmd = new MySqlCommand())
                {
                    cmd.Connection = con;
                    // The timeout is 300 seconds because one statement carries every row of the
                    // batch, and it may run longer than a single-row insert.
                    cmd.CommandTimeout = 300;

                    // Collects one parenthesised tuple per entity. They are joined with commas
                    // only after the loop, so no separator is left trailing.
                    var valoresSql = new List<string>();

                    for (int i = 0; i < batch.Count; i++)
                    {
                        var e = batch[i];
                        // Parameter names combine the row index with the column number, so they
                        // never clash across rows. For example, the CURP of the third entity (i =
                        // 2) is @p2_5, and a batch of 3 entities adds 3 tuples and 99 parameters.
                        valoresSql.Add($"(@p{i}_1, @p{i}_2, @p{i}_3, @p{i}_4, @p{i}_5, @p{i}_6, @p{i}_7, @p{i}_8, @p{i}_9, @p{i}_10, @p{i}_11, @p{i}_12, @p{i}_13, @p{i}_14, @p{i}_15, @p{i}_16, @p{i}_17, @p{i}_18, @p{i}_19, @p{i}_20, @p{i}_21, @p{i}_22, @p{i}_23, @p{i}_24, @p{i}_25, @p{i}_26, @p{i}_27, @p{i}_28, @p{i}_29, @p{i}_30, @p{i}_31, @p{i}_32, @p{i}_33)");

                        // A null or empty string is sent as DBNull, so the column stores NULL
                        // rather than ''. The same rule is applied to all 33 fields.
                        cmd.Parameters.AddWithValue($"@p{i}_1", string.IsNullOrEmpty(e.RFC) ? (object)DBNull.Value : e.RFC);
                        cmd.Parameters.AddWithValue($"@p{i}_2", string.IsNullOrEmpty(e.A_PAT) ? (object)DBNull.Value : e.A_PAT);
                        cmd.Parameters.AddWithValue($"@p{i}_3", string.IsNullOrEmpty(e.A_MAT) ? (object)DBNull.Value : e.A_MAT);
                        cmd.Parameters.AddWithValue($"@p{i}_4", string.IsNullOrEmpty(e.NOM) ? (object)DBNull.Value : e.NOM);
                        cmd.Parameters.AddWithValue($"@p{i}_5", string.IsNullOrEmpty(e.CURP) ? (object)DBNull.Value : e.CURP);
                        cmd.Parameters.AddWithValue($"@p{i}_6", string.IsNullOrEmpty(e.CVEPRE) ? (object)DBNull.Value : e.CVEPRE);
                        cmd.Parameters.AddWithValue($"@p{i}_7", string.IsNullOrEmpty(e.DESDE) ? (object)DBNull.Value : e.DESDE);
                        cmd.Parameters.AddWithValue($"@p{i}_8", string.IsNullOrEmpty(e.HASTA) ? (object)DBNull.Value : e.HASTA);
                        cmd.Parameters.AddWithValue($"@p{i}_9", string.IsNullOrEmpty(e.ST) ? (object)DBNull.Value : e.ST);
                        cmd.Parameters.AddWithValue($"@p{i}_10", string.IsNullOrEmpty(e.MOT) ? (object)DBNull.Value : e.MOT);
                        cmd.Parameters.AddWithValue($"@p{i}_11", string.IsNullOrEmpty(e.ING_SEP) ? (object)DBNull.Value : e.ING_SEP);
                        cmd.Parameters.AddWithValue($"@p{i}_12", string.IsNullOrEmpty(e.ING_SUBUNI) ? (object)DBNull.Value : e.ING_SUBUNI);
                        cmd.Parameters.AddWithValue($"@p{i}_13", string.IsNullOrEmpty(e.FRI) ? (object)DBNull.Value : e.FRI);
                        cmd.Parameters.AddWithValue($"@p{i}_14", string.IsNullOrEmpty(e.NS) ? (object)DBNull.Value : e.NS);
                        cmd.Parameters.AddWithValue($"@p{i}_15", string.IsNullOrEmpty(e.NP) ? (object)DBNull.Value : e.NP);
                        cmd.Parameters.AddWithValue($"@p{i}_16", string.IsNullOrEmpty(e.CT) ? (object)DBNull.Value : e.CT);
                        cmd.Parameters.AddWithValue($"@p{i}_17", string.IsNullOrEmpty(e.UD) ? (object)DBNull.Value : e.UD);
                        cmd.Parameters.AddWithValue($"@p{i}_18", string.IsNullOrEmpty(e.MUN) ? (object)DBNull.Value : e.MUN);
                        cmd.Parameters.AddWithValue($"@p{i}_19", string.IsNullOrEmpty(e.GRAD_EST) ? (object)DBNull.Value : e.GRAD_EST);
                        cmd.Parameters.AddWithValue($"@p{i}_20", string.IsNullOrEmpty(e.NSS) ? (object)DBNull.Value : e.NSS);
                        cmd.Parameters.AddWithValue($"@p{i}_21", string.IsNullOrEmpty(e.DIRECCION) ? (object)DBNull.Value : e.DIRECCION);
                        cmd.Parameters.AddWithValue($"@p{i}_22", string.IsNullOrEmpty(e.COLONIA) ? (object)DBNull.Value : e.COLONIA);
                        cmd.Parameters.AddWithValue($"@p{i}_23", string.IsNullOrEmpty(e.LOCALIDAD) ? (object)DBNull.Value : e.LOCALIDAD);
                        cmd.Parameters.AddWithValue($"@p{i}_24", string.IsNullOrEmpty(e.DOMX) ? (object)DBNull.Value : e.DOMX);
                        cmd.Parameters.AddWithValue($"@p{i}_25", string.IsNullOrEmpty(e.COD01) ? (object)DBNull.Value : e.COD01);
                        cmd.Parameters.AddWithValue($"@p{i}_26", string.IsNullOrEmpty(e.NEWFLD) ? (object)DBNull.Value : e.NEWFLD);
                        cmd.Parameters.AddWithValue($"@p{i}_27", string.IsNullOrEmpty(e.COD02) ? (object)DBNull.Value : e.COD02);
                        cmd.Parameters.AddWithValue($"@p{i}_28", string.IsNullOrEmpty(e.NEWFLD1) ? (object)DBNull.Value : e.NEWFLD1);
                        cmd.Parameters.AddWithValue($"@p{i}_29", string.IsNullOrEmpty(e.COD03) ? (object)DBNull.Value : e.COD03);
                        cmd.Parameters.AddWithValue($"@p{i}_30", string.IsNullOrEmpty(e.FONE) ? (object)DBNull.Value : e.FONE);
                        cmd.Parameters.AddWithValue($"@p{i}_31", string.IsNullOrEmpty(e.ACT_PLZ) ? (object)DBNull.Value : e.ACT_PLZ);
                        cmd.Parameters.AddWithValue($"@p{i}_32", string.IsNullOrEmpty(e.ACT_RFC) ? (object)DBNull.Value : e.ACT_RFC);
                        cmd.Parameters.AddWithValue($"@p{i}_33", string.IsNullOrEmpty(e.ANT_LIC) ? (object)DBNull.Value : e.ANT_LIC);
                    }

                    // With two entities this appends "(@p0_1, …, @p0_33),(@p1_1, …, @p1_33)" after
                    // VALUES. The statement is therefore complete and syntactically closed when it
                    // is executed.
                    query.Append(string.Join(",", valoresSql));
                    cmd.CommandText = query.ToString();
                    cmd.ExecuteNonQuery();
                    // Reached only when ExecuteNonQuery returns without throwing.
                    resultado = true;
                }
            }
            return resultado;
        }

        /// <summary>
        /// Returns the number of rows sp_Analitico_Count reports for the search text. The figure
        /// comes back through an output parameter, not a result set, which is why ExecuteNonQuery
        /// is enough here. A null search is sent as "", the same as the default.
        /// </summary>
        public int ObtenerTotal(string search = "")
        {
            int total = 0;
            using (MySqlConnection con = ConexionSingleton.Instancia.ObtenerConexion())
            {
                using (MySqlCommand cmd = new MySqlCommand("sp_Analitico_Count", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("p_search", search ?? "");
                    // The output direction makes the driver read p_total back into this parameter
                    // object after execution, where it is picked up by name below.
                    cmd.Parameters.Add(new MySqlParameter("p_total", MySqlDbType.Int32) { Direction = ParameterDirection.Output });

                    con.Open();
                    cmd.ExecuteNonQuery();
                    // If the procedure leaves p_total NULL, the value is DBNull and
                    // Convert.ToInt32 throws instead of returning 0.
                    total = Convert.ToInt32(cmd.Parameters["p_total"].Value);
                }
            }
            return total;
        }

        /// <summary>
        /// Passes offset and limit to sp_Analitico_SelectAll unchanged, so the caller computes the
        /// window. For example, page 3 at 20 rows per page is offset 40, limit 20. The search text
        /// is sent the same way as in ObtenerTotal, and an empty result set gives an empty list.
        /// </summary>
        public List<EntAnalitico> ObtenerPaginados(int offset, int limit, string search = "")
        {
            var lista = new List<EntAnalitico>();
            using (MySqlConnection con = ConexionSingleton.Instancia.ObtenerConexion())
            {
                using (MySqlCommand cmd = new MySqlCommand("sp_Analitico_SelectAll", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("p_offset", offset);
                    cmd.Parameters.AddWithValue("p_limit", limit);
                    cmd.Parameters.AddWithValue("p_search", search ?? "");

                    con.Open();
                    // The reader is disposed before the connection, which the nested using blocks
                    // guarantee.
                    using (MySqlDataReader dr = cmd.ExecuteReader())
                    {
                        while (dr.Read())
                        {
                            // Columns are looked up by name, so the procedure's result set must
                            // carry these exact names, but their order does not matter. Id is read
                            // without a NULL check, so it must never be NULL. Every text column
                            // maps NULL to "", which mirrors the NULL written for empty strings on
                            // insert and update.
                            EntAnalitico ent = new EntAnalitico()
                            {
                                Id = dr.GetInt32("Id"),
                                RFC = dr.IsDBNull("RFC") ? "" : dr.GetString("RFC"),
                                A_PAT = dr.IsDBNull("A_PAT") ? "" : dr.GetString("A_PAT"),
                                A_MAT = dr.IsDBNull("A_MAT") ? "" : dr.GetString("A_MAT"),
                                NOM = dr.IsDBNull("NOM") ? "" : dr.GetString("NOM"),
                                CURP = dr.IsDBNull("CURP") ? "" : dr.GetString("CURP"),
                                CVEPRE = dr.IsDBNull("CVEPRE") ? "" : dr.GetString("CVEPRE"),
                                DESDE = dr.IsDBNull("DESDE") ? "" : dr.GetString("DESDE"),
                                HASTA = dr.IsDBNull("HASTA") ? "" : dr.GetString("HASTA"),
                                ST = dr.IsDBNull("ST") ? "" : dr.GetString("ST"),
                                MOT = dr.IsDBNull("MOT") ? "" : dr.GetString("MOT"),
                                ING_SEP = dr.IsDBNull("ING_SEP") ? "" : dr.GetString("ING_SEP"),
                                ING_SUBUNI = dr.IsDBNull("ING_SUBUNI") ? "" : dr.GetString("ING_SUBUNI"),
                                FRI = dr.IsDBNull("FRI") ? "" : dr.GetString("FRI"),
                                NS = dr.IsDBNull("NS") ? "" : dr.GetString("NS"),
                                NP = dr.IsDBNull("NP") ? "" : dr.GetString("NP"),
                                CT = dr.IsDBNull("CT") ? "" : dr.GetString("CT"),
                                UD = dr.IsDBNull("UD") ? "" : dr.GetString("UD"),
                                MUN = dr.IsDBNull("MUN") ? "" : dr.GetString("MUN"),
                                GRAD_EST = dr.IsDBNull("GRAD_EST") ? "" : dr.GetString("GRAD_EST"),
                                NSS = dr.IsDBNull("NSS") ? "" : dr.GetString("NSS"),
                                DIRECCION = dr.IsDBNull("DIRECCION") ? "" : dr.GetString("DIRECCION"),
                                COLONIA = dr.IsDBNull("COLONIA") ? "" : dr.GetString("COLONIA"),
                                LOCALIDAD = dr.IsDBNull("LOCALIDAD") ? "" : dr.GetString("LOCALIDAD"),
                                DOMX = dr.IsDBNull("DOMX") ? "" : dr.GetString("DOMX"),
                                COD01 = dr.IsDBNull("COD01") ? "" : dr.GetString("COD01"),
                                NEWFLD = dr.IsDBNull("NEWFLD") ? "" : dr.GetString("NEWFLD"),
                                COD02 = dr.IsDBNull("COD02") ? "" : dr.GetString("COD02"),
                                NEWFLD1 = dr.IsDBNull("NEWFLD1") ? "" : dr.GetString("NEWFLD1"),
                                COD03 = dr.IsDBNull("COD03") ? "" : dr.GetString("COD03"),
                                FONE = dr.IsDBNull("FONE") ? "" : dr.GetString("FONE"),
                                ACT_PLZ = dr.IsDBNull("ACT_PLZ") ? "" : dr.GetString("ACT_PLZ"),
                                ACT_RFC = dr.IsDBNull("ACT_RFC") ? "" : dr.GetString("ACT_RFC"),
                                ANT_LIC = dr.IsDBNull("ANT_LIC") ? "" : dr.GetString("ANT_LIC")
                            };
                            lista.Add(ent);
                        }
                    }
                }
            }
            return lista;
        }

        /// <summary>
        /// Writes its one row through InsertarBatch.
        /// </summary>
        public bool Insertar(EntAnalitico ent) => InsertarBatch(new List<EntAnalitico> { ent });
        /// <summary>
        /// Rewrites the 33 columns of the row whose Id is ent.Id through sp_Analitico_Update and
        /// returns true only when the procedure reports an affected row.
        /// </summary>
        public bool Actualizar(EntAnalitico ent)
        {
            using (MySqlConnection con = ConexionSingleton.Instancia.ObtenerConexion())
            {
                using (MySqlCommand cmd = new MySqlCommand("sp_Analitico_Update", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    // ent.Id selects the row to change. InsertarBatch and Insertar return only a
                    // bool, not generated Ids, so the Id here must come from a row read back, for
                    // example through ObtenerPaginados.
                    cmd.Parameters.AddWithValue("p_Id", ent.Id);
                    // Empty strings are stored as NULL, as InsertarBatch does.
                    cmd.Parameters.AddWithValue("p_RFC", string.IsNullOrEmpty(ent.RFC) ? (object)DBNull.Value : ent.RFC);
                    cmd.Parameters.AddWithValue("p_A_PAT", string.IsNullOrEmpty(ent.A_PAT) ? (object)DBNull.Value : ent.A_PAT);
                    cmd.Parameters.AddWithValue("p_A_MAT", string.IsNullOrEmpty(ent.A_MAT) ? (object)DBNull.Value : ent.A_MAT);
                    cmd.Parameters.AddWithValue("p_NOM", string.IsNullOrEmpty(ent.NOM) ? (object)DBNull.Value : ent.NOM);
                    cmd.Parameters.AddWithValue("p_CURP", string.IsNullOrEmpty(ent.CURP) ? (object)DBNull.Value : ent.CURP);
                    cmd.Parameters.AddWithValue("p_CVEPRE", string.IsNullOrEmpty(ent.CVEPRE) ? (object)DBNull.Value : ent.CVEPRE);
                    cmd.Parameters.AddWithValue("p_DESDE", string.IsNullOrEmpty(ent.DESDE) ? (object)DBNull.Value : ent.DESDE);
                    cmd.Parameters.AddWithValue("p_HASTA", string.IsNullOrEmpty(ent.HASTA) ? (object)DBNull.Value : ent.HASTA);
                    cmd.Parameters.AddWithValue("p_ST", string.IsNullOrEmpty(ent.ST) ? (object)DBNull.Value : ent.ST);
                    cmd.Parameters.AddWithValue("p_MOT", string.IsNullOrEmpty(ent.MOT) ? (object)DBNull.Value : ent.MOT);
                    cmd.Parameters.AddWithValue("p_ING_SEP", string.IsNullOrEmpty(ent.ING_SEP) ? (object)DBNull.Value : ent.ING_SEP);
                    cmd.Parameters.AddWithValue("p_ING_SUBUNI", string.IsNullOrEmpty(ent.ING_SUBUNI) ? (object)DBNull.Value : ent.ING_SUBUNI);
                    cmd.Parameters.AddWithValue("p_FRI", string.IsNullOrEmpty(ent.FRI) ? (object)DBNull.Value : ent.FRI);
                    cmd.Parameters.AddWithValue("p_NS", string.IsNullOrEmpty(ent.NS) ? (object)DBNull.Value : ent.NS);
                    cmd.Parameters.AddWithValue("p_NP", string.IsNullOrEmpty(ent.NP) ? (object)DBNull.Value : ent.NP);
                    cmd.Parameters.AddWithValue("p_CT", string.IsNullOrEmpty(ent.CT) ? (object)DBNull.Value : ent.CT);
                    cmd.Parameters.AddWithValue("p_UD", string.IsNullOrEmpty(ent.UD) ? (object)DBNull.Value : ent.UD);
                    cmd.Parameters.AddWithValue("p_MUN", string.IsNullOrEmpty(ent.MUN) ? (object)DBNull.Value : ent.MUN);
                    cmd.Parameters.AddWithValue("p_GRAD_EST", string.IsNullOrEmpty(ent.GRAD_EST) ? (object)DBNull.Value : ent.GRAD_EST);
                    cmd.Parameters.AddWithValue("p_NSS", string.IsNullOrEmpty(ent.NSS) ? (object)DBNull.Value : ent.NSS);
                    cmd.Parameters.AddWithValue("p_DIRECCION", string.IsNullOrEmpty(ent.DIRECCION) ? (object)DBNull.Value : ent.DIRECCION);
                    cmd.Parameters.AddWithValue("p_COLONIA", string.IsNullOrEmpty(ent.COLONIA) ? (object)DBNull.Value : ent.COLONIA);
                    cmd.Parameters.AddWithValue("p_LOCALIDAD", string.IsNullOrEmpty(ent.LOCALIDAD) ? (object)DBNull.Value : ent.LOCALIDAD);
                    cmd.Parameters.AddWithValue("p_DOMX", string.IsNullOrEmpty(ent.DOMX) ? (object)DBNull.Value : ent.DOMX);
                    cmd.Parameters.AddWithValue("p_COD01", string.IsNullOrEmpty(ent.COD01) ? (object)DBNull.Value : ent.COD01);
                    cmd.Parameters.AddWithValue("p_NEWFLD", string.IsNullOrEmpty(ent.NEWFLD) ? (object)DBNull.Value : ent.NEWFLD);
                    cmd.Parameters.AddWithValue("p_COD02", string.IsNullOrEmpty(ent.COD02) ? (object)DBNull.Value : ent.COD02);
                    cmd.Parameters.AddWithValue("p_NEWFLD1", string.IsNullOrEmpty(ent.NEWFLD1) ? (object)DBNull.Value : ent.NEWFLD1);
                    cmd.Parameters.AddWithValue("p_COD03", string.IsNullOrEmpty(ent.COD03) ? (object)DBNull.Value : ent.COD03);
                    cmd.Parameters.AddWithValue("p_FONE", string.IsNullOrEmpty(ent.FONE) ? (object)DBNull.Value : ent.FONE);
                    cmd.Parameters.AddWithValue("p_ACT_PLZ", string.IsNullOrEmpty(ent.ACT_PLZ) ? (object)DBNull.Value : ent.ACT_PLZ);
                    cmd.Parameters.AddWithValue("p_ACT_RFC", string.IsNullOrEmpty(ent.ACT_RFC) ? (object)DBNull.Value : ent.ACT_RFC);
                    cmd.Parameters.AddWithValue("p_ANT_LIC", string.IsNullOrEmpty(ent.ANT_LIC) ? (object)DBNull.Value : ent.ANT_LIC);

                    // The connection is opened only after all 34 parameters are in place. Any
                    // failure while building them therefore never holds an open connection.
                    con.Open();
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
        }
        /// <summary>
        /// Removes the row with the given Id through sp_Analitico_Delete. It returns true when the
        /// procedure reports at least one affected row. An Id that matches nothing yields false
        /// rather than an exception.
        /// </summary>
        public bool Eliminar(int id)
        {
            using (MySqlConnection con = ConexionSingleton.Instancia.ObtenerConexion())
            {
                using (MySqlCommand cmd = new MySqlCommand("sp_Analitico_Delete", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("p_Id", id);
                    
                    con.Open();
                    // Returning from inside the using blocks still disposes the command and the
                    // connection before control leaves the method.
                    return cmd.ExecuteNonQuery() > 0;
                }
            }
        }
    }
}
