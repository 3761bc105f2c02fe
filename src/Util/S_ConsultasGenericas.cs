/*
 * Runs queries and returns either the first column of every row as strings, or the full result as
 * a DataSet or DataTable. Consultas_Genericas_BD wraps the same calls with the session connection
 * from S_ConexionBD.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Util
{
    public class S_ConsultasGenericas
    {
        public ArrayList Consultas_1_Dimension(SqlConnection conexion, string consulta)
        {
            return new ArrayList(Consultas_1_Dimension(new SqlCommand(consulta, conexion), null));
        }

        public List<string> Consultas_1_Dimension(SqlCommand cmd, string primerElemento)
        {
            List<string> lista = new List<string>();
            // A non-null primerElemento goes ahead of the query results, so the list starts with
            // it even when the query returns nothing.
            if (primerElemento != null)
                lista.Add(primerElemento);
            try
            {
                // Open sits inside the try, so the finally always closes the connection. The
                // connection must be closed on entry, or Open throws.
                cmd.Connection.Open();
                // Only column 0 is read; a DBNull value becomes an empty string through ToString.
                using (SqlDataReader lector = cmd.ExecuteReader())
                    while (lector.Read())
                        lista.Add(lector[0].ToString());
            }
            finally
            {
                cmd.Connection.Close();
            }
            return lista;
        }

        public DataSet Consultas_2_Dimensiones_DS(SqlConnection conexion, string consulta, string tabla)
        {
            DataSet ds = new DataSet();
            new SqlDataAdapter(consulta, conexion).Fill(ds, tabla);
            return ds;
        }

        public DataTable Consultas_2_Dimensiones_DT(SqlConnection conexion, string consulta)
        {
            // Returns the DataSet's only table, the one filled under the name consulta.
            return Consultas_2_Dimensiones_DS(conexion, consulta, "consulta").Tables[0];
        }
    }

    public static class Consultas_Genericas_BD
    {
        public static ArrayList Consultas_1_Dimension(string consulta)
        {
            return new S_ConsultasGenericas().Consultas_1_Dimension(S_ConexionBD.getConexion(), consulta);
        }

        public static DataSet Consultas_2_Dimensiones_DS(string consulta, string tabla)
        {
            return new S_ConsultasGenericas().Consultas_2_Dimensiones_DS(S_ConexionBD.getConexion(), consulta, tabla);
        }
    }
}
