/*
 * Holds a user row returned by sign-in; IdUsuarioAlta is null when the stored column is.
 */
namespace CapaEntidad
{
    public class Usuario
    {
        public uint IdUsuario { get; set; }
        public string Nombre { get; set; }
        public string Alias { get; set; }
        public uint? IdUsuarioAlta { get; set; }
        public DateTime Falta { get; set; }
    }
}
