using System.Reflection;
using MySqlConnector;
using CapaDatos;

// ConexionSingleton.CadenaConexion is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CapaDatos.Tests
{
    /// <summary>
    /// Points the library at the database that db/start prepares and gives the tests plain SQL and
    /// rows filled with distinct values.
    /// </summary>
    public static class BaseDatos
    {
        public static readonly string Cadena = Environment.GetEnvironmentVariable("CADENA_CONEXION")
            ?? "Server=localhost;Database=capadatos;User ID=capadatos;Password=capadatos;AllowLoadLocalInfile=true";

        public static void Preparar() => ConexionSingleton.CadenaConexion = Cadena;

        public static void Ejecutar(string sql)
        {
            using (var conexion = new MySqlConnection(Cadena))
            {
                conexion.Open();
                using (var cmd = new MySqlCommand(sql, conexion))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        public static IEnumerable<PropertyInfo> Textos<T>() => typeof(T).GetProperties().Where(p => p.PropertyType == typeof(string));

        /// <summary>
        /// Each string property gets "prefijo Name", except the second one, which is left empty.
        /// </summary>
        public static T Llenar<T>(string prefijo) where T : new()
        {
            var ent = new T();
            int k = 0;
            foreach (var p in Textos<T>())
            {
                p.SetValue(ent, k++ == 1 ? "" : $"{prefijo} {p.Name}");
            }
            return ent;
        }

        public static void Comparar<T>(IEnumerable<T> esperados, IEnumerable<T> reales)
        {
            Func<T, string> texto = e => string.Join("|", Textos<T>().Select(p => $"{p.Name}={p.GetValue(e)}"));
            Assert.Equal(esperados.Select(texto), reales.Select(texto));
        }
    }

    /// <summary>
    /// Insert, count and page with search, the same for every table; each test starts from an
    /// empty table (xunit builds a new instance for each test).
    /// </summary>
    public abstract class PruebasTabla<T> where T : new()
    {
        protected PruebasTabla()
        {
            BaseDatos.Preparar();
            Vaciar();
        }

        protected abstract void Vaciar();
        protected abstract bool InsertarBatch(List<T> lista);
        protected abstract int ObtenerTotal(string search = "");
        protected abstract List<T> ObtenerPaginados(int offset, int limit, string search = "");

        protected static List<T> Filas(int n) => Enumerable.Range(0, n).Select(i => BaseDatos.Llenar<T>($"fila{i}")).ToList();

        [Fact]
        public void InsertarContarYPaginar()
        {
            var filas = Filas(5);
            Assert.True(InsertarBatch(filas));
            Assert.Equal(5, ObtenerTotal());
            BaseDatos.Comparar(filas.Skip(1).Take(3), ObtenerPaginados(1, 3));
        }

        [Fact]
        public void BusquedaAcotaTotalYPagina()
        {
            var filas = Filas(5);
            InsertarBatch(filas);
            Assert.Equal(1, ObtenerTotal("fila3"));
            BaseDatos.Comparar(new[] { filas[3] }, ObtenerPaginados(0, 10, "fila3"));
        }
    }
}
