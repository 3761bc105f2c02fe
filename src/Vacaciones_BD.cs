/*
 * Inserts and deletes vacation rows in the vacaciones table using parameterized commands. Each
 * method gets its own connection from S_ConexionBD.getConexion() and opens it. Errors are not
 * rethrown: they are shown in a message box, and the method returns false. True means only that
 * the command ran without an exception.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;
using Util;

namespace GestionRemuneraciones
{
    public class Vacaciones_BD
    {
        public bool InsertarDatos(string cod_empleado, string inicio, string termino, string dias, string periodo)
        {
            bool ejecutado = false;
            try
            {
                // The using block disposes the connection, which also closes it when an exception
                // skips the explicit Close.
                using (SqlConnection sqlConnection = S_ConexionBD.getConexion())
                {
                    sqlConnection.Open();
                    SqlCommand sqlCommand = new SqlCommand("insert into vacaciones(cod_empleado,fecha_inicio,fecha_fin,dias,periodo_agno) " +
                        "values(@cod_empleado,@inicio,@termino,@dias,@periodo);", sqlConnection);
                    // A null argument is sent as DBNull, so the column receives SQL NULL. Every
                    // other value is passed as a string.
                    sqlCommand.Parameters.AddWithValue("@cod_empleado", (object)cod_empleado ?? DBNull.Value);
                    sqlCommand.Parameters.AddWithValue("@inicio", (object)inicio ?? DBNull.Value);
                    sqlCommand.Parameters.AddWithValue("@termino", (object)termino ?? DBNull.Value);
                    sqlCommand.Parameters.AddWithValue("@dias", (object)dias ?? DBNull.Value);
                    sqlCommand.Parameters.AddWithValue("@periodo", (object)periodo ?? DBNull.Value);
                    sqlCommand.ExecuteNonQuery();
                    sqlConnection.Close();
                    ejecutado = true;
                }
            }
            catch (SqlException ex)
            {
                // SQL Server error 2627 is a primary key or unique constraint violation, for
                // example inserting the same key twice. It gets its own message; other SQL errors
                // show their number in the title.
                if (ex.Number == 2627)
                    MessageBox.Show("El código ya existe, ingrese uno distinto", "Código Existente", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                else
                    MessageBox.Show("Error al insertar los datos\n" + ex.Message, "Error con la BD,Número:" + ex.Number.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                ejecutado = false;
            }
            catch (Exception ex)
            {
                // Any non-SQL exception shows its message and also makes the method return false.
                MessageBox.Show(ex.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                ejecutado = false;
            }
            return ejecutado;
        }
        public bool EliminarDatos(string cod_empleado, string inicio, string termino, string dias, string periodo)
        {
            bool ejecutado = false;
            try
            {
                using (SqlConnection sqlConnection = S_ConexionBD.getConexion())

                {
                    sqlConnection.Open();
                    // A row is deleted only when all five columns equal the arguments. Under
                    // standard ANSI_NULLS behaviour, a null argument compared with = matches no
                    // row.
                    SqlCommand sqlCommand = new SqlCommand("delete from vacaciones where cod_empleado=@cod_empleado and fecha_inicio=@inicio" +
                        " and fecha_fin=@termino and dias=@dias and periodo_agno=@periodo ;", sqlConnection);
                    sqlCommand.Parameters.AddWithValue("@cod_empleado", (object)cod_empleado ?? DBNull.Value);
                    sqlCommand.Parameters.AddWithValue("@inicio", (object)inicio ?? DBNull.Value);
                    sqlCommand.Parameters.AddWithValue("@termino", (object)termino ?? DBNull.Value);
                    sqlCommand.Parameters.AddWithValue("@dias", (object)dias ?? DBNull.Value);
                    sqlCommand.Parameters.AddWithValue("@periodo", (object)periodo ?? DBNull.Value);
                    // The affected-row count is not read, so the method returns true even when no
                    // row matched.
                    sqlCommand.ExecuteNonQuery();
                    sqlConnection.Close();
                    ejecutado = true;
                }
            }
            catch (SqlException ex)
            {
                MessageBox.Show("Error al borrar los datos\n" + ex.Message, "Error con la BD,Número:" + ex.Number.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                ejecutado = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                ejecutado = false;
            }
            return ejecutado;
        }
    }
}
