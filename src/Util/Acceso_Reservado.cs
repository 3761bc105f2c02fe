/*
 * Process-wide reserved-access flag. setAcceso sets it true only when some rol row matching the
 * user returns exactly S; getAcceso reads it and gives false before any call.
 */
using System.Data.SqlClient;

namespace Util
{
    public static class Acceso_Reservado
    {
        private static bool acceso = false;

        public static void setAcceso(string usuario)
        {
            SqlCommand cmd = new SqlCommand("select acceso_reservado from rol where rol=@rol", S_ConexionBD.getConexion());
            cmd.Parameters.AddWithValue("@rol", usuario);
            acceso = new S_ConsultasGenericas().Consultas_1_Dimension(cmd, null).Contains("S");
        }

        public static bool getAcceso()
        {
            return acceso;
        }
    }
}
