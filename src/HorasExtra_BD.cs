/*
 * Records and removes overtime entries in hora_extra, each identified by employee, month, year,
 * overtime type and hour count. Both methods take a connection from S_ConexionBD, run one
 * parameterized statement and close the connection in finally. Any error is shown in a message box
 * and the method returns false. Every value, cantidad included, is sent as a string or as DBNull,
 * so the server does the conversion to the column types.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using Util;

namespace GestionRemuneraciones
{
    public class HorasExtra_BD
    {
        public bool InsertarDatos(string cod_empleado, string mes,string anio, string tipo,string cantidad)
        {
            bool ejecutado = false;
            SqlConnection conn = null;
            try
            {
                conn = S_ConexionBD.getConexion();
                conn.Open();
                // The mes and anio arguments fill the mes and agno columns; no existing entry is
                // checked for first.
                SqlCommand command = new SqlCommand("insert into hora_extra(cod_empleado,mes,agno,tipo_hora_extra,horas_extras) values(@cod_empleado,@mes,@anio,@tipo,@cantidad);", conn);
                // A null argument is sent as DBNull; the table's column rules decide whether such
                // an insert succeeds.
                command.Parameters.AddWithValue("@cod_empleado", (object)cod_empleado ?? DBNull.Value);
                command.Parameters.AddWithValue("@mes", (object)mes ?? DBNull.Value);
                command.Parameters.AddWithValue("@anio", (object)anio ?? DBNull.Value);
                command.Parameters.AddWithValue("@tipo", (object)tipo ?? DBNull.Value);
                command.Parameters.AddWithValue("@cantidad", (object)cantidad ?? DBNull.Value);
                command.ExecuteNonQuery();
                ejecutado = true;
            }
            catch (SqlException eSql)
            {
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
        /// Only rows equal in all five columns are deleted, so cantidad must match the stored hours
        /// exactly. Under default ANSI_NULLS a null argument gives = NULL, which matches nothing,
        /// and the method still returns true.
        /// </summary>
        public bool EliminarDatos(string cod_empleado, string mes,string anio, string tipo, string cantidad)
        {
            bool ejecutado = false;
            SqlConnection conn = null;
            try
            {
                conn = S_ConexionBD.getConexion();
                conn.Open();
                SqlCommand command = new SqlCommand("delete from hora_extra where cod_empleado=@cod_empleado and mes=@mes and agno=@anio and tipo_hora_extra=@tipo and horas_extras=@cantidad", conn);
                command.Parameters.AddWithValue("@cod_empleado", (object)cod_empleado ?? DBNull.Value);
                command.Parameters.AddWithValue("@mes", (object)mes ?? DBNull.Value);
                command.Parameters.AddWithValue("@anio", (object)anio ?? DBNull.Value);
                command.Parameters.AddWithValue("@tipo", (object)tipo ?? DBNull.Value);
                command.Parameters.AddWithValue("@cantidad", (object)cantidad ?? DBNull.Value);
                command.ExecuteNonQuery();
                ejecutado = true;
            }
            catch (SqlException eSql)
            {
                // 547 is reported as a dependency that prevents deleting this overtime entry;
                // other numbers appear in the title.
                if (eSql.Number==547)
                    MessageBox.Show("No puede eliminar, todavía existe alguna dependencia", "Existe Dependencia con esta Hora Extra", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show("Error al borrar los datos\n" + eSql.Message, "Error con la BD,Número:"+eSql.Number , MessageBoxButtons.OK, MessageBoxIcon.Error);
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
