/*
 * Carries one row of the Analitico table as DatAnalitico reads and writes it: the same string
 * columns as Filiacion plus an int Id. The tests fill only the string properties through
 * reflection, so the database assigns Id, and Eliminar and Actualizar work by that Id.
 */
namespace CapaEntidad
{
    public class EntAnalitico
    {
        public int Id { get; set; }
        public string RFC { get; set; }
        /// <summary>
        /// The tests' fill helper leaves the second string property empty, which in declaration
        /// order is A_PAT, so empty text is checked on the way in and out.
        /// </summary>
        public string A_PAT { get; set; }
        public string A_MAT { get; set; }
        public string NOM { get; set; }
        public string CURP { get; set; }
        public string CVEPRE { get; set; }
        public string DESDE { get; set; }
        public string HASTA { get; set; }
        public string ST { get; set; }
        public string MOT { get; set; }
        public string ING_SEP { get; set; }
        public string ING_SUBUNI { get; set; }
        public string FRI { get; set; }
        public string NS { get; set; }
        public string NP { get; set; }
        public string CT { get; set; }
        public string UD { get; set; }
        public string MUN { get; set; }
        public string GRAD_EST { get; set; }
        public string NSS { get; set; }
        public string DIRECCION { get; set; }
        public string COLONIA { get; set; }
        public string LOCALIDAD { get; set; }
        public string DOMX { get; set; }
        public string COD01 { get; set; }
        public string NEWFLD { get; set; }
        public string COD02 { get; set; }
        public string NEWFLD1 { get; set; }
        public string COD03 { get; set; }
        public string FONE { get; set; }
        public string ACT_PLZ { get; set; }
        public string ACT_RFC { get; set; }
        public string ANT_LIC { get; set; }
    }
}
