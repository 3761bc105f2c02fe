/*
 * Keeps one user name in a static field shared by the whole process. It is null until the setter
 * first runs.
 */
using Util;

namespace GestionRemuneraciones
{
    public static class S_NivelAcceso
    {
        private static string nombre_usuario = null;
        public static string Nombre_Usuario
        {
            get
            {
                return nombre_usuario;
            }
            set
            {
                try
                {
                    nombre_usuario = value;
                }
                catch
                {
                    throw new S_Excepcion("E", "Error al obtener el perfil del usuario.");
                }
            }
        }
    }
}
