/*
 * Reads and saves bank records. GetBancos hands searches of getBancos to
 * ConsultaBD.BuscarCualquierColumna and names the Vigente column only when asked. SetBanco opens
 * its own connection, runs the setBanco stored procedure inside a transaction and closes the
 * connection afterwards. Any failure reaches the caller as an Exception with a Spanish message and
 * the original error as InnerException.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

using Util;

namespace GestionRemuneraciones
{
    public class BD_Banco
    {
        internal DataTable GetBancos(string filtroValor, string columna, string filtroAdicional, string orderBy, bool vigente, bool primero200)
        {
            string columnaVigente = string.Empty;

            if (vigente)
                columnaVigente = "Vigente";

            // Column precedes value in this call, and Código Banco is given as the key column.
            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, columnaVigente,filtroAdicional, orderBy, "getBancos", "Código Banco", primero200, S_ConexionBD.getConexion());


        }

        /// <summary>
        /// Saves one bank by sending its code, description and validity flag to setBanco, and
        /// commits only after the procedure returns without error.
        /// </summary>
        internal void SetBanco(Obj_Banco oBan)
        {
            SqlConnection con = null; SqlTransaction trans = null;

            try
            {
                

                con = S_ConexionBD.getConexion();
                con.Open();
                // The command below must be enlisted in this transaction, or SqlClient refuses to
                // execute it on a connection that has a pending transaction.
                trans = con.BeginTransaction();

                //parÃ¡metros
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;
                cmd.Transaction = trans;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "setBanco";
                cmd.Parameters.Add("@cod_banco", System.Data.SqlDbType.Decimal).Value = oBan.CodBanco;
                cmd.Parameters.Add("@descripcion_banco", System.Data.SqlDbType.VarChar).Value = oBan.Banco;
                cmd.Parameters.Add("@VIGENTE", System.Data.SqlDbType.Bit).Value = oBan.Vigente;

                cmd.ExecuteNonQuery();
                trans.Commit();

            }

            catch (SqlException ex)
            {
                // If opening the connection failed, trans is still null and Rollback throws; the
                // empty catch swallows that, so the wrapped original error is what the caller
                // sees.
                try { trans.Rollback(); }
                catch { }; //Rollback routine
                Console.WriteLine(ex.Message);

                // Error 2627 is reported as a duplicate bank, 50000 passes the server's own
                // message text through, and any other SQL error gets a generic message.
                if (ex.Number == 2627)
                    throw new Exception("El banco ya existe!", ex);
                else if (ex.Number == 50000)
                    throw new Exception(ex.Message, ex);
                else
                    throw new Exception("Error al guardar el banco", ex);




            }

            catch (Exception ex)
            {
                try { trans.Rollback(); }
                catch { }; //Rollback routine
                Console.WriteLine(ex.Message);

                // Exceptions thrown by the SqlException handler above do not reach this handler;
                // it only sees non-SQL failures.
                throw new Exception("Error al guardar el banco" , ex );



            }

            finally
            {
                // Runs after success and failure alike; con is null only if getConexion itself
                // threw.
                if (con != null)
                    con.Close();

            }

        }
    }
}
