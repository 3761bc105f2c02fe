/*
 * Reads and saves health-institution records. GetSalud forwards searches of getSalud, keyed on
 * Código Salud, to ConsultaBD.BuscarCualquierColumna and names the Vigente column only when asked.
 * SetSalud opens its own connection, runs the setSalud stored procedure inside a transaction and
 * always closes the connection. Failures are rethrown as an Exception with a Spanish message for
 * the user and the original error as InnerException.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

using Util;

namespace GestionRemuneraciones
{
    public class BD_Salud
    {
        internal DataTable GetSalud(string filtroValor, string columna, string filtroAdicional, string orderBy, bool vigente, bool primero200)
        {
            string columnaVigente = string.Empty;

            // When vigente is false, an empty string is sent in place of a column name.
            if (vigente)
                columnaVigente = "Vigente";

            // Column precedes value in this call, the reverse of GetSalud's parameter order.
            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, columnaVigente, filtroAdicional, orderBy, "getSalud", "Código Salud", primero200, S_ConexionBD.getConexion());


        }

        /// <summary>
        /// Saves one institution by sending its code, name, abbreviation and validity flag to
        /// setSalud, and commits only if the procedure raised no error.
        /// </summary>
        internal void SetSalud(Obj_Salud oSa)
        {
            SqlConnection con = null; SqlTransaction trans = null;

            try
            {


                con = S_ConexionBD.getConexion();
                con.Open();
                // The command below is enlisted in this transaction; SqlClient rejects commands on
                // a connection with a pending transaction unless they are.
                trans = con.BeginTransaction();

                //parÃ¡metros
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;
                cmd.Transaction = trans;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "setSalud";
                cmd.Parameters.Add("@cod_salud", System.Data.SqlDbType.Decimal).Value = oSa.CodSalud;
                cmd.Parameters.Add("@nombre", System.Data.SqlDbType.VarChar).Value = oSa.NombreSalud;
                cmd.Parameters.Add("@abrev", System.Data.SqlDbType.VarChar).Value = oSa.Abreviacion;
                cmd.Parameters.Add("@vigente", System.Data.SqlDbType.Bit).Value = oSa.Vigente;

                cmd.ExecuteNonQuery();
                trans.Commit();

            }

            catch (SqlException ex)
            {
                // If opening the connection failed, trans is still null; the empty catch swallows
                // the resulting Rollback error so that the original failure is what gets wrapped.
                try { trans.Rollback(); }
                catch { }; //Rollback routine
                Console.WriteLine(ex.Message);

                // 2627 is reported as an existing institution, 50000 forwards the server's own
                // message text, and other SQL errors get the generic save message.
                if (ex.Number == 2627)
                    throw new Exception("La inst. de salud ya existe!", ex);
                else if (ex.Number == 50000)
                    throw new Exception(ex.Message, ex);
                else
                    throw new Exception("Error al guardar la inst. de salud", ex);




            }

            catch (Exception ex)
            {
                try { trans.Rollback(); }
                catch { }; //Rollback routine
                Console.WriteLine(ex.Message);

                // Only non-SQL failures reach here, since an exception thrown in the SqlException
                // handler is not caught by this sibling handler.
                throw new Exception("Error al guardar la inst. de salud", ex);



            }

            finally
            {
                // Closes the connection on every path; con is null only if getConexion threw.
                if (con != null)
                    con.Close();

            }

        }




       
    }
}
