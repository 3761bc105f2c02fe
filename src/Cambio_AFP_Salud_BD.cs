/*
 * Reassigns all employees from one pension fund or health institution to another by name: each
 * name is resolved to its code by a lookup, then one update rewrites the code on matching person
 * rows. Failures show a message box and return false.
 */
using System;
using System.Linq;
using Util;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace GestionRemuneraciones
{
    public class Cambio_AFP_Salud_BD
    {
        public bool cambiarAFP(string afp_antigua, string afp_nueva, bool afc_tambien)
        {
            Boolean cambio = false;
            SqlConnection con = null;
            try
            {
                // Single quotes are doubled so a name containing an apostrophe stays one string
                // literal; with no wildcard the like acts as an equality test for ordinary names,
                // and if several rows match only the first code is used.
                string cod_afp_antigua = Consultas_Genericas_BD.Consultas_1_Dimension("select cod_afp from afp where nombre like'"
                    + afp_antigua.Replace("'", "''") + "'").ToArray().GetValue(0).ToString();
                // If a name has no match the lookup yields nothing, GetValue(0) throws and the
                // catch reports the failure before any update runs.
                string cod_afp_nueva = Consultas_Genericas_BD.Consultas_1_Dimension("select cod_afp from afp where nombre like'"
                    + afp_nueva.Replace("'", "''") + "'").ToArray().GetValue(0).ToString();
                string cod_afc = "";
                // When afc_tambien is true, cod_afc is set to the new fund code in the same
                // statement.
                if (afc_tambien) cod_afc = ", cod_afc=@nueva";
                con = S_ConexionBD.getConexion();
                con.Open();
                SqlCommand cmd = new SqlCommand("update person set cod_afp=@nueva" + cod_afc + " where cod_afp=@antigua", con);
                cmd.Parameters.AddWithValue("@nueva", cod_afp_nueva);
                cmd.Parameters.AddWithValue("@antigua", cod_afp_antigua);
                cmd.ExecuteNonQuery();
                // True is returned even when no person row had the old code.
                cambio = true;
            }
            catch
            {
                MessageBox.Show("No se puede cambiar de AFP", "Error al cambiar de AFP", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (con != null)
                    con.Close();
            }
            return cambio;
        }
        
        public bool cambiarSalud(string salud_antigua, string salud_nueva)
        {
            Boolean cambio = false;
            SqlConnection con = null;
            try
            {
                // Same lookup and failure path as cambiarAFP, without the cod_afc option.
                string cod_salud_antigua = Consultas_Genericas_BD.Consultas_1_Dimension("select cod_salud from salud where nombre like'"
                    + salud_antigua.Replace("'", "''") + "'").ToArray().GetValue(0).ToString();
                string cod_salud_nueva = Consultas_Genericas_BD.Consultas_1_Dimension("select cod_salud from salud where nombre like'"
                    + salud_nueva.Replace("'", "''") + "'").ToArray().GetValue(0).ToString();
                con = S_ConexionBD.getConexion();
                con.Open();
                SqlCommand cmd = new SqlCommand("update person set cod_salud=@nueva where cod_salud=@antigua", con);
                cmd.Parameters.AddWithValue("@nueva", cod_salud_nueva);
                cmd.Parameters.AddWithValue("@antigua", cod_salud_antigua);
                cmd.ExecuteNonQuery();
                cambio = true;
            }
            catch
            {
                MessageBox.Show("No se puede cambiar de Insitutción de Salud", "Error al cambiar de Institución de Salud", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (con != null)
                    con.Close();
            }
            return cambio;
        }
    }
}
