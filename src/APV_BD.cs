using System;
using System.Windows.Forms;
using System.Data.SqlClient;
using Util;

namespace GestionRemuneraciones
{
    //Permite ingresar y editar los datos de APV
    public class APV_BD
    {
        /*
        Función para insertar los datos de APV
        Retorna true en caso de ingresar sin problemas
        false en caso de que se produzca una falla
        */
        public bool InsertaDatos(string codigo, string nombre, string vigente)
        {
            bool ingresado = false;
            SqlConnection conexion = null;
            try
            {
                //Obtiene la conexion
                conexion = S_ConexionBD.getConexion();
                conexion.Open();
                //Especifica el comando SQL Insert con parámetros
                SqlCommand insercion = new SqlCommand("insert into apv(codigo_apv,nombre,vigente) values(@codigo,@nombre,@vigente);", conexion);
                insercion.Parameters.AddWithValue("@codigo", codigo);
                // The name is stored upper-cased; a null nombre throws here and ends in the
                // general catch, so the user sees a message and false is returned.
                insercion.Parameters.AddWithValue("@nombre", nombre.ToUpper());
                insercion.Parameters.AddWithValue("@vigente", vigente);
                //Ejecuta el comando SQL
                insercion.ExecuteNonQuery();
                // Set only after ExecuteNonQuery returns without throwing; the affected row count
                // is not checked.
                ingresado = true;

            }
            //Error de la base de datos
            catch (SqlException sqlex)
            {
                //Si no se puede ingresar porque ya existe el codigo
                if (sqlex.Number == 2627)
                {
                    //Envia el mensaje
                    MessageBox.Show("El código ya existe, ingrese uno distino", "Código Existente", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                    MessageBox.Show("Error al insertar los datos\n" + sqlex.Message + "\n" + sqlex.LineNumber.ToString(), "Error con la BD", MessageBoxButtons.OK, MessageBoxIcon.Error);


                ingresado = false;
            }
            //Error general
            catch (Exception err)
            {
                // Any non-SQL failure, such as a null argument or an error while opening, lands
                // here and is shown with its raw message.
                MessageBox.Show(err.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ingresado = false;
            }
            finally
            {
                // Runs on every path, including when the SqlException is caught; conexion is
                // still null here when getConexion throws or gives no connection.
                if (conexion != null) conexion.Close();
            }


            return ingresado;

        }
        /*
        Función para modificar los datos de APV
        Retorna true en caso de subir los datos sin problemas
        false en caso de que se produzca una falla
        */
        public bool ModificarDatos(string codigo, string nombre, string vigente)
        {
            bool ingresado = false;
            SqlConnection conexion = null;
            try
            {
                //Obtiene la conexion
                conexion = S_ConexionBD.getConexion();
                conexion.Open();
                //Define el comando SQL Update con parámetros
                SqlCommand insercion = new SqlCommand("update apv set nombre=@nombre, vigente=@vigente where codigo_apv=@codigo;", conexion);
                insercion.Parameters.AddWithValue("@nombre", nombre.ToUpper());
                insercion.Parameters.AddWithValue("@vigente", vigente);
                insercion.Parameters.AddWithValue("@codigo", codigo);
                //Ejecuta el comando SQL
                insercion.ExecuteNonQuery();
                // Also true when no row has this codigo, since an update that matches nothing does
                // not throw and the row count is ignored.
                ingresado = true;

            }
            //Error de la base de datos
            catch (SqlException sqlex)
            {

                // The error number goes into the caption because, unlike the insert, a duplicate
                // or any other SQL error is not told apart here.
                MessageBox.Show("Error al modificar los datos\n" + sqlex.Message, "Error de BD,Numero:" + sqlex.Number, MessageBoxButtons.OK, MessageBoxIcon.Error);
                ingresado = false;
            }
            //Error general
            catch (Exception err)
            {
                MessageBox.Show(err.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                ingresado = false;
            }
            finally
            {
                if (conexion != null) conexion.Close();
            }


            return ingresado;

        }
    }
}
