/*
 * Holds a single password string, with no user name.
 */
namespace GestionRemuneraciones
{
    public class Obj_Usuario
    {
        public string Contrasena { get; set; }
    }
}
