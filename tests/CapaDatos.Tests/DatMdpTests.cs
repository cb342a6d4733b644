/*
 * Runs only the shared insert, count and paged-search tests against DatMdp, truncating the Mdp
 * table before each one.
 */
using CapaEntidad;

namespace CapaDatos.Tests
{
    public class DatMdpTests : PruebasTabla<EntMdp>
    {
        private readonly DatMdp datos = new DatMdp();

        protected override void Vaciar() => BaseDatos.Ejecutar("TRUNCATE TABLE Mdp");
        protected override bool InsertarBatch(List<EntMdp> lista) => datos.InsertarBatch(lista);
        protected override int ObtenerTotal(string search = "") => datos.ObtenerTotal(search);
        protected override List<EntMdp> ObtenerPaginados(int offset, int limit, string search = "") => datos.ObtenerPaginados(offset, limit, search);
    }
}
