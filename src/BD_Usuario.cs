/*
 * Changes a login password via its connection string and stamps the running program version on the
 * current user's role row; the password path translates errors into S_Excepcion messages while the
 * version stamp ignores them.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;
using Util;

namespace GestionRemuneraciones
{
    public class BD_Usuario
    {
        public void SetCambiaContrasena(string con_str, Obj_Usuario nueva)
        {
            try
            {
                // Only the new password is read from nueva; the login whose password changes is
                // the one named in con_str.
                SqlConnection.ChangePassword(con_str, nueva.Contrasena);
            }
            catch (SqlException e)
            {
                Console.WriteLine(e.Message);
                // Error numbers map to specific messages; an S_Excepcion thrown here is not caught
                // by the general catch below.
                if (e.Number == 15025)
                    throw new S_Excepcion("E", "Ese nombre de usuario ya existe");
                else if (e.Number == 15118)
                    throw new S_Excepcion("E", "La contraseña es muy simple"
                                                + "\nÉsta debe tener:"
                                                + "\n- 8 carácteres mínimo"
                                                + "\n- No debe ser parecida al nombre de usuario"
                                                + "\n- Debe contener números"
                                                + "\n- Debe contener carácteres alfanuméricos"
                                                + "\n- Debe contener un punto");
                else
                    throw new S_Excepcion("E", "No se puede guardar el nombre de usuario");
            }
            catch (Exception e)
            {
                // Non-SQL failures, such as argument errors raised by ChangePassword, end in a
                // generic message.
                Console.WriteLine(e.Message);
                throw new S_Excepcion("E", "No se puede actualizar/eliminar el nombre de usuario");
            }
            finally
            {

            }
        }

        public void SetVersion()
        {
            SqlConnection con = null;
            try
            {
                con = S_ConexionBD.getConexion();
                con.Open();
                string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;
                cmd.CommandText =" update rol set version=@version where rol=@rol";
                cmd.Parameters.AddWithValue("@version", version);
                // Nombre_Usuario is set by Conectar; while it is null, the comparison with DBNull
                // matches no row under standard null comparison, so nothing is updated.
                cmd.Parameters.AddWithValue("@rol", (object)S_NivelAcceso.Nombre_Usuario ?? DBNull.Value);
                cmd.ExecuteNonQuery();
            }
            catch { }
            finally
            {
                if (con != null)
                    con.Close();
            }
        }
    }
}
