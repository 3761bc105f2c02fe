/*
 * Renames or deletes an employee code in the person table, returning true when the statement ran
 * and false after showing an error box. Error number 547 gets a dependency message telling the
 * user to remove the month's movements first; any other failure gets a generic one.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace GestionRemuneraciones
{
    public class Cambio_Codigo_BD
    {
        public bool CambiarCodigo(string codigo_antiguo,string codigo_nuevo)
        {
            bool cambio = false;
            SqlConnection con = null;
            try
            {
                con = Util.S_ConexionBD.getConexion();
                con.Open();
                SqlCommand cmd = new SqlCommand("update person set cod_empleado=@nuevo where cod_empleado=@antiguo", con);
                // Null codes are sent as DBNull; with standard null comparison a null old code
                // matches no row.
                cmd.Parameters.AddWithValue("@nuevo", (object)codigo_nuevo ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@antiguo", (object)codigo_antiguo ?? DBNull.Value);
                cmd.ExecuteNonQuery();
                // True only means the update ran, not that a row changed; zero matches also return
                // true.
                cambio = true;
            }
            catch (SqlException x)
            {
                // The dependency message is chosen by error number alone; other SQL errors and
                // non-SQL exceptions both end in the generic box.
                if(x.Number==547)
                MessageBox.Show("Existe dependencia con el código de este empleado\n"+
                    "Intente eliminar los movimientos del mes antes de cambiar el código","Error de Dependencia", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                MessageBox.Show("Ocurrió un Error al cambiar el código","Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch{
                // A null connection from getConexion fails at Open and lands here.
                MessageBox.Show("Ocurrió un Error al cambiar el código", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (con != null)
                    con.Close();
            }
            return cambio;
        }

        public bool EliminarCodigo(string cod_empleado)
        {
            bool cambio = false;
            SqlConnection con = null;
            try
            {
                con = Util.S_ConexionBD.getConexion();
                con.Open();
                // Deletes every person row with this code; the same error handling as
                // CambiarCodigo follows.
                SqlCommand cmd = new SqlCommand("delete from person where cod_empleado=@codigo", con);
                cmd.Parameters.AddWithValue("@codigo", (object)cod_empleado ?? DBNull.Value);
                cmd.ExecuteNonQuery();
                cambio = true;
            }
            catch (SqlException x)
            {
                if (x.Number == 547)
                    MessageBox.Show("Existe dependencia con el código de este empleado\n" +
                        "Intente eliminar los movimientos del mes antes de cambiar el código", "Error de Dependencia",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show("Ocurrió un Error al eliminar el código", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch
            {
                MessageBox.Show("Ocurrió un Error al eliminar el código", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Closes only if a connection was obtained, whatever the outcome.
                if (con != null)
                    con.Close();
            }
            return cambio;
        }
    }
}
