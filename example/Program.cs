/*
 * Checks the argument count, points the data layer at a database, signs the user in, then reloads
 * and queries the filiaciones. The connection string comes from CADENA_CONEXION, with a local
 * default when that variable is unset. Exit code 2 means fewer than three arguments, 1 a failed
 * sign-in and 0 success.
 */
using CapaDatos;
using CapaEntidad;

namespace Ejemplo
{
    /// <summary>
    /// Signs in, replaces the filiaciones with the rows of a pipe-separated file and prints the
    /// total and the first page, narrowed by an optional search text.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.WriteLine("Uso: <alias> <contrasenia> <archivo> [busqueda]");
                return 2;
            }
            // An omitted fourth argument becomes an empty search, and both the total and the page
            // below use it, so they agree.
            string search = args.Length > 3 ? args[3] : "";
            // CadenaConexion is static, so it has to be set before the first data class opens a
            // connection.
            ConexionSingleton.CadenaConexion = Environment.GetEnvironmentVariable("CADENA_CONEXION")
                ?? "Server=localhost;Database=capadatos;User ID=capadatos;Password=capadatos;AllowLoadLocalInfile=true";

            Usuario usuario = new DatUsuarios().Autenticar(args[0], args[1]);
            if (usuario == null)
            {
                Console.WriteLine("Usuario o contraseña incorrectos.");
                return 1;
            }
            Console.WriteLine($"Bienvenido, {usuario.Nombre}.");

            DatFiliaciones datos = new DatFiliaciones();
            // Emptying first makes the file replace the existing rows instead of adding to them.
            datos.VaciarDatos();
            datos.ImportarCsvBulk(args[2]);
            Console.WriteLine($"Filiaciones: {datos.ObtenerTotalFiliaciones(search)}");
            // Offset 0 and limit 10 give at most the first ten matching rows.
            foreach (Filiacion f in datos.ObtenerFiliacionesPaginadas(0, 10, search))
            {
                Console.WriteLine($"{f.RFC} | {f.A_PAT} {f.A_MAT} {f.NOM} | {f.CURP}");
            }
            return 0;
        }
    }
}
