/*
 * Inserts, updates and deletes schedule rows in the horario table. Each method takes a connection
 * from S_ConexionBD, runs one parameterized statement and closes the connection in finally. No
 * error escapes: SQL errors and any other exception are shown in a message box and the method
 * returns false, so callers only need to check the bool. descripcion and horario are stored
 * upper-cased, while the two codes go in unchanged, with null sent as DBNull.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Util;

namespace GestionRemuneraciones
{
    public class Horario_BD
    {
        /// <summary>
        /// ejecutado becomes true only after ExecuteNonQuery returns.
        /// </summary>
        public bool InsertarDatos(string cod_horario, string cod_jornada, string descripcion, string horario)
        {
            bool ejecutado = false;
            // conn starts null and is assigned inside the try, so a failure in getConexion is also
            // shown in a message box, and the finally check then skips Close.
            SqlConnection conn = null;
            try
            {
                conn = S_ConexionBD.getConexion();
                conn.Open();
                SqlCommand command = new SqlCommand("insert into horario(cod_horario,cod_jornada,descripcion,horario) values(@cod_horario,@cod_jornada,@descripcion,@horario);", conn);
                command.Parameters.AddWithValue("@cod_horario", (object)cod_horario ?? DBNull.Value);
                command.Parameters.AddWithValue("@cod_jornada", (object)cod_jornada ?? DBNull.Value);
                // A null descripcion or horario throws on ToUpper, and the general catch reports
                // it.
                command.Parameters.AddWithValue("@descripcion", descripcion.ToUpper());
                command.Parameters.AddWithValue("@horario", horario.ToUpper());
                command.ExecuteNonQuery();
                ejecutado = true;
            }
            catch (SqlException eSql)
            {
                // 2627 is reported to the user as an existing code; for any other error the number
                // appears in the title.
                if (eSql.Number == 2627)
                    MessageBox.Show("El código ya existe, ingrese uno distino", "Codigo Existente", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show("Error al insertar los datos\n" + eSql.Message, "Error con la BD,Numero:"+eSql.Number, MessageBoxButtons.OK, MessageBoxIcon.Error);
                ejecutado = false;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ejecutado = false;
            }
            finally
            {
                if (conn != null) conn.Close();
            }
            return ejecutado;
        }
        /// <summary>
        /// The row is found by cod_horario only, so a code cannot be renamed here; zero matched
        /// rows still returns true.
        /// </summary>
        public bool ModificarDatos(string cod_horario, string cod_jornada, string descripcion, string horario)
        {
            bool ejecutado = false;
            SqlConnection conn = null;
            try
            {
                conn = S_ConexionBD.getConexion();
                conn.Open();
                SqlCommand command = new SqlCommand("update horario set cod_jornada=@cod_jornada, descripcion=@descripcion, horario=@horario"
                    + " where cod_horario=@cod_horario", conn);
                command.Parameters.AddWithValue("@cod_jornada", (object)cod_jornada ?? DBNull.Value);
                command.Parameters.AddWithValue("@descripcion", descripcion.ToUpper());
                command.Parameters.AddWithValue("@horario", horario.ToUpper());
                command.Parameters.AddWithValue("@cod_horario", (object)cod_horario ?? DBNull.Value);
                command.ExecuteNonQuery();
                ejecutado = true;
            }
            catch (SqlException eSql)
            {
                MessageBox.Show("Error al actualizar los datos\n" + eSql.Message, "Error con la BD,Número:" + eSql.Number, MessageBoxButtons.OK, MessageBoxIcon.Error);
                ejecutado = false;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ejecutado = false;
            }
            finally
            {
                if (conn != null) conn.Close();
            }
            return ejecutado;
        }
        /// <summary>
        /// Deletes by cod_horario and returns true even when no row had that code.
        /// </summary>
        public bool EliminarDatos(string cod_horario)
        {
            bool ejecutado = false;
            SqlConnection conn = null;
            try
            {
                conn = S_ConexionBD.getConexion();
                conn.Open();
                SqlCommand command = new SqlCommand("delete from horario where cod_horario=@cod_horario", conn);
                command.Parameters.AddWithValue("@cod_horario", (object)cod_horario ?? DBNull.Value);
                command.ExecuteNonQuery();
                ejecutado = true;
            }
            catch (SqlException eSql)
            {
                // 547 is reported as a remaining dependency on this schedule; the row is not
                // deleted.
                if (eSql.Number == 547)
                    MessageBox.Show("No puede eliminar, todavía existe alguna dependencia", "Existe Dependencia con este Horario", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show("Error al borrar los datos\n" + eSql.Message, "Error con la BD,Número:" + eSql.Number, MessageBoxButtons.OK, MessageBoxIcon.Error);
                ejecutado = false;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ejecutado = false;
            }
            finally
            {
                if (conn != null) conn.Close();
            }
            return ejecutado;
        }
    }
}
