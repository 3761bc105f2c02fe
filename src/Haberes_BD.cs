/*
 * Inserts and updates rows of haber_descto. Failures are shown to the user in a message box and
 * reported by returning false rather than by throwing. Each method takes a connection from
 * S_ConexionBD, opens it, runs one parameterized statement and closes it in finally. The text
 * flags are upper-cased before saving, while codigo and proporcional pass through unchanged, with
 * null sent as DBNull.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using Util;

namespace GestionRemuneraciones
{
    public class Haberes_BD
    {
        public Haberes_BD() { }
        /// <summary>
        /// New rows always get interno = 'N'; callers cannot set that column. true is returned only
        /// when ExecuteNonQuery completes.
        /// </summary>
        public bool InsertarDatos(string codigo, string descripcion, string vigencia, string tipo, string imponible, string tributable, string proporcional)
        {
            bool ejecutado = true;
            // The connection is obtained before the try, so a failure in getConexion propagates
            // instead of being shown in a message box.
            SqlConnection conn = S_ConexionBD.getConexion();
            try
            {
                conn.Open();
                SqlCommand command = new SqlCommand("insert into haber_descto(cod_haber,descripcion, vigencia, tipo, imponible, tributable, interno,proporcional) values(@codigo,@descripcion," +
                                                        "@vigencia,@tipo,@imponible,@tributable,'N',@proporcional);", conn);
                command.Parameters.AddWithValue("@codigo", (object)codigo ?? DBNull.Value);
                // descripcion, vigencia, tipo, imponible and tributable must not be null: ToUpper
                // on null throws NullReferenceException, which the general catch shows as a
                // message.
                command.Parameters.AddWithValue("@descripcion", descripcion.ToUpper());
                command.Parameters.AddWithValue("@vigencia", vigencia.ToUpper());
                command.Parameters.AddWithValue("@tipo", tipo.ToUpper());
                command.Parameters.AddWithValue("@imponible", imponible.ToUpper());
                command.Parameters.AddWithValue("@tributable", tributable.ToUpper());
                command.Parameters.AddWithValue("@proporcional", (object)proporcional ?? DBNull.Value);
                command.ExecuteNonQuery();
                ejecutado = true;             
            }
            catch (SqlException eSql)
            {
                // 2627 is the error the code reports as a code already in use; any other SQL error
                // shows the server's message.
                if (eSql.Number==2627)
                    MessageBox.Show("El código ya existe, ingrese uno distino", "Código Existente", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show("Error al insertar los datos\n" + eSql.Message, "Error con la BD", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ejecutado = false;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ejecutado = false;
            }
            finally
            {
                // Close runs on every path, including after a failed Open.
                if (conn != null) conn.Close();
            }
            return ejecutado;
        }
        /// <summary>
        /// Rewrites every editable column of the row whose cod_haber equals codigo; cod_haber and
        /// interno stay unchanged. If no row matches, zero rows are affected and the method still
        /// returns true.
        /// </summary>
        public bool ModificarDatos(string codigo, string descripcion, string vigencia, string tipo,string imponible, string tributable, string proporcional)
        {
            bool ejecutado = true;
            SqlConnection conn = S_ConexionBD.getConexion();
            try
            {
                conn.Open();
                SqlCommand command = new SqlCommand("update haber_descto set descripcion=@descripcion, vigencia=@vigencia, tipo=@tipo, imponible=@imponible, tributable=@tributable, proporcional=@proporcional where cod_haber=@codigo;", conn);
                command.Parameters.AddWithValue("@descripcion", descripcion.ToUpper());
                command.Parameters.AddWithValue("@vigencia", vigencia.ToUpper());
                command.Parameters.AddWithValue("@tipo", tipo.ToUpper());
                command.Parameters.AddWithValue("@imponible", imponible.ToUpper());
                command.Parameters.AddWithValue("@tributable", tributable.ToUpper());
                command.Parameters.AddWithValue("@proporcional", (object)proporcional ?? DBNull.Value);
                command.Parameters.AddWithValue("@codigo", (object)codigo ?? DBNull.Value);
                command.ExecuteNonQuery();
                ejecutado = true;
            }
            catch (SqlException eSql)
            {
                // No SQL error number is handled specially here; the number is only shown in the
                // title.
                MessageBox.Show("Error al actualizar los datos\n" + eSql.Message, "Error con la BD, Numero:"+eSql.Number, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
