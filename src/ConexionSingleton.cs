/*
 * Hands out a new, unopened MySQL connection per call, built from the static CadenaConexion, which
 * must be set before the first request.
 */
using MySqlConnector;

namespace CapaDatos
{
    public sealed class ConexionSingleton
    {
        private static readonly Lazy<ConexionSingleton> instancia = new Lazy<ConexionSingleton>(() => new ConexionSingleton());

        public static string CadenaConexion { get; set; } = "";

        private ConexionSingleton() { }

        public static ConexionSingleton Instancia => instancia.Value;

        public MySqlConnection ObtenerConexion()
        {
            return new MySqlConnection(CadenaConexion);
        }
    }
}
