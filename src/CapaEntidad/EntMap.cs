/*
 * Carries one row of the Map table for DatMap: an int Id and every other column as a string,
 * Cantidad and the dates included.
 */
namespace CapaEntidad
{
    public class EntMap
    {
        public int Id { get; set; }
        public string Ramo { get; set; }
        /// <summary>
        /// This is the second string property, which the tests' fill helper leaves empty.
        /// </summary>
        public string ClaveUR { get; set; }
        public string CodigoCategoria { get; set; }
        public string Modelo { get; set; }
        public string Nivel { get; set; }
        public string CodigoPlaza { get; set; }
        public string ClaveCentroTrabajo { get; set; }
        public string ZonaEconomica { get; set; }
        public string Contratacion { get; set; }
        public string TipoPlaza { get; set; }
        public string Cantidad { get; set; }
        public string TipoTransaccion { get; set; }
        public string Estatus { get; set; }
        public string Fecha { get; set; }
        public string EfectoDesde { get; set; }
    }
}
