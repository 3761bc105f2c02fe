/*
 * Carries the login that S_ConexionBD.setConnectionStringBuilder puts into the connection string.
 */
namespace GestionRemuneraciones
{
    public class Obj_Conectar
    {
        public string Nombre_Usuario { get; set; }
        public string Contrasena { get; set; }
    }
}
