/*
 * Moves Map rows between EntMap objects and the MySQL database. InsertarBatch writes a whole list
 * as a single multi-row INSERT, while ObtenerTotal and ObtenerPaginados call stored procedures for
 * a filtered row count and a page of rows. Each method takes its own connection from
 * ConexionSingleton.Instancia and disposes it at the end of its using block, so no open connection
 * or command is shared between calls. Blank strings are written as NULL and NULL columns are read
 * back as empty strings, so a blank field comes back as "" after a round trip.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using MySqlConnector;
using CapaEntidad;

namespace CapaDatos
{
    public class DatMap
    {
        /// <summary>
        /// Inserts every entity in batch with one statement and returns true once that statement
        /// has run. A null or empty list returns true at once, without opening a connection. Errors
        /// from Open or ExecuteNonQuery are not caught here and reach the caller.
        /// </summary>
        public bool InsertarBatch(List<EntMap> batch)
        {
            if (batch == null || batch.Count == 0) return true;

            bool respuesta = false;
            using (MySqlConnection objConexion = ConexionSingleton.Instancia.ObtenerConexion())
            {
                // The connection is opened before the command is built; the command only needs it
                // to be open at ExecuteNonQuery.
                objConexion.Open();

                StringBuilder sb = new StringBuilder();
                sb.Append("INSERT INTO Map (Ramo, ClaveUR, CodigoCategoria, Modelo, Nivel, CodigoPlaza, ClaveCentroTrabajo, ZonaEconomica, Contratacion, TipoPlaza, Cantidad, TipoTransaccion, Estatus, Fecha, EfectoDesde) VALUES ");

                using (MySqlCommand cmd = new MySqlCommand())
                {
                    cmd.Connection = objConexion;
                    // CommandTimeout is in seconds. The whole batch travels as one statement, so
                    // this command is given five minutes instead of the default.
                    cmd.CommandTimeout = 300; 

                    // Collects one parenthesised group of placeholders per row; the groups are
                    // joined after VALUES once the loop ends.
                    List<string> valueClauses = new List<string>();

                    for (int i = 0; i < batch.Count; i++)
                    {
                        EntMap item = batch[i];
                        // Each placeholder name carries the row index, so rows never share a
                        // parameter. For a batch of 2 the groups are (@p0_1, ..., @p0_15) and
                        // (@p1_1, ..., @p1_15), and the command holds 30 parameters. The
                        // placeholder order must match the column order in the INSERT text.
                        valueClauses.Add($"(@p{i}_1, @p{i}_2, @p{i}_3, @p{i}_4, @p{i}_5, @p{i}_6, @p{i}_7, @p{i}_8, @p{i}_9, @p{i}_10, @p{i}_11, @p{i}_12, @p{i}_13, @p{i}_14, @p{i}_15)");

                        // A null or empty string is sent as DBNull, so the column is stored as
                        // NULL. The same rule holds for all fifteen fields below.
                        cmd.Parameters.AddWithValue($"@p{i}_1", string.IsNullOrEmpty(item.Ramo) ? (object)DBNull.Value : item.Ramo);
                        cmd.Parameters.AddWithValue($"@p{i}_2", string.IsNullOrEmpty(item.ClaveUR) ? (object)DBNull.Value : item.ClaveUR);
                        cmd.Parameters.AddWithValue($"@p{i}_3", string.IsNullOrEmpty(item.CodigoCategoria) ? (object)DBNull.Value : item.CodigoCategoria);
                        cmd.Parameters.AddWithValue($"@p{i}_4", string.IsNullOrEmpty(item.Modelo) ? (object)DBNull.Value : item.Modelo);
                        cmd.Parameters.AddWithValue($"@p{i}_5", string.IsNullOrEmpty(item.Nivel) ? (object)DBNull.Value : item.Nivel);
                        cmd.Parameters.AddWithValue($"@p{i}_6", string.IsNullOrEmpty(item.CodigoPlaza) ? (object)DBNull.Value : item.CodigoPlaza);
                        cmd.Parameters.AddWithValue($"@p{i}_7", string.IsNullOrEmpty(item.ClaveCentroTrabajo) ? (object)DBNull.Value : item.ClaveCentroTrabajo);
                        cmd.Parameters.AddWithValue($"@p{i}_8", string.IsNullOrEmpty(item.ZonaEconomica) ? (object)DBNull.Value : item.ZonaEconomica);
                        cmd.Parameters.AddWithValue($"@p{i}_9", string.IsNullOrEmpty(item.Contratacion) ? (object)DBNull.Value : item.Contratacion);
                        cmd.Parameters.AddWithValue($"@p{i}_10", string.IsNullOrEmpty(item.TipoPlaza) ? (object)DBNull.Value : item.TipoPlaza);
                        cmd.Parameters.AddWithValue($"@p{i}_11", string.IsNullOrEmpty(item.Cantidad) ? (object)DBNull.Value : item.Cantidad);
                        cmd.Parameters.AddWithValue($"@p{i}_12", string.IsNullOrEmpty(item.TipoTransaccion) ? (object)DBNull.Value : item.TipoTransaccion);
                        cmd.Parameters.AddWithValue($"@p{i}_13", string.IsNullOrEmpty(item.Estatus) ? (object)DBNull.Value : item.Estatus);
                        cmd.Parameters.AddWithValue($"@p{i}_14", string.IsNullOrEmpty(item.Fecha) ? (object)DBNull.Value : item.Fecha);
                        cmd.Parameters.AddWithValue($"@p{i}_15", string.IsNullOrEmpty(item.EfectoDesde) ? (object)DBNull.Value : item.EfectoDesde);
                    }

                    // Joining with commas gives VALUES (...),(...). With a single row there is no
                    // comma.
                    sb.Append(string.Join(",", valueClauses));

                    cmd.CommandText = sb.ToString();

                    cmd.ExecuteNonQuery();
                    // Reached only if ExecuteNonQuery returns without throwing.
                    respuesta = true;
                }
            }
            return respuesta;
        }
        /// <summary>
        /// Counts the rows that match search by calling sp_Map_Count and reading its output
        /// parameter p_total. A null search is sent as an empty string.
        /// </summary>
        public int ObtenerTotal(string search = "")
        {
            int total = 0;
            using (MySqlConnection objConexion = ConexionSingleton.Instancia.ObtenerConexion())
            {
                using (MySqlCommand objComando = new MySqlCommand("sp_Map_Count", objConexion))
                {
                    objComando.CommandType = CommandType.StoredProcedure;
                    objComando.Parameters.AddWithValue("p_search", search ?? "");
                    // The output parameter has to be in the collection before execution, so that
                    // its Value is filled in afterwards.
                    objComando.Parameters.Add(new MySqlParameter("p_total", MySqlDbType.Int32) { Direction = ParameterDirection.Output });
                    objConexion.Open();
                    objComando.ExecuteNonQuery();
                    total = Convert.ToInt32(objComando.Parameters["p_total"].Value);
                }
            }
            return total;
        }

        /// <summary>
        /// Returns the rows produced by sp_Map_SelectAll. The offset, limit and search values are
        /// passed through unchanged, with a null search sent as an empty string. Rows are added in
        /// the order the reader returns them.
        /// </summary>
        public List<EntMap> ObtenerPaginados(int offset, int limit, string search = "")
        {
            List<EntMap> lista = new List<EntMap>();
            using (MySqlConnection objConexion = ConexionSingleton.Instancia.ObtenerConexion())
            {
                using (MySqlCommand objComando = new MySqlCommand("sp_Map_SelectAll", objConexion))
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
                            // Id is read with no null check. Every other column maps NULL to "",
                            // which mirrors the NULL that InsertarBatch writes for blank fields.
                            var item = new EntMap
                            {
                                Id = reader.GetInt32("Id"),
                                Ramo = reader.IsDBNull("Ramo") ? "" : reader.GetString("Ramo"),
                                ClaveUR = reader.IsDBNull("ClaveUR") ? "" : reader.GetString("ClaveUR"),
                                CodigoCategoria = reader.IsDBNull("CodigoCategoria") ? "" : reader.GetString("CodigoCategoria"),
                                Modelo = reader.IsDBNull("Modelo") ? "" : reader.GetString("Modelo"),
                                Nivel = reader.IsDBNull("Nivel") ? "" : reader.GetString("Nivel"),
                                CodigoPlaza = reader.IsDBNull("CodigoPlaza") ? "" : reader.GetString("CodigoPlaza"),
                                ClaveCentroTrabajo = reader.IsDBNull("ClaveCentroTrabajo") ? "" : reader.GetString("ClaveCentroTrabajo"),
                                ZonaEconomica = reader.IsDBNull("ZonaEconomica") ? "" : reader.GetString("ZonaEconomica"),
                                Contratacion = reader.IsDBNull("Contratacion") ? "" : reader.GetString("Contratacion"),
                                TipoPlaza = reader.IsDBNull("TipoPlaza") ? "" : reader.GetString("TipoPlaza"),
                                Cantidad = reader.IsDBNull("Cantidad") ? "" : reader.GetString("Cantidad"),
                                TipoTransaccion = reader.IsDBNull("TipoTransaccion") ? "" : reader.GetString("TipoTransaccion"),
                                Estatus = reader.IsDBNull("Estatus") ? "" : reader.GetString("Estatus"),
                                Fecha = reader.IsDBNull("Fecha") ? "" : reader.GetString("Fecha"),
                                EfectoDesde = reader.IsDBNull("EfectoDesde") ? "" : reader.GetString("EfectoDesde"),
                            };
                            lista.Add(item);
                        }
                    }
                }
            }
            return lista;
        }
    }
}
