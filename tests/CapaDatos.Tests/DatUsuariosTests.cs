/*
 * Tests DatUsuarios.Autenticar against two fixed users that the constructor recreates before each
 * test. A correct alias and password return the stored fields, a wrong password returns null, and
 * an unreachable server throws with the driver error inside.
 */
using CapaDatos;

namespace CapaDatos.Tests
{
    public class DatUsuariosTests
    {
        public DatUsuariosTests()
        {
            BaseDatos.Preparar();
            // Deleting by alias first lets reruns insert the same users again. Passwords are
            // stored as SHA2-256 of the text, and that is the form Autenticar must match.
            BaseDatos.Ejecutar("DELETE FROM usuarios WHERE Alias IN ('prueba1', 'prueba2');" +
                "INSERT INTO usuarios (Nombre, Alias, Contrasenia, IdUsuarioAlta, Falta) VALUES " +
                "('Ana Uno', 'prueba1', SHA2('clave1', 256), NULL, '2026-01-02 03:04:05')," +
                "('Beto Dos', 'prueba2', SHA2('clave2', 256), 7, '2026-02-03 04:05:06')");
        }

        [Fact]
        public void AutenticarDevuelveElUsuario()
        {
            var datos = new DatUsuarios();
            var ana = datos.Autenticar("prueba1", "clave1");
            Assert.Equal(("Ana Uno", "prueba1", (uint?)null, new DateTime(2026, 1, 2, 3, 4, 5)), (ana.Nombre, ana.Alias, ana.IdUsuarioAlta, ana.Falta));
            var beto = datos.Autenticar("prueba2", "clave2");
            Assert.Equal(("Beto Dos", (uint?)7), (beto.Nombre, beto.IdUsuarioAlta));
            // Both users go in with one INSERT, so they get consecutive Ids.
            Assert.Equal(ana.IdUsuario + 1, beto.IdUsuario);
        }

        [Fact]
        public void AutenticarConClaveErroneaDevuelveNull()
        {
            Assert.Null(new DatUsuarios().Autenticar("prueba1", "clave2"));
        }

        [Fact]
        public void AutenticarSinServidorLanzaConElErrorDentro()
        {
            try
            {
                // Port 1 with a five-second timeout makes the connection fail quickly. The finally
                // block restores the shared static string for later tests.
                ConexionSingleton.CadenaConexion = "Server=localhost;Port=1;User ID=nadie;Password=nada;Connection Timeout=5";
                var ex = Assert.Throws<Exception>(() => new DatUsuarios().Autenticar("prueba1", "clave1"));
                Assert.Equal("Error al autenticar", ex.Message);
                Assert.IsType<MySqlConnector.MySqlException>(ex.InnerException);
            }
            finally
            {
                BaseDatos.Preparar();
            }
        }
    }
}
