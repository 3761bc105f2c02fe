/*
 * Writes income-tax brackets to the impuesto table. InsertarDatos adds a row, and ModificarDatos
 * changes the rate and deduction of the row whose desde and hasta match. Both methods turn decimal
 * commas into dots and send every value as a string parameter. They show any failure in a message
 * box instead of throwing, and close the connection in finally, so callers only ever see true or
 * false.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using Util;

namespace GestionRemuneraciones
{
    public class Impuesto_BD
    {
        public Boolean InsertarDatos(String desde, String hasta, String tasa, String rebaja)
        {
            Boolean estado = false;

            SqlConnection conexion = null;

            try
            {
                conexion = S_ConexionBD.getConexion();

                conexion.Open();
                // Decimal commas become dots before the values reach SQL Server, e.g. "12,5"
                // becomes "12.5"; the parameters stay strings, so the server does the numeric
                // conversion.
                desde=desde.Replace(",", ".");
                hasta=hasta.Replace(",","."); 
                tasa=tasa.Replace(",", "."); 
                rebaja=rebaja.Replace(",", ".");
                
                SqlCommand comando = new SqlCommand("insert into impuesto(desde,hasta,tasa,rebaja) values(@desde,@hasta,@tasa,@rebaja);", conexion);
                comando.Parameters.AddWithValue("@desde", desde);
                comando.Parameters.AddWithValue("@hasta", hasta);
                comando.Parameters.AddWithValue("@tasa", tasa);
                comando.Parameters.AddWithValue("@rebaja", rebaja);

                comando.ExecuteNonQuery();
                estado = true;
            }
            catch (SqlException ex)
            {
                // Error 2627 is treated as an existing key and gets its own message; any other SQL
                // error shows its number in the title.
                if (ex.Number == 2627)
                    MessageBox.Show("El código ya existe, ingrese uno distinto", "Código Existente", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show("Error al insertar los datos\n" + ex.Message, "Error con la BD,Número:" + ex.Number, MessageBoxButtons.OK, MessageBoxIcon.Error);
                estado = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                estado = false;
            }
            finally
            {
                // This runs on every path, including after either catch; conexion is only null
                // here if getConexion threw.
                if (conexion != null) conexion.Close();
            }


            return estado;
        }

        /// <summary>
        /// desde and hasta act as the key, so they get the same comma-to-dot step as on insert and
        /// are passed in the same form the row was stored with.
        /// </summary>
        public Boolean ModificarDatos(String desde, String hasta, String tasa, String rebaja)
        {
            Boolean estado = false;

            SqlConnection conexion = null;

            try
            {
                conexion = S_ConexionBD.getConexion();

                conexion.Open();
                
                desde=desde.Replace(",", ".");
                hasta=hasta.Replace(",","."); 
                tasa=tasa.Replace(",", "."); 
                rebaja=rebaja.Replace(",", ".");
                
                SqlCommand comando = new SqlCommand("update impuesto set tasa=@tasa, rebaja=@rebaja where desde=@desde and hasta=@hasta", conexion);
                comando.Parameters.AddWithValue("@tasa", tasa);
                comando.Parameters.AddWithValue("@rebaja", rebaja);
                comando.Parameters.AddWithValue("@desde", desde);
                comando.Parameters.AddWithValue("@hasta", hasta);
                
                // The affected-row count is not read, so a desde/hasta pair with no stored row
                // still returns true.
                comando.ExecuteNonQuery();
                estado = true;
            }
            catch (SqlException ex)
            {
                if (ex.Number == 2627)
                    MessageBox.Show("El código ya existe, ingrese uno distinto", "Código Existente", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show("Error al modificar los datos\n" + ex.Message, "Error con la BD,Número:" + ex.Number, MessageBoxButtons.OK, MessageBoxIcon.Error);
                estado = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                estado = false;
            }
            finally
            {
                if (conexion != null) conexion.Close();
            }


            return estado;
        }
    }
}
