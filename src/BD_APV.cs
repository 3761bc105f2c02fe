/*
 * Reads and saves APV institution records in SQL Server. GetAPV passes its search to
 * ConsultaBD.BuscarCualquierColumna with a connection from S_ConexionBD. SetAPV runs the setAPV
 * stored procedure inside its own transaction and turns any failure into an Exception with a
 * Spanish message, keeping the original as the inner exception.
 */
using System;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data;
using Util;

namespace GestionRemuneraciones
{
    public class BD_APV
    {
        internal DataTable GetAPV(String filtroValor, String columna, Boolean vigente, String filtroAdicional, String orderBy, Boolean primeros200)
        {
            // When vigente is false, an empty column name is passed instead of "Vigente". A null
            // filtroAdicional becomes "" before the call, and the other arguments go through
            // unchanged.
            String columnaBusq = String.Empty;
            if (vigente) columnaBusq = "Vigente";
            if (filtroAdicional == null) filtroAdicional = "";
            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, columnaBusq, filtroAdicional, orderBy, "getAPV", "Código APV", primeros200, S_ConexionBD.getConexion());
        }

        internal void SetAPV(Obj_APV oAPV)
        {
            SqlConnection conexion = null;
            SqlTransaction SQLtran = null;
            try
            {
                conexion = S_ConexionBD.getConexion();
                conexion.Open();
                // The stored procedure's work is committed only if ExecuteNonQuery returns without
                // error, and both catch blocks roll it back.
                SQLtran = conexion.BeginTransaction();
                SqlCommand comando = new SqlCommand();
                comando.Connection = conexion;
                comando.Transaction = SQLtran;
                comando.CommandType = CommandType.StoredProcedure;
                comando.CommandText = "setAPV";

                comando.Parameters.Add("@COD_APV", SqlDbType.Decimal).Value = oAPV.CodAPV;
                comando.Parameters.Add("@COD_PREVIRED", SqlDbType.VarChar).Value = oAPV.CodPrevired;
                comando.Parameters.Add("@NOMBRE_APV", SqlDbType.VarChar).Value = oAPV.NombreAPV;
                comando.Parameters.Add("@TIPO", SqlDbType.VarChar).Value = oAPV.TipoAPV;
                comando.Parameters.Add("@VIGENTE", SqlDbType.Bit).Value = oAPV.Vigente;
                comando.ExecuteNonQuery();

                SQLtran.Commit();
            }
            catch (SqlException oSQLexception)
            {
                try
                {
                    // The rollback has its own try with an empty catch. A failing rollback, or a
                    // null SQLtran because the connection never opened, therefore can't replace
                    // the exception being translated.
                    SQLtran.Rollback();
                }
                catch {; }
                Console.WriteLine(oSQLexception.Message);
                // SQL Server raises 2627 for a unique key violation, which is reported here as a
                // duplicate institution. It raises 50000 for errors with a custom message, so that
                // message is passed through as is.
                if (oSQLexception.Number == 2627) throw new Exception("La institución de APV ya existe!", oSQLexception);
                else if (oSQLexception.Number == 50000) throw new Exception(oSQLexception.Message, oSQLexception); 
                else throw new Exception("Error al guardar la institución de APV", oSQLexception);
            }
            catch (Exception oException)
            {
                try
                {
                    SQLtran.Rollback();
                }
                catch {; }
                Console.WriteLine(oException.Message);
                throw new Exception("Error al guardar la institución de APV", oException);
            }
            finally
            {
                if (conexion != null) conexion.Close();
            }
        }
    }
}
