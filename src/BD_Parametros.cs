/*
 * Writes one parameter record through a stored procedure and reads all parameters back as a table,
 * both using the shared connection from S_ConexionBD.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Data;
using Util;

namespace GestionRemuneraciones
{
    public class BD_Parametros
    {
        public void SetParametros(Obj_Parametros p)
        {
            SqlConnection con = null;
            try
            {
                con = S_ConexionBD.getConexion();
                // Opened here and closed in finally whether the procedure succeeds or throws.
                con.Open();
                string consulta = "exec dbo.setParametros @cod, @des, @num, @txt, @date, @bit, @obs";
                SqlCommand cmd = new SqlCommand(consulta, con);
                // Property values map by position to the seven procedure arguments; a property
                // holding null instead of DBNull.Value is not sent by SqlClient, so the call
                // fails.
                cmd.Parameters.Add("@cod", SqlDbType.Int).Value = p.Codigo;
                cmd.Parameters.Add("@des", SqlDbType.VarChar).Value = p.Descripcion;
                cmd.Parameters.Add("@num", SqlDbType.Decimal).Value = p.ValorNumerico;
                cmd.Parameters.Add("@txt", SqlDbType.VarChar).Value = p.ValorTexto;
                cmd.Parameters.Add("@date", SqlDbType.DateTime).Value = p.ValorFecha;
                cmd.Parameters.Add("@bit", SqlDbType.Bit).Value = p.ValorLogico;
                cmd.Parameters.Add("@obs", SqlDbType.VarChar).Value = p.Observacion;
                cmd.ExecuteNonQuery();
            }
            catch
            {
                // Every failure becomes the same S_Excepcion and the original exception is
                // dropped.
                throw new S_Excepcion("E", "Error al guardar los parametros");
            }
            finally
            {
                if (con != null)
                    con.Close();
            }
        }

        internal DataTable GetParametros()
        {
            // Column names must match those exposed by dbo.getParametros, accents included.
            string consulta = " select [Código], [Descripción], [Valor Numérico], [Valor Texto], [Valor Fecha], [Valor Lógico], [Observación]"
                            + " from dbo.getParametros ";
            return (new S_ConsultasGenericas()).Consultas_2_Dimensiones_DT(S_ConexionBD.getConexion(), consulta);
        }
    }
}
