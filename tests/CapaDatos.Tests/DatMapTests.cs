/*
 * Runs the shared tests against DatMap, truncating the Map table before each one, and checks that
 * a null list is accepted.
 */
using CapaEntidad;

namespace CapaDatos.Tests
{
    public class DatMapTests : PruebasTabla<EntMap>
    {
        private readonly DatMap datos = new DatMap();

        protected override void Vaciar() => BaseDatos.Ejecutar("TRUNCATE TABLE Map");
        protected override bool InsertarBatch(List<EntMap> lista) => datos.InsertarBatch(lista);
        protected override int ObtenerTotal(string search = "") => datos.ObtenerTotal(search);
        protected override List<EntMap> ObtenerPaginados(int offset, int limit, string search = "") => datos.ObtenerPaginados(offset, limit, search);

        [Fact]
        public void InsertarBatchNuloNoAgregaNada()
        {
            // A null list returns true and inserts nothing.
            Assert.True(datos.InsertarBatch(null));
            Assert.Equal(0, datos.ObtenerTotal());
        }
    }
}
