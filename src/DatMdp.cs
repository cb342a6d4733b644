/*
 * Moves Mdp rows between EntMdp objects and the MySQL database with the same pattern used for Map.
 * InsertarBatch builds one multi-row INSERT with 21 parameters per row. ObtenerTotal and
 * ObtenerPaginados call the sp_Mdp_Count and sp_Mdp_SelectAll procedures, each with the same
 * p_search text. Every method opens its own connection from ConexionSingleton.Instancia and
 * disposes it when it finishes. A field that is null or empty is stored as NULL, and a NULL column
 * is read back as an empty string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using MySqlConnector;
using CapaEntidad;

namespace CapaDatos
{
    public class DatMdp
    {
        /// <summary>
        /// Writes the whole batch in one INSERT statement and returns true after it runs. A null or
        /// empty list returns true without touching the database. Errors from opening the
        /// connection or from executing the statement propagate to the caller, because there is no
        /// catch here.
        /// </summary>
        public bool InsertarBatch(List<EntMdp> batch)
        {
            if (batch == null || batch.Count == 0) return true;

            bool respuesta = false;
            using (MySqlConnection objConexion = ConexionSingleton.Instancia.ObtenerConexion())
            {
                // The connection is opened first; the command below is attached to it before it
                // runs.
                objConexion.Open();

                StringBuilder sb = new StringBuilder();
                // The column list fixes the order in which the placeholders are added below; the
                // two must stay aligned field for field.
                sb.Append("INSERT INTO Mdp (Numero, EntidadFederativa, CURP, RFC, Nombre, CodigoPostal, ClavePlaza, EstatusActualPlaza, EstatusNombramiento, Movimiento, CodigoMovimiento, AltaVigente, Descripcion, FechaInicial, FechaFinal, FechaBaja, Regimen, TicketMAI, FolioRegistroExcepcion, RegistroExtemporaneo, FechaRegistro) VALUES ");

                using (MySqlCommand cmd = new MySqlCommand())
                {
                    cmd.Connection = objConexion;
                    // The timeout is in seconds and applies only to this command. A large batch
                    // becomes one long statement, so five minutes are allowed.
                    cmd.CommandTimeout = 300; 

                    // Holds one group of placeholders per row; the groups are joined after VALUES
                    // once every row has been processed.
                    List<string> valueClauses = new List<string>();

                    for (int i = 0; i < batch.Count; i++)
                    {
                        EntMdp item = batch[i];
                        // The row index inside each name keeps the rows apart. For a batch of 3,
                        // the groups run from @p0_1 to @p2_21, and the command carries 63
                        // parameters in all.
                        valueClauses.Add($"(@p{i}_1, @p{i}_2, @p{i}_3, @p{i}_4, @p{i}_5, @p{i}_6, @p{i}_7, @p{i}_8, @p{i}_9, @p{i}_10, @p{i}_11, @p{i}_12, @p{i}_13, @p{i}_14, @p{i}_15, @p{i}_16, @p{i}_17, @p{i}_18, @p{i}_19, @p{i}_20, @p{i}_21)");

                        // A null or empty string is sent as DBNull, so the column is stored as
                        // NULL. The other twenty fields follow the same rule.
                        cmd.Parameters.AddWithValue($"@p{i}_1", string.IsNullOrEmpty(item.Numero) ? (object)DBNull.Value : item.Numero);
                        cmd.Parameters.AddWithValue($"@p{i}_2", string.IsNullOrEmpty(item.EntidadFederativa) ? (object)DBNull.Value : item.EntidadFederativa);
                        cmd.Parameters.AddWithValue($"@p{i}_3", string.IsNullOrEmpty(item.CURP) ? (object)DBNull.Value : item.CURP);
                        cmd.Parameters.AddWithValue($"@p{i}_4", string.IsNullOrEmpty(item.RFC) ? (object)DBNull.Value : item.RFC);
                        cmd.Parameters.AddWithValue($"@p{i}_5", string.IsNullOrEmpty(item.Nombre) ? (object)DBNull.Value : item.Nombre);
                        cmd.Parameters.AddWithValue($"@p{i}_6", string.IsNullOrEmpty(item.CodigoPostal) ? (object)DBNull.Value : item.CodigoPostal);
                        cmd.Parameters.AddWithValue($"@p{i}_7", string.IsNullOrEmpty(item.ClavePlaza) ? (object)DBNull.Value : item.ClavePlaza);
                        cmd.Parameters.AddWithValue($"@p{i}_8", string.IsNullOrEmpty(item.EstatusActualPlaza) ? (object)DBNull.Value : item.EstatusActualPlaza);
                        cmd.Parameters.AddWithValue($"@p{i}_9", string.IsNullOrEmpty(item.EstatusNombramiento) ? (object)DBNull.Value : item.EstatusNombramiento);
                        cmd.Parameters.AddWithValue($"@p{i}_10", string.IsNullOrEmpty(item.Movimiento) ? (object)DBNull.Value : item.Movimiento);
                        cmd.Parameters.AddWithValue($"@p{i}_11", string.IsNullOrEmpty(item.CodigoMovimiento) ? (object)DBNull.Value : item.CodigoMovimiento);
                        cmd.Parameters.AddWithValue($"@p{i}_12", string.IsNullOrEmpty(item.AltaVigente) ? (object)DBNull.Value : item.AltaVigente);
                        cmd.Parameters.AddWithValue($"@p{i}_13", string.IsNullOrEmpty(item.Descripcion) ? (object)DBNull.Value : item.Descripcion);
                        cmd.Parameters.AddWithValue($"@p{i}_14", string.IsNullOrEmpty(item.FechaInicial) ? (object)DBNull.Value : item.FechaInicial);
                        cmd.Parameters.AddWithValue($"@p{i}_15", string.IsNullOrEmpty(item.FechaFinal) ? (object)DBNull.Value : item.FechaFinal);
                        cmd.Parameters.AddWithValue($"@p{i}_16", string.IsNullOrEmpty(item.FechaBaja) ? (object)DBNull.Value : item.FechaBaja);
                        cmd.Parameters.AddWithValue($"@p{i}_17", string.IsNullOrEmpty(item.Regimen) ? (object)DBNull.Value : item.Regimen);
                        cmd.Parameters.AddWithValue($"@p{i}_18", string.IsNullOrEmpty(item.TicketMAI) ? (object)DBNull.Value : item.TicketMAI);
                        cmd.Parameters.AddWithValue($"@p{i}_19", string.IsNullOrEmpty(item.FolioRegistroExcepcion) ? (object)DBNull.Value : item.FolioRegistroExcepcion);
                        cmd.Parameters.AddWithValue($"@p{i}_20", string.IsNullOrEmpty(item.RegistroExtemporaneo) ? (object)DBNull.Value : item.RegistroExtemporaneo);
                        cmd.Parameters.AddWithValue($"@p{i}_21", string.IsNullOrEmpty(item.FechaRegistro) ? (object)DBNull.Value : item.FechaRegistro);
                    }

                    // The groups are joined with commas after VALUES; a one-row batch has no
                    // comma.
                    sb.Append(string.Join(",", valueClauses));

                    // Only the placeholder names enter the SQL text; the field values travel in
                    // the Parameters collection.
                    cmd.CommandText = sb.ToString();

                    cmd.ExecuteNonQuery();
                    // Set only after ExecuteNonQuery has returned without an exception.
                    respuesta = true;
                }
            }
            return respuesta;
        }
        /// <summary>
        /// Returns the number of rows matching search, as reported by sp_Mdp_Count through its
        /// output parameter p_total. A null search is replaced with an empty string before the
        /// call.
        /// </summary>
        public int ObtenerTotal(string search = "")
        {
            int total = 0;
            using (MySqlConnection objConexion = ConexionSingleton.Instancia.ObtenerConexion())
            {
                using (MySqlCommand objComando = new MySqlCommand("sp_Mdp_Count", objConexion))
                {
                    objComando.CommandType = CommandType.StoredProcedure;
                    objComando.Parameters.AddWithValue("p_search", search ?? "");
                    // Declared as an output parameter so that the driver writes the procedure's
                    // result into its Value after execution.
                    objComando.Parameters.Add(new MySqlParameter("p_total", MySqlDbType.Int32) { Direction = ParameterDirection.Output });
                    objConexion.Open();
                    objComando.ExecuteNonQuery();
                    // Read only after ExecuteNonQuery, because the value is filled in by that
                    // call.
                    total = Convert.ToInt32(objComando.Parameters["p_total"].Value);
                }
            }
            return total;
        }

        /// <summary>
        /// Returns the rows produced by sp_Mdp_SelectAll for the given offset, limit and search.
        /// The arguments are passed unchanged, except that a null search becomes an empty string.
        /// The reader is consumed to the end, and the list keeps the order of the result set.
        /// </summary>
        public List<EntMdp> ObtenerPaginados(int offset, int limit, string search = "")
        {
            List<EntMdp> lista = new List<EntMdp>();
            using (MySqlConnection objConexion = ConexionSingleton.Instancia.ObtenerConexion())
            {
                using (MySqlCommand objComando = new MySqlCommand("sp_Mdp_SelectAll", objConexion))
                {
                    objComando.CommandType = CommandType.StoredProcedure;
                    objComando.Parameters.AddWithValue("p_offset", offset);
                    objComando.Parameters.AddWithValue("p_limit", limit);
                    objComando.Parameters.AddWithValue("p_search", search ?? "");
                    objConexion.Open();
                    using (MySqlDataReader reader = objComando.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // Id is read without a null check. Every other column turns NULL into
                            // "", so a field that InsertarBatch stored as NULL comes back as an
                            // empty string.
                            var item = new EntMdp
                            {
                                Id = reader.GetInt32("Id"),
                                Numero = reader.IsDBNull("Numero") ? "" : reader.GetString("Numero"),
                                EntidadFederativa = reader.IsDBNull("EntidadFederativa") ? "" : reader.GetString("EntidadFederativa"),
                                CURP = reader.IsDBNull("CURP") ? "" : reader.GetString("CURP"),
                                RFC = reader.IsDBNull("RFC") ? "" : reader.GetString("RFC"),
                                Nombre = reader.IsDBNull("Nombre") ? "" : reader.GetString("Nombre"),
                                CodigoPostal = reader.IsDBNull("CodigoPostal") ? "" : reader.GetString("CodigoPostal"),
                                ClavePlaza = reader.IsDBNull("ClavePlaza") ? "" : reader.GetString("ClavePlaza"),
                                EstatusActualPlaza = reader.IsDBNull("EstatusActualPlaza") ? "" : reader.GetString("EstatusActualPlaza"),
                                EstatusNombramiento = reader.IsDBNull("EstatusNombramiento") ? "" : reader.GetString("EstatusNombramiento"),
                                Movimiento = reader.IsDBNull("Movimiento") ? "" : reader.GetString("Movimiento"),
                                CodigoMovimiento = reader.IsDBNull("CodigoMovimiento") ? "" : reader.GetString("CodigoMovimiento"),
                                AltaVigente = reader.IsDBNull("AltaVigente") ? "" : reader.GetString("AltaVigente"),
                                Descripcion = reader.IsDBNull("Descripcion") ? "" : reader.GetString("Descripcion"),
                                FechaInicial = reader.IsDBNull("FechaInicial") ? "" : reader.GetString("FechaInicial"),
                                FechaFinal = reader.IsDBNull("FechaFinal") ? "" : reader.GetString("FechaFinal"),
                                FechaBaja = reader.IsDBNull("FechaBaja") ? "" : reader.GetString("FechaBaja"),
                                Regimen = reader.IsDBNull("Regimen") ? "" : reader.GetString("Regimen"),
                                TicketMAI = reader.IsDBNull("TicketMAI") ? "" : reader.GetString("TicketMAI"),
                                FolioRegistroExcepcion = reader.IsDBNull("FolioRegistroExcepcion") ? "" : reader.GetString("FolioRegistroExcepcion"),
                                RegistroExtemporaneo = reader.IsDBNull("RegistroExtemporaneo") ? "" : reader.GetString("RegistroExtemporaneo"),
                                FechaRegistro = reader.IsDBNull("FechaRegistro") ? "" : reader.GetString("FechaRegistro"),
                            };
                            // Each row becomes a new EntMdp, so the returned list never shares
                            // objects between rows.
                            lista.Add(item);
                        }
                    }
                }
            }
            return lista;
        }
    }
}
