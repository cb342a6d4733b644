/*
 * Runs the shared tests against DatFiliaciones, clearing the table with its own VaciarDatos and
 * inserting through InsertarBulk. It adds checks for a large batch, importing a pipe-separated
 * file, the error from a missing file and emptying the table.
 */
using CapaEntidad;

namespace CapaDatos.Tests
{
    public class DatFiliacionesTests : PruebasTabla<Filiacion>
    {
        private readonly DatFiliaciones datos = new DatFiliaciones();

        protected override void Vaciar() => Assert.True(datos.VaciarDatos());
        protected override bool InsertarBatch(List<Filiacion> lista) => datos.InsertarBulk(lista);
        protected override int ObtenerTotal(string search = "") => datos.ObtenerTotalFiliaciones(search);
        protected override List<Filiacion> ObtenerPaginados(int offset, int limit, string search = "") => datos.ObtenerFiliacionesPaginadas(offset, limit, search);

        [Fact]
        public void InsertarBulkPasaDelLoteDeMil()
        {
            // 1001 rows is one more than a thousand, and the total confirms that the row past the
            // thousandth is kept.
            Assert.True(datos.InsertarBulk(Filas(1001)));
            Assert.Equal(1001, datos.ObtenerTotalFiliaciones());
        }

        [Fact]
        public void ImportarCsvBulkAgregaLasLineasEnSusColumnas()
        {
            var filas = Filas(2);
            string archivo = Path.GetTempFileName();
            // Each line has no header and joins the string values with '|'; the second value is
            // empty because the fill helper leaves it so.
            File.WriteAllLines(archivo, filas.Select(f => string.Join("|", BaseDatos.Textos<Filiacion>().Select(p => p.GetValue(f)))));
            try
            {
                Assert.True(datos.ImportarCsvBulk(archivo));
            }
            finally
            {
                // The temporary file is deleted even when the import throws.
                File.Delete(archivo);
            }
            // Comparar checks order and every string value, so the rows must come back in file
            // order and land in the right columns.
            BaseDatos.Comparar(filas, datos.ObtenerFiliacionesPaginadas(0, 10));
        }

        [Fact]
        public void ImportarCsvBulkSinArchivoLanzaConElErrorDentro()
        {
            // Assert.Throws matches the exact type, so the method must throw a plain Exception
            // whose message prefix and inner exception carry the cause.
            var ex = Assert.Throws<Exception>(() => datos.ImportarCsvBulk("/no/existe.txt"));
            Assert.StartsWith("Error en BulkLoader: ", ex.Message);
            Assert.NotNull(ex.InnerException);
        }

        [Fact]
        public void VaciarDatosDejaCeroFilas()
        {
            datos.InsertarBulk(Filas(3));
            Assert.True(datos.VaciarDatos());
            Assert.Equal(0, datos.ObtenerTotalFiliaciones());
        }
    }
}
