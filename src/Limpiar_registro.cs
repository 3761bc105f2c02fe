/*
 * Empties the activity log table registro, either automatically when it grows past a row limit or
 * on request with an optional filter. limpiarAutomaticamente checks access, counts the rows and
 * deletes them all above 100000, ignoring any error. limpiarRegistro deletes every row, or those
 * matched by a clause the caller supplies, and returns whether the delete ran.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Windows.Forms;
using Util;

namespace GestionRemuneraciones
{
    public class Limpiar_registro
    {
        public void limpiarAutomaticamente()
        {
            // Nothing happens unless Acceso_Reservado.getAcceso() returns true.
            if (Acceso_Reservado.getAcceso())
            {
                SqlConnection conexion=null;
                int filas = 0;

                try
                {
                    // count(responsable) counts only rows whose responsable is not null, and the
                    // first value of the result is parsed; an empty result or non-numeric text
                    // throws and is ignored by the empty catch.
                    filas = int.Parse(Consultas_Genericas_BD.Consultas_1_Dimension("select count(responsable) from registro").ToArray().GetValue(0).ToString());

                    // The limit is strict: 100000 counted rows are kept, while 100001 trigger a
                    // delete of the whole table.
                    if (filas > 100000)
                    {
                        conexion = S_ConexionBD.getConexion();

                        conexion.Open();

                        SqlCommand comando = new SqlCommand("delete from registro", conexion);

                        comando.ExecuteNonQuery();
                        MessageBox.Show("El registro de actividades se ha limpiado automáticamente", "Registro Limpiado", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
                catch
                {

                }
                finally
                {
                    if (conexion != null) conexion.Close();
                }
            }
        }

        public Boolean limpiarRegistro(Boolean todo, String where)
        {
            Boolean estado = false;

            SqlConnection conexion = null; ;

             
            if (todo)
            {
                try
                {
                    conexion = S_ConexionBD.getConexion();

                    conexion.Open();

                    SqlCommand comando = new SqlCommand("delete from registro", conexion);

                    comando.ExecuteNonQuery();
                    // true only means the delete ran; the number of rows removed is not checked.
                    estado = true;
                }
                catch
                {
                    estado = false;
                    MessageBox.Show("Ocurrió un error al limpiar el registro", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    if (conexion != null) conexion.Close();
                }
            }
            else
            {
                try
                {
                    conexion = S_ConexionBD.getConexion();

                    conexion.Open();

                    SqlCommand comando = new SqlCommand("delete from registro " + where, conexion);

                    comando.ExecuteNonQuery();
                    estado = true;
                }
                catch
                {
                    estado = false;
                    MessageBox.Show("Ocurrió un error al limpiar el registro", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                }
                finally
                {
                    if (conexion != null) conexion.Close();
                }
                
            }

            return estado;
        }
    }
}
