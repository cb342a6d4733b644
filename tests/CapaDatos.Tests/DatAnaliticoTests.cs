/*
 * Runs the shared insert, count and paged-search tests against DatAnalitico and adds checks for
 * deleting and updating by Id. Each test starts by truncating the Analitico table.
 */
using CapaEntidad;

namespace CapaDatos.Tests
{
    public class DatAnaliticoTests : PruebasTabla<EntAnalitico>
    {
        private readonly DatAnalitico datos = new DatAnalitico();

        protected override void Vaciar() => BaseDatos.Ejecutar("TRUNCATE TABLE Analitico");
        protected override bool InsertarBatch(List<EntAnalitico> lista) => datos.InsertarBatch(lista);
        protected override int ObtenerTotal(string search = "") => datos.ObtenerTotal(search);
        protected override List<EntAnalitico> ObtenerPaginados(int offset, int limit, string search = "") => datos.ObtenerPaginados(offset, limit, search);

        [Fact]
        public void EliminarBorraLaFilaUnaSolaVez()
        {
            datos.InsertarBatch(Filas(2));
            // Ids are assigned by the database, so the test reads one back from the first row of a
            // page.
            int id = datos.ObtenerPaginados(0, 1)[0].Id;
            Assert.True(datos.Eliminar(id));
            Assert.DoesNotContain(datos.ObtenerPaginados(0, 10), e => e.Id == id);
            Assert.Equal(1, datos.ObtenerTotal());
            // A second delete of the same Id returns false, so Eliminar reports whether a row was
            // actually removed.
            Assert.False(datos.Eliminar(id));
        }

        [Fact]
        public void InsertarYActualizarEscribenLaFila()
        {
            Assert.True(datos.Insertar(BaseDatos.Llenar<EntAnalitico>("uno")));
            var ent = Assert.Single(datos.ObtenerPaginados(0, 10));
            ent.NOM = "Cambiado";
            // Setting RFC to empty checks that an update stores empty text, not only new text.
            ent.RFC = "";
            Assert.True(datos.Actualizar(ent));
            BaseDatos.Comparar(new[] { ent }, datos.ObtenerPaginados(0, 10));
            // Only one row exists after the truncate, so Id plus one matches no row and Actualizar
            // returns false.
            ent.Id++;
            Assert.False(datos.Actualizar(ent));
        }
    }
}
