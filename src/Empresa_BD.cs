/*
 * Inserts, updates, deletes and reads rows of the empresa table through SQL Server commands. Each
 * method takes a connection from S_ConexionBD, opens it, runs one parameterized command and closes
 * it in finally, so the methods share no state and need no call order. Failures do not propagate:
 * the three write methods show a message box and return false, and getLogo returns null.
 * getNombresEmpresas hands its query to S_ConsultasGenericas instead of running a command itself.
 */
using System.Windows.Forms;
using System;
using System.Collections;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data;
using Util;
namespace GestionRemuneraciones
{
    public class Empresa_BD
    {
        public Empresa_BD()
        {
        }

        /// <summary>
        /// Name, address and other text fields are stored upper-cased, while codes, RUT numbers,
        /// phones, fax and gratificacion_garantizada go in as given. Returns true only if
        /// ExecuteNonQuery completes without throwing.
        /// </summary>
        public bool InsertarDatos(string cod_empresa, string razon_social, string nombre_fantasia, string rut_empresa,
            string dv_empresa, string direccion_emp, string rut_repr_legal, string dv_repr_legal, string nombre_repr_legal,
            string giro, string telefono1, string telefono2, string fax, string casilla, string cod_actividad, byte[] logo
            , string gratificacion_garantizada)
        {
            bool exito = true;
            SqlConnection cn = null;
            if (cod_actividad.Equals("")) cod_actividad = "null";
            try
            {
                string condicion_logo = "";
                // With no logo, the SQL keyword null is spliced into the values list in place of a
                // parameter, e.g. "...,@cod_actividad,null,@gratificacion_garantizada". @Logo
                // therefore exists only when the placeholder is present.
                if (logo != null) condicion_logo = "@Logo";
                else condicion_logo = "null";
                cn = S_ConexionBD.getConexion();
                cn.Open();
                SqlCommand orden = new SqlCommand("insert into empresa(cod_empresa,razon_social,nombre_fantasia,rut_empresa,dv_empresa,direccion,"
                    + "rut_representante_legal,dv_representante_legal,nombre_representante_leg,giro,telefono1_emp,telefono2_emp,fax_empresa,casilla,"
                    + "cod_actividad_economica,logo,gratificacion_garantizada)"
                    + "values(@cod_empresa,@razon_social,@nombre_fantasia,@rut_empresa,@dv_empresa," +
                    "@direccion,@rut_repr_legal,@dv_repr_legal,@nombre_repr_legal,@giro," +
                    "@telefono1,@telefono2,@fax,@casilla,@cod_actividad," + condicion_logo + ",@gratificacion_garantizada);", cn);
                orden.Parameters.AddWithValue("@cod_empresa", cod_empresa);
                orden.Parameters.AddWithValue("@razon_social", razon_social.ToUpper());
                orden.Parameters.AddWithValue("@nombre_fantasia", nombre_fantasia.ToUpper());
                orden.Parameters.AddWithValue("@rut_empresa", rut_empresa);
                orden.Parameters.AddWithValue("@dv_empresa", dv_empresa.ToUpper());
                orden.Parameters.AddWithValue("@direccion", direccion_emp.ToUpper());
                orden.Parameters.AddWithValue("@rut_repr_legal", rut_repr_legal);
                orden.Parameters.AddWithValue("@dv_repr_legal", dv_repr_legal.ToUpper());
                orden.Parameters.AddWithValue("@nombre_repr_legal", nombre_repr_legal.ToUpper());
                orden.Parameters.AddWithValue("@giro", giro.ToUpper());
                orden.Parameters.AddWithValue("@telefono1", telefono1);
                orden.Parameters.AddWithValue("@telefono2", telefono2);
                orden.Parameters.AddWithValue("@fax", fax);
                orden.Parameters.AddWithValue("@casilla", casilla.ToUpper());
                orden.Parameters.AddWithValue("@cod_actividad", cod_actividad.Equals("null") ? (object)DBNull.Value : cod_actividad);
                orden.Parameters.AddWithValue("@gratificacion_garantizada", gratificacion_garantizada);
                // Added only when @Logo appears in the SQL text. The parameter type is set to
                // SqlDbType.Image instead of being inferred by AddWithValue.
                if (condicion_logo.Equals("@Logo")) orden.Parameters.Add(new SqlParameter("@Logo", SqlDbType.Image)).Value = logo;
                orden.ExecuteNonQuery();
                exito = true;

            }
            catch (SqlException se)
            {
                // In SQL Server, 2627 is a unique or primary key violation, so here it is read as
                // a cod_empresa that already exists. Every other SQL error shows its message and
                // line number.
                if(se.Number==2627)
                    MessageBox.Show("El código ya existe, ingrese uno distino", "Código Existente", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show("Error al insertar los datos\n" + se.Message+"\n"+se.LineNumber,"Error con la BD", MessageBoxButtons.OK, MessageBoxIcon.Error);
                exito = false;
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                exito = false;
            }
            finally
            {
                if (cn != null) cn.Close();
            }
            return exito;
        }

        /// <summary>
        /// Runs the same steps as InsertarDatos but updates the row whose cod_empresa matches, so
        /// the code itself is never changed. Because a null logo writes SQL null into the logo
        /// column, any stored logo is cleared unless the caller passes it back in.
        /// </summary>
        public bool ModificarDatos(string cod_empresa, string razon_social, string nombre_fantasia, string rut_empresa,
            string dv_empresa, string direccion_emp, string rut_repr_legal, string dv_repr_legal, string nombre_repr_legal,
            string giro, string telefono1, string telefono2, string fax, string casilla, string cod_actividad, byte[] logo
            , string gratificacion_garantizada)
        {
            bool exito = true;
            SqlConnection cn = null;
            if (cod_actividad.Equals("")) cod_actividad = "null";
            try
            {
                string condicion_logo = "";
                if (logo != null) condicion_logo = "@Logo";
                else condicion_logo = "null";
                cn = S_ConexionBD.getConexion();
                cn.Open();
                // The affected-row count is not checked, so an unknown cod_empresa updates nothing
                // and still returns true.
                SqlCommand orden = new SqlCommand("update empresa set razon_social=@razon_social, nombre_fantasia=@nombre_fantasia, "
                    + "rut_empresa=@rut_empresa, dv_empresa=@dv_empresa, direccion=@direccion, rut_representante_legal=@rut_repr_legal, "
                    + "dv_representante_legal=@dv_repr_legal, nombre_representante_leg=@nombre_repr_legal, giro=@giro, telefono1_emp=@telefono1, "
                    + "telefono2_emp=@telefono2, cod_actividad_economica=@cod_actividad, fax_empresa=@fax, "
                    + "casilla=@casilla,logo=" + condicion_logo + ", gratificacion_garantizada=@gratificacion_garantizada "
                    + "where cod_empresa=@cod_empresa;", cn);
                orden.Parameters.AddWithValue("@cod_empresa", cod_empresa);
                orden.Parameters.AddWithValue("@razon_social", razon_social.ToUpper());
                orden.Parameters.AddWithValue("@nombre_fantasia", nombre_fantasia.ToUpper());
                orden.Parameters.AddWithValue("@rut_empresa", rut_empresa);
                orden.Parameters.AddWithValue("@dv_empresa", dv_empresa.ToUpper());
                orden.Parameters.AddWithValue("@direccion", direccion_emp.ToUpper());
                orden.Parameters.AddWithValue("@rut_repr_legal", rut_repr_legal);
                orden.Parameters.AddWithValue("@dv_repr_legal", dv_repr_legal.ToUpper());
                orden.Parameters.AddWithValue("@nombre_repr_legal", nombre_repr_legal.ToUpper());
                orden.Parameters.AddWithValue("@giro", giro.ToUpper());
                orden.Parameters.AddWithValue("@telefono1", telefono1);
                orden.Parameters.AddWithValue("@telefono2", telefono2);
                orden.Parameters.AddWithValue("@fax", fax);
                orden.Parameters.AddWithValue("@casilla", casilla.ToUpper());
                orden.Parameters.AddWithValue("@cod_actividad", cod_actividad.Equals("null") ? (object)DBNull.Value : cod_actividad);
                orden.Parameters.AddWithValue("@gratificacion_garantizada", gratificacion_garantizada);
                if (condicion_logo.Equals("@Logo")) orden.Parameters.Add(new SqlParameter("@Logo", SqlDbType.Image)).Value = logo;
                orden.ExecuteNonQuery();
                exito = true;

            }
            catch (SqlException se)
            {
                // The SQL Server error number goes in the caption, since no number is given a
                // specific message here.
                MessageBox.Show("Error al modificar los datos\n" + se.Message, "Error de BD,Numero:" + se.Number.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                exito = false;
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                exito = false;
            }
            finally
            {
                if (cn != null) cn.Close();
            }
            return exito;
        }

        /// <summary>
        /// Deletes the single empresa row keyed by cod_empresa. If no row matches, nothing is
        /// deleted and the method still returns true.
        /// </summary>
        public bool EliminarDatos(string cod_empresa)
        {
            bool exito = true;
            SqlConnection cn = null;
            try
            {
                cn = S_ConexionBD.getConexion();
                cn.Open();
                SqlCommand orden = new SqlCommand("delete from empresa where cod_empresa=@cod_empresa;", cn);
                orden.Parameters.AddWithValue("@cod_empresa", cod_empresa);
                orden.ExecuteNonQuery();
                exito = true;
            }
            catch (SqlException e)
            {
                // In SQL Server, 547 is a constraint conflict. Here it means other rows still
                // reference this empresa, so the delete is refused and the user is told to change
                // those rows first.
                if (e.Number == 547)
                    MessageBox.Show("No puede eliminar, todavía existen registros que ocupan esta Empresa\nCambie los registros que hacen referencia a esta empresa", "Existen registros con esta Empresa",
                       MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show("Error al borrar los datos\n" + e.Message, "Error con la BD,Numero:" + e.Number.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                exito = false;
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                exito = false;
            }
            finally
            {
                if (cn != null) cn.Close();
            }
            return exito;
        }

        /// <summary>
        /// Returns the stored logo bytes, or null in three cases. ExecuteScalar yields null when no
        /// row matches. A DBNull logo makes the cast throw. The empty catch swallows that and any
        /// other error.
        /// </summary>
        public byte[] getLogo(string cod_empresa)
        {
            byte[] r = null;
            SqlConnection cn = null;
            try
            {
                cn = S_ConexionBD.getConexion();
                cn.Open();
                SqlCommand com = new SqlCommand("select logo from empresa where cod_empresa=@cod_empresa", cn);
                com.Parameters.AddWithValue("@cod_empresa", cod_empresa);
                // The cast succeeds only for a byte array or a null reference; any other column
                // value throws and is caught below.
                r = (byte[]) com.ExecuteScalar();
            }
            catch { 
            }
            finally {
                if (cn != null) cn.Close();
            }
            return r;
        }

        /// <summary>
        /// Reads Nombre_fantasia from every Empresa row in no set order, and returns whatever
        /// S_ConsultasGenericas.Consultas_1_Dimension builds from it. The connection is passed in
        /// unopened, and opening or closing it is left to that class.
        /// </summary>
        public ArrayList getNombresEmpresas()
        {
            S_ConsultasGenericas cg = new S_ConsultasGenericas();
            return cg.Consultas_1_Dimension(S_ConexionBD.getConexion(), "select Nombre_fantasia from Empresa");
        }       
    }
}
