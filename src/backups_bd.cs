/*
 * Backs up and restores a SQL Server database, using one T-SQL batch each built from the caller's
 * file path and database name. Both batches first put the database in single user mode and end by
 * setting it back to multi user. When a SqlException occurs, the code retries that last step on a
 * reopened connection. Each method returns true only when its whole batch ran without an
 * exception, and it reports SQL errors to the user in message boxes instead of throwing them.
 */
using System;
using System.Windows.Forms;
using System.Data.SqlClient;


namespace GestionRemuneraciones
{
    class backups_bd
    {
        private static String Literal(String valor)
        {
            // Doubles single quotes so the value can sit inside an N'...' string literal, so
            // O'Hara becomes O''Hara. Null becomes an empty string.
            return valor == null ? "" : valor.Replace("'", "''");
        }

        private static String Identificador(String valor)
        {
            // Wraps a name in square brackets for use as an identifier and doubles any ] inside
            // it, so a]b becomes [a]]b]. Null gives [].
            return "[" + (valor == null ? "" : valor.Replace("]", "]]")) + "]";
        }

        public Boolean CrearCopiaSeguridad(String destino, String base_datos)
        {
            Boolean realizado=false;

            SqlConnection conexion = null;
            String consulta = "";
            try
            {
                conexion = Util.S_ConexionBD.getConexion();
                conexion.Open();
    
                 // ROLLBACK IMMEDIATE disconnects other sessions and rolls back their open
                 // transactions. NOINIT appends the backup to the file, with checksums. msdb's
                 // newest set for this database then gives the position that RESTORE VERIFYONLY
                 // checks. If msdb has no such set, RAISERROR at severity 16 makes ExecuteNonQuery
                 // throw.
                 consulta = " ALTER DATABASE " + Identificador(base_datos) + " SET SINGLE_USER with ROLLBACK IMMEDIATE "+
                    " BACKUP DATABASE " + Identificador(base_datos) + " "+
		            " TO  DISK = N'"+Literal(destino)+"' WITH NOFORMAT, NOINIT,  NAME = N'"+Literal(base_datos)+"', "+
                    " SKIP, NOREWIND, NOUNLOAD,  STATS = 10, CHECKSUM " +
                    " declare @backupSetId as int select @backupSetId = position from msdb..backupset where database_name=N'"+ Literal(base_datos) + "' and backup_set_id=(select max(backup_set_id) from msdb..backupset where database_name=N'"+ Literal(base_datos) + "' ) if @backupSetId is null begin raiserror(N'Error de comprobación. No se encuentra la información de copia de seguridad para la base de datos ''" + Literal(base_datos) + "''.', 16, 1) end "+
                    " RESTORE VERIFYONLY FROM  DISK = N'"+Literal(destino)+"' WITH  FILE = @backupSetId,  NOUNLOAD,  NOREWIND "+
                    " ALTER DATABASE " + Identificador(base_datos) +" SET MULTI_USER with ROLLBACK IMMEDIATE";

                SqlCommand comando = new SqlCommand(consulta,conexion);
                comando.ExecuteNonQuery();

                // Set only after ExecuteNonQuery returns, so true means the backup, the lookup and
                // the verification all ran.
                realizado = true;  
                                
            }
            catch (SqlException oSQLexception) {
                // SQL Server raises 3201 when it cannot open the backup device, and the message
                // here presents that as a forbidden folder. Every other SQL error gets the generic
                // message.
                if (oSQLexception.Number == 3201) {
                    MessageBox.Show("El sistema operativo no permite que haga respaldos en esta ubicación"+
                    "\nEscoja otra ubicación para continuar", "No utilice carpetas de Sistema", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else {
                    MessageBox.Show("Ocurró un error al respaldar la base de datos", "Error al respaldar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
               }
                // The connection is reopened so the database can be put back in multi user mode
                // even after the batch failed midway; when it can't be opened there is nothing to undo.
                try
                {
                    conexion.Close();
                    conexion.Open();
                    //sino cierra la base de datos no te permite editar los datos
                    SqlCommand comando2 = new SqlCommand("ALTER DATABASE "+Identificador(base_datos)+" SET MULTI_USER with ROLLBACK IMMEDIATE", conexion);
                    comando2.ExecuteNonQuery();
                }
                catch (Exception) { }

                
                              
            }
            catch (Exception) {
                // Errors that are not SqlException get the generic message and the same attempt to
                // return the database to multi user mode.
                MessageBox.Show("Ocurró un error al respaldar la base de datos", "Error al respaldar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                try
                {
                    conexion.Close();
                    conexion.Open();
                    //sino cierra la base de datos no te permite editar los datos
                    SqlCommand comando2 = new SqlCommand("ALTER DATABASE " + Identificador(base_datos) + " SET MULTI_USER with ROLLBACK IMMEDIATE", conexion);
                    comando2.ExecuteNonQuery();
                }
                catch (Exception) { }

                


                            
            }
            finally {
                if (conexion != null) conexion.Close();
            }

            return realizado;
        }

        public Boolean restaurarCopiaSeguridad(String origen, String base_datos)
        {
            Boolean realizado = false;

            SqlConnection conexion = null;
            
            // The session moves to master first, because SQL Server won't restore a database that
            // this connection is using.
            String  consulta = "Use Master;";
            consulta += "ALTER DATABASE " + Identificador(base_datos) + " SET SINGLE_USER with ROLLBACK IMMEDIATE;";
            // REPLACE overwrites the existing database, and FILE is the newest backup set that msdb
            // knows in this file, because each backup is appended to it.
            consulta += "declare @backupSetId as int select @backupSetId = isnull(max(s.position), 1) from msdb..backupset s, msdb..backupmediafamily f where s.media_set_id = f.media_set_id and f.physical_device_name = N'" + Literal(origen) + "';";
            // If msdb lists sets 1 to 3 for this file path, FILE = 3 restores the latest one. For
            // a file msdb has never recorded, isnull falls back to set 1.
            consulta += "RESTORE DATABASE " + Identificador(base_datos) + " FROM  DISK = N'" + Literal(origen) + "' WITH  FILE = @backupSetId,  NOUNLOAD,  REPLACE,  STATS = 10;";
            consulta += "ALTER DATABASE " + Identificador(base_datos) + " SET MULTI_USER with ROLLBACK IMMEDIATE";



            try
            {
                
                conexion = Util.S_ConexionBD.getConexion();
                conexion.Open();

                SqlCommand comando = new SqlCommand(consulta, conexion);
                comando.ExecuteNonQuery();

                realizado = true;

            }
            catch (SqlException oSQLexception)
            {
                // Shows the full exception text with its error number as the caption, then the
                // friendly message. Only SqlException is caught here, so other exceptions reach
                // the caller after the finally block closes the connection.
                MessageBox.Show(oSQLexception.ToString(), oSQLexception.Number.ToString());
                MessageBox.Show("Ocurrió un error al restaurar la base de datos", "Error al restaurar", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                try
                {
                    conexion.Close();
                    conexion.Open();
                    //sino cierra la base de datos no te permite editar los datos
                    SqlCommand comando2 = new SqlCommand("ALTER DATABASE " + Identificador(base_datos) + " SET MULTI_USER with ROLLBACK IMMEDIATE", conexion);
                    comando2.ExecuteNonQuery();
                }
                catch (Exception) { }




            }
            finally
            {
                if (conexion != null) conexion.Close();
            }

            return realizado;
    }
    }
    
}
