/*
 * Adds and removes rows in the programa_person table, which link an employee, a workplace code and
 * a program, and reports failures to the user through message boxes rather than exceptions. Each
 * method gets a connection from Util.S_ConexionBD, opens it, runs one parameterized statement, and
 * closes it in finally. Each returns true only if the statement ran without throwing.
 */
using System.Data.SqlClient;
using System.Windows.Forms;

namespace GestionRemuneraciones
{
    class Programa_raciones_person_BD
    {
        public bool InsertarDatos(string cod_empleado,string cod_rbd,string programa,string fecha)
        {
            // Stays false unless ExecuteNonQuery completes, so any caught failure returns false.
            bool vinculo = false;
            SqlConnection conBD = null;
            try
            {
                conBD = Util.S_ConexionBD.getConexion();
                conBD.Open();
                SqlCommand cmd = new SqlCommand("insert into programa_person(cod_empleado,programa,cod_lugar_trabajo,fecha_ingreso) " +
                    "values(@cod_empleado,@programa,@cod_rbd,@fecha)",
                    conBD);
                cmd.Parameters.AddWithValue("@cod_empleado", cod_empleado);
                // The program name is stored in upper case; the other values are passed as given.
                cmd.Parameters.AddWithValue("@programa", programa.ToUpper());
                cmd.Parameters.AddWithValue("@cod_rbd", cod_rbd);
                cmd.Parameters.AddWithValue("@fecha", fecha);
                cmd.ExecuteNonQuery();
                vinculo = true;
            }
            catch (SqlException ex)
            {
                // SQL Server error 2627 is a unique or primary key violation, meaning a row with
                // the same key already exists. That case gets its own message; every other
                // SqlException gets the generic one.
                if (ex.Number == 2627)
                {
                    MessageBox.Show("Este empleado ya tiene ese programa asignado", "Programa ya se encuentra asignado",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("No se pudo ingresar el programa del empleado", "Error al guardar los datos",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            catch
            {
                MessageBox.Show("No se pudo ingresar el programa del empleado", "Error al guardar los datos",
                   MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally { if (conBD != null) conBD.Close(); }
            // Callers learn about failure only through this flag, since every exception is caught
            // above.
            return vinculo;
        }

        public bool EliminarDatos(string cod_empleado, string cod_rbd, string programa)
        {
            bool elimino = false;
            SqlConnection conBD = null;
            try
            {
                conBD = Util.S_ConexionBD.getConexion();
                conBD.Open();
                SqlCommand cmd = new SqlCommand("delete from programa_person " +
                    "where cod_empleado=@cod_empleado and " +
                    "cod_lugar_trabajo=@cod_rbd and "+
                    "programa=@programa",
                    conBD);
                cmd.Parameters.AddWithValue("@cod_empleado", cod_empleado);
                cmd.Parameters.AddWithValue("@cod_rbd", cod_rbd);
                cmd.Parameters.AddWithValue("@programa", programa);
                // The affected-row count is not checked, so a delete that matches no row still
                // returns true.
                cmd.ExecuteNonQuery();
                elimino = true;
            }
            catch
            {
                MessageBox.Show("Ocurrió un error no se puede eliminar el programa del empleado", "Error al eliminar los datos",
                  MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally { if (conBD != null) conBD.Close(); }
            return elimino;
        }
    }
}
