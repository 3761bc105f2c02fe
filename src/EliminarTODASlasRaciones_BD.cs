/*
 * Empties two tables in one call: every row of programa_person is deleted, then every row of
 * raciones, over a connection from S_ConexionBD; a failure is reported with message boxes and a
 * false result.
 */
using System.Windows.Forms;
using System;
using System.Data.OleDb;
using System.Data.SqlClient;
using Util;
namespace GestionRemuneraciones
{
    public class EliminarTODASlasRaciones_BD
    {
        public bool EliminarRaciones()
        {
            bool exito = false;
            SqlConnection cn = null;
            try
            {
                cn = S_ConexionBD.getConexion();
                cn.Open();
                SqlCommand orden = new SqlCommand("delete from programa_person", cn);
                orden.ExecuteNonQuery();
                cn.Close();
                cn.Open();
                orden = new SqlCommand("delete from raciones", cn);
                orden.ExecuteNonQuery();
                // Reached only when both deletes ran; if the second one throws, programa_person
                // stays emptied and false is still returned.
                exito = true;
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message);
                MessageBox.Show("Ocurrió un Error al limpiar las raciones,\nintentélo de nuevo más tarde", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                if (cn != null) cn.Close();
            }
            return exito;
        }        
    }
}
