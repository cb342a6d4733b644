/*
 * Checks an alias and password by calling the SP_Usuario_Autenticar stored procedure. It builds a
 * Usuario from the first row returned, or returns null when the procedure returns no row.
 */
using System;
using System.Data;
using MySqlConnector;
using CapaEntidad;

namespace CapaDatos
{
    public class DatUsuarios
    {
        /// <summary>
        /// Only the first row is read. Any failure while opening, executing or mapping the row is
        /// rethrown wrapped in a new exception.
        /// </summary>
        public Usuario Autenticar(string p_Alias, string p_Contrasenia)
        {
            Usuario usuario = null;
            using (MySqlConnection objConexion = ConexionSingleton.Instancia.ObtenerConexion())
            {
                using (MySqlCommand objComando = new MySqlCommand("SP_Usuario_Autenticar", objConexion))
                {
                    objComando.CommandType = CommandType.StoredProcedure;
                    objComando.Parameters.AddWithValue("p_Alias", p_Alias);
                    objComando.Parameters.AddWithValue("p_Contrasenia", p_Contrasenia);
                    try
                    {
                        objConexion.Open();
                        using (var reader = objComando.ExecuteReader())
                        {
                            if (reader.Read())
                            {
                                usuario = new Usuario
                                {
                                    IdUsuario = Convert.ToUInt32(reader["IdUsuario"]),
                                    Nombre = reader["Nombre"]?.ToString() ?? "",
                                    Alias = reader["Alias"]?.ToString() ?? "",
                                    IdUsuarioAlta = reader["IdUsuarioAlta"] != DBNull.Value ? Convert.ToUInt32(reader["IdUsuarioAlta"]) : (uint?)null,
                                    Falta = Convert.ToDateTime(reader["Falta"])
                                };
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The original exception is kept as InnerException. Conversion errors,
                        // such as a NULL in Falta, end up here as well.
                        throw new Exception("Error al autenticar", ex);
                    }
                }
            }
            return usuario;
        }
    }
}
