/*
 * Carries one row of the Mdp table for DatMdp: an int Id and string columns only, so dates such as
 * FechaInicial and FechaBaja are held as text.
 */
namespace CapaEntidad
{
    public class EntMdp
    {
        public int Id { get; set; }
        public string Numero { get; set; }
        /// <summary>
        /// This is the second string property, so the tests' fill helper leaves it empty to check
        /// that empty text is stored and read back as empty.
        /// </summary>
        public string EntidadFederativa { get; set; }
        public string CURP { get; set; }
        public string RFC { get; set; }
        public string Nombre { get; set; }
        public string CodigoPostal { get; set; }
        public string ClavePlaza { get; set; }
        public string EstatusActualPlaza { get; set; }
        public string EstatusNombramiento { get; set; }
        public string Movimiento { get; set; }
        public string CodigoMovimiento { get; set; }
        public string AltaVigente { get; set; }
        public string Descripcion { get; set; }
        public string FechaInicial { get; set; }
        public string FechaFinal { get; set; }
        public string FechaBaja { get; set; }
        public string Regimen { get; set; }
        public string TicketMAI { get; set; }
        public string FolioRegistroExcepcion { get; set; }
        public string RegistroExtemporaneo { get; set; }
        public string FechaRegistro { get; set; }
    }
}
