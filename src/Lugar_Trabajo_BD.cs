/*
 * Keeps the lugar_trabajo table in SQL Server in step with the application. The single-row insert,
 * update and delete each get a connection from S_ConexionBD and run one parameterized command.
 * They show any failure in a message box and return false instead of throwing. Bulk import takes
 * two steps: verificarImportacion checks every row of a DataTable by column position and throws
 * S_Excepcion at the first bad row, and setImportacion merges the rows into the stored table by
 * code, updating or inserting each one. setImportacion does no field checks of its own, so its
 * inputs are only checked if verificarImportacion has run on the same table first.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using GestionRemuneraciones;
using Util;

namespace GestionRemuneraciones
{

	/// <summary>
	/// Holds no state; every method opens and closes its own connection, so instances can be shared
	/// or created freely.
	/// </summary>
	public class Lugar_Trabajo_BD
	{
		public Lugar_Trabajo_BD()
		{
		}
		
		/// <summary>
		/// Sends an empty string as DBNull.Value so the optional column is stored as SQL NULL; any
		/// other text passes through unchanged. A null argument throws at Equals, and the calling
		/// method's general catch then reports it.
		/// </summary>
		private static object ValorONulo(string valor)
		{
			if(valor.Equals(""))
				return DBNull.Value;
			return valor;
		}
		
		/// <summary>
		/// Returns true only if the insert ran without exceptions; every failure is shown to the
		/// user and turned into false, so no exception leaves this method. Only ut, dependencia,
		/// sector, acceso, dv_rbd and nivel_educ go through ValorONulo; codigo, the commune, city,
		/// escuela and cod_rbd are sent as given even when empty.
		/// </summary>
		public bool IngresarDatos(string codigo,string descripcion, string direccion, string cod_comuna, string cod_ciudad, string escuela, string ut, string dependencia, string sector, string acceso, string cod_rbd, string dv_rbd, string nivel_educ)
        {
        	bool paso=true;
            // Declared outside the try so the finally block can close it; it stays null if
            // getConexion throws, hence the null check there.
            SqlConnection conexion = null;   
           try
           {                             
              conexion=S_ConexionBD.getConexion();
              conexion.Open();
              SqlCommand comando = new SqlCommand("insert into lugar_trabajo(codigo_lugar_trabajo,descripcion,direccion,cod_comuna,cod_ciudad,escuela,unidad_territorial,dependencia,sector,acceso,codigo_rbd,dv_rbd,nivel_educacion) values(@codigo,@descripcion,@direccion,@cod_comuna,@cod_ciudad,@escuela,@ut,@dependencia,@sector,@acceso,@cod_rbd,@dv_rbd,@nivel_educ)", conexion);
              comando.Parameters.AddWithValue("@codigo",codigo);
              // Description and address are stored upper-cased, and EliminarDatos upper-cases the
              // same two values before matching, so a delete can find the row even under a
              // case-sensitive collation.
              comando.Parameters.AddWithValue("@descripcion",descripcion.ToUpper());
              comando.Parameters.AddWithValue("@direccion",direccion.ToUpper());
              comando.Parameters.AddWithValue("@cod_comuna",cod_comuna);
              comando.Parameters.AddWithValue("@cod_ciudad",cod_ciudad);
              comando.Parameters.AddWithValue("@escuela",escuela);
              comando.Parameters.AddWithValue("@ut",ValorONulo(ut));
              comando.Parameters.AddWithValue("@dependencia",ValorONulo(dependencia));
              comando.Parameters.AddWithValue("@sector",ValorONulo(sector));
              comando.Parameters.AddWithValue("@acceso",ValorONulo(acceso));
              comando.Parameters.AddWithValue("@cod_rbd",cod_rbd);
              comando.Parameters.AddWithValue("@dv_rbd",ValorONulo(dv_rbd));
              comando.Parameters.AddWithValue("@nivel_educ",ValorONulo(nivel_educ));
              comando.ExecuteNonQuery();
              paso=true;
        }
        catch (SqlException SQLexcepcion)
        {
            // 2627 is SQL Server's error number for a primary key or unique constraint violation,
            // so a duplicate code gets its own message instead of the raw database text.
            if(SQLexcepcion.Number==2627)
                MessageBox.Show("El codigo ya existe, ingrese uno distino","Codigo Existente",MessageBoxButtons.OK,MessageBoxIcon.Stop);
            else
				MessageBox.Show("Error al insertar los datos\n"+SQLexcepcion.Message,"Error con la BD,Numero:"+SQLexcepcion.Number.ToString(),MessageBoxButtons.OK,MessageBoxIcon.Stop);            	
            paso=false;
        }
                catch (Exception excepcion)
        {
                        // Catches everything else, such as a failed Open or a null descripcion or
                        // direccion making ToUpper throw.
                        MessageBox.Show(excepcion.Message,"Ocurrió un error",MessageBoxButtons.OK,MessageBoxIcon.Stop);
                        paso=false;
        }
        finally
        {
            if (conexion != null) conexion.Close();
        }
        return paso;
        }
		
		/// <summary>
		/// Rewrites every column except the code, which only selects the row in the where clause.
		/// The affected-row count is not read, so a code that matches no row still returns true.
		/// </summary>
		public bool ModificarDatos(string codigo,string descripcion, string direccion, string cod_comuna, string cod_ciudad, string escuela, string ut, string dependencia, string sector, string acceso, string cod_rbd, string dv_rbd, string nivel_educ)
        {
        	bool paso=true;
            SqlConnection conexion = null;   
           try
           {
              conexion=S_ConexionBD.getConexion();
              conexion.Open();
              SqlCommand comando = new SqlCommand("update lugar_trabajo set descripcion=@descripcion, direccion=@direccion, cod_comuna=@cod_comuna, cod_ciudad=@cod_ciudad, escuela=@escuela, unidad_territorial=@ut, dependencia=@dependencia, sector=@sector, acceso=@acceso, codigo_rbd=@cod_rbd,dv_rbd=@dv_rbd, nivel_educacion=@nivel_educ where codigo_lugar_trabajo=@codigo;", conexion);
              comando.Parameters.AddWithValue("@codigo",codigo);
              comando.Parameters.AddWithValue("@descripcion",descripcion.ToUpper());
              comando.Parameters.AddWithValue("@direccion",direccion.ToUpper());
              comando.Parameters.AddWithValue("@cod_comuna",cod_comuna);
              comando.Parameters.AddWithValue("@cod_ciudad",cod_ciudad);
              comando.Parameters.AddWithValue("@escuela",escuela);
              comando.Parameters.AddWithValue("@ut",ValorONulo(ut));
              comando.Parameters.AddWithValue("@dependencia",ValorONulo(dependencia));
              comando.Parameters.AddWithValue("@sector",ValorONulo(sector));
              comando.Parameters.AddWithValue("@acceso",ValorONulo(acceso));
              comando.Parameters.AddWithValue("@cod_rbd",cod_rbd);
              comando.Parameters.AddWithValue("@dv_rbd",ValorONulo(dv_rbd));
              comando.Parameters.AddWithValue("@nivel_educ",ValorONulo(nivel_educ));
              comando.ExecuteNonQuery();
              paso=true;
        }
        catch (SqlException SQLexcepcion)
        {
            // Same duplicate-key branch as the insert, reached when the new values collide with a
            // unique constraint.
            if(SQLexcepcion.Number==2627)
                MessageBox.Show("El codigo ya existe, ingrese uno distino","Codigo Existente",MessageBoxButtons.OK,MessageBoxIcon.Stop);
            else
				MessageBox.Show("Error al actualizar los datos\n"+SQLexcepcion.Message,"Error con la BD,Numero:"+SQLexcepcion.Number.ToString(),MessageBoxButtons.OK,MessageBoxIcon.Stop);            	
            paso=false;
        }
       catch (Exception excepcion)
        {
                        MessageBox.Show(excepcion.Message,"Ocurrió un error",MessageBoxButtons.OK,MessageBoxIcon.Stop);
                        paso=false;
        }
        finally
        {
            if (conexion != null) conexion.Close();
        }
        return paso;
        }
		
		/// <summary>
		/// Deletes only when all six values equal the stored ones, not just the code. If any
		/// differs, zero rows are removed and the method still returns true, because the
		/// affected-row count is not checked.
		/// </summary>
		public bool EliminarDatos(string codigo,string descripcion, string direccion, string cod_comuna, string cod_ciudad, string escuela)
        {
        	bool paso=true;
            SqlConnection conexion = null;
            try
            {
              conexion=S_ConexionBD.getConexion();
              conexion.Open();
              SqlCommand cmd= new SqlCommand("delete from lugar_trabajo where descripcion=@descripcion and direccion=@direccion and cod_comuna=@cod_comuna and cod_ciudad=@cod_ciudad and escuela=@escuela and codigo_lugar_trabajo=@codigo;", conexion);
              cmd.Parameters.AddWithValue("@descripcion",descripcion.ToUpper());
              cmd.Parameters.AddWithValue("@direccion",direccion.ToUpper());
              cmd.Parameters.AddWithValue("@cod_comuna",cod_comuna);
              cmd.Parameters.AddWithValue("@cod_ciudad",cod_ciudad);
              cmd.Parameters.AddWithValue("@escuela",escuela);
              cmd.Parameters.AddWithValue("@codigo",codigo);
              cmd.ExecuteNonQuery();
              paso=true;
        }
        catch (SqlException SQLexcepcion)
        {
            // 547 is SQL Server's constraint-conflict error, raised here when another table still
            // references this row. The error text is searched for two foreign key names to build
            // the dependency list and the help text. A 547 from any other constraint still shows
            // the dialog, but with an empty dependency list.
            if(SQLexcepcion.Number==547)
            {
                string prin="";
                string ayuda="";
                if(SQLexcepcion.Message.Contains("FK_raciones_Lugar_trabajo"))
                {
                    prin+="\nExisten Raciones que dependen de éste lugar de trabajo";
                    ayuda+="Vaya a Generalidades>Lugar de Trabajo>Raciones>Buscar...\nIngrese Código Lugar de Trabajo:"+codigo+" para buscar.\nEncontrará la lista de raciones que dependen de éste establecimiento\n";
                }
                if(SQLexcepcion.Message.Contains("FK_Sueldos_Lugar_trabajo"))
                {
                    prin+="\nExiste Personal con éste lugar de Trabajo";
                    ayuda+="Vaya a Personal>Personal>Buscar...\nIngrese Código Lugar de Trabajo:"+codigo+" para buscar.\nEncontrará la lista de personas que están en éste lugar de trabajo.";
                }
                DialogResult res;
                res= MessageBox.Show("No puede eliminar, todavía existen registros que dependen este lugar de trabajo\nDependencias:"+prin+"\n\n¿Desea Ayuda?","Existen registros con este lugar de trabajo",MessageBoxButtons.YesNo,MessageBoxIcon.Stop);
                
                if(res==DialogResult.Yes)
                {
                    // Opens the help window non-modally with the search steps and the code filled
                    // in, so the method returns false without waiting for it to close.
                    Ayuda ayud= new Ayuda("Ayuda para eliminar el lugar de trabajo",ayuda,null);
                    ayud.Show();
                }              
            }
            else
				MessageBox.Show("Error al borrar los datos\n"+SQLexcepcion.Message,"Error con la BD,Numero:"+SQLexcepcion.Number.ToString(),MessageBoxButtons.OK,MessageBoxIcon.Stop);            	
            // Set after either branch, so a refused delete and any other database error both
            // return false.
            paso=false;
        }
                catch (Exception excepcion)
        {
                        MessageBox.Show(excepcion.Message,"Ocurrió un error",MessageBoxButtons.OK,MessageBoxIcon.Stop);
                        paso=false;
        }
        finally
        {
            if (conexion != null) conexion.Close();
        }
        return paso;
        }
		/// <summary>
		/// Reads columns by position 0 to 13 in this fixed order, which differs from the parameter
		/// order of IngresarDatos. Rows are checked in table order, and the first failure ends the
		/// whole check.
		/// </summary>
		public void verificarImportacion(DataTable dt)
		{
			string error="";
			try
				{
					foreach(DataRow row in dt.Rows)
					{
						// Built before any check so the outer catch can show which row failed.
						// That catch also replaces each specific S_Excepcion message below with
						// its own generic one, so the user sees the row's values rather than the
						// rule it broke.
						error="Código Lugar de Trabajo:"+row[0].ToString()+" Código Empresa: "+row[1].ToString()+" Descripción: "+row[2].ToString()+" Dirección: "+row[3].ToString()+" Código Comuna: "+row[4].ToString()+" Código Cuidad: "+row[5].ToString()+" DV RBD: "+row[6].ToString()+"Escuela: "+row[7].ToString()+" Unidad Territorial: "+row[8].ToString()+" Dependencia: "+row[9].ToString()+" Sector: "+row[10].ToString()+" Acceso: "+row[11].ToString()+" Código RBD: "+row[12].ToString()+" Nivel Educación: "+row[13].ToString();
						string cod_lug_tra=row[0].ToString();
						string cod_emp=row[1].ToString();
						string descripcion=row[2].ToString();
						string direccion=row[3].ToString();
						string comuna=row[4].ToString();
						string cod_ciudad=row[5].ToString();
						string dv_rbd=row[6].ToString();
						string escuela=row[7].ToString();
						string unidad_territorial=row[8].ToString();
						string dependencia=row[9].ToString();
						string sector=row[10].ToString();
						string acceso=row[11].ToString();
						string cod_rbd=row[12].ToString();
						string nivel_educ=row[13].ToString();
						if(cod_lug_tra.Equals(""))
							throw new S_Excepcion("E","El código de lugar de trabajo no puede estar vacío");
						// Length is checked before parsing, so "1234567" fails here while "123456"
						// goes on to int.Parse. int.Parse also accepts a sign and surrounding
						// spaces, so " 12" or "-12345" pass both checks.
						if(cod_lug_tra.Length>6)
							throw new S_Excepcion("E","El código de lugar de trabajo debe tener hasta 6 dígitos");
						try
						{
							int.Parse(cod_lug_tra);
						}
						catch
						{
							throw new S_Excepcion("E","El código de lugar de trabajo debe ser numérico");
						}
						// There is no empty check for the company code, but short.Parse("")
						// throws, so an empty value is still rejected as non-numeric. "40000"
						// passes the 5-character limit but exceeds short's maximum of 32767, so
						// the parse overflows and the row is reported as non-numeric.
						if(cod_emp.Length>5)
							throw new S_Excepcion("E","El código de la empresa debe tener hasta 5 dígitos");						
						try
						{
							short.Parse(cod_emp);
						}
						catch
						{
							throw new S_Excepcion("E","El código de la empresa debe ser numérico");
						}
						
						if(descripcion.Equals(""))
							throw new S_Excepcion("E","La descripcion puede estar vacío");
						if(descripcion.Length>50)
							throw new S_Excepcion("E","La descripción no debe tener más de 50 caracteres");
						if(direccion.Equals(""))
							throw new S_Excepcion("E","La dirección no puede estar vacía");
						if(direccion.Length>50)
							throw new S_Excepcion("E","La dirección no puede tener más de 50 carácteres");
						if(comuna.Equals(""))
							throw new S_Excepcion("E","El código de la comuna no puede estar vacío");
						if(comuna.Length>5)
							throw new S_Excepcion("E","El código de la comuna no debe tener más de 5 dígitos");
						try
						{
							// Int16 is the same type as short, so commune and city codes share the
							// 32767 ceiling despite the 5-digit length rule.
							Int16.Parse(comuna);
						}
						catch
						{
							throw new S_Excepcion("E","El código de la comuna debe ser numérico");
						}
						if(cod_ciudad.Equals(""))
							throw new S_Excepcion("E","El código de la ciudad no puede estar vacío");
						if(cod_ciudad.Length>5)
							throw new S_Excepcion("E","El código de la ciudad no debe tener más de 5 dígitos");
						try
						{
							Int16.Parse(cod_ciudad);
						}
						catch
						{
							throw new S_Excepcion("E","El código de la ciudad debe ser numérico");
						}
						// dv_rbd and escuela may be empty; only their length is capped, matching
						// the 1-character VarChar size used in setImportacion.
						if(dv_rbd.Length>1)
							throw new S_Excepcion("E","El dígito verificador del RBD no debe tener más de 1 caracter");
						if(escuela.Length>1)
							throw new S_Excepcion("E","Si es escuela o no no debe tener más de 1 carácter. (S/N)");
						// No empty check here, but int.Parse("") throws, so in an import the
						// territorial unit is required even though IngresarDatos stores an empty
						// one as NULL.
						if(unidad_territorial.Length>5)
							throw new S_Excepcion("E","La unidad territorial no debe tener más de 5 dígitos");
						try
						{
							int.Parse(unidad_territorial);
						}
						catch
						{
							throw new S_Excepcion("E","La unidad territorial debe ser numérica");
						}
						// These caps match the VarChar sizes in setImportacion: 25, 20, 10 and 15.
						// nivel_educ is held to 30 here, while its parameter is declared with size
						// 35.
						if(dependencia.Length>25)
							throw new S_Excepcion("E","La dependencia no debe tener más de 25 carácteres");
						if(sector.Length>20)
							throw new S_Excepcion("E","El sector no debe tener más de 20 carácteres");
						if(acceso.Length>10)
							throw new S_Excepcion("E","El acceso no debe tener más de 10 carácteres");
						if(cod_rbd.Length>15)
							throw new S_Excepcion("E","El código RBD no debe tener más de 15 carácteres");
						if(nivel_educ.Length>30)
							throw new S_Excepcion("E","El nivel de educación no debe tener más de 30 carácteres");
					}

				
				
				}
				catch
				{
					// Any failure above, whether a rule, a parse or a missing column, ends up as
					// this one exception.
					throw new S_Excepcion("E","Se produjo un error al verificar los datos, el error corresponde al movimiento del mes:\n"+error);
				}
			
		}
		
		/// <summary>
		/// Loads the whole lugar_trabajo table, labels each imported row as modified when its code
		/// already exists there and as added otherwise, then copies it into dt_bd. The adapter then
		/// sends modified rows through UpdateCommand and added rows through InsertCommand. The
		/// connection is never opened explicitly, because SqlDataAdapter opens and closes a closed
		/// connection around Fill and Update by itself.
		/// </summary>
		public void setImportacion(DataTable dt)
		{  SqlConnection conexion = null; 
			try{
				conexion=S_ConexionBD.getConexion();/*Lugar de trabajo*/
				SqlDataAdapter da = new SqlDataAdapter("select codigo_lugar_trabajo, cod_empresa, descripcion, direccion, cod_comuna, cod_ciudad, dv_rbd, Escuela, unidad_territorial, dependencia, sector, acceso, codigo_rbd, nivel_educacion  from lugar_trabajo", conexion);
				DataTable dt_bd = new DataTable();
				da.Fill(dt_bd);
				foreach (DataRow row in dt.Rows)
				{
					// Resets the row to Unchanged so its state depends only on the comparison
					// below. SetModified and SetAdded both require an Unchanged row and would
					// throw otherwise.
					if(!(row.RowState==DataRowState.Unchanged))
						row.AcceptChanges();
					for(int i=0;i<dt_bd.Rows.Count;i++)
					{
						// Compares the codes as upper-cased text. The first match marks the row
						// modified and ends the scan; if no stored code matches, the row is still
						// Unchanged and becomes Added below.
						if(dt_bd.Rows[i][0].ToString().ToUpper().Equals(row[0].ToString().ToUpper())  && row.RowState==DataRowState.Unchanged)
						{
							row.SetModified();
							break;
						}
					}
					if(row.RowState==DataRowState.Unchanged)
						row.SetAdded();
					// ImportRow copies values and RowState by column name, so dt's column names
					// must match the select list above, such as Escuela and codigo_lugar_trabajo,
					// for the values to reach the commands.
					dt_bd.ImportRow(row);
				}
				/*Lugar de trabajo*/
				/*Lugar de trabajo*/
				da.UpdateCommand= new SqlCommand("update lugar_trabajo set cod_empresa=@cod_empresa, descripcion=@descripcion, direccion=@direccion, cod_comuna=@cod_comuna, cod_ciudad=@cod_ciudad, dv_rbd=@dv_rbd, Escuela=@escuela, unidad_territorial=@unidad_territorial, dependencia=@dependencia, sector=@sector, acceso=@acceso, codigo_rbd=@codigo_rbd, nivel_educacion=@nivel_educacion where codigo_lugar_trabajo=@codigo_lugar_trabajo ", conexion);
				// Each parameter takes its value from the named source column of the row being
				// sent at Update time; the size here only bounds the parameter and does not
				// validate the data.
				da.UpdateCommand.Parameters.Add("@codigo_lugar_trabajo",SqlDbType.Int,6,"codigo_lugar_trabajo");
				da.UpdateCommand.Parameters.Add("@cod_empresa",SqlDbType.SmallInt,5,"cod_empresa");
				da.UpdateCommand.Parameters.Add("@descripcion",SqlDbType.VarChar,50,"descripcion");
				da.UpdateCommand.Parameters.Add("@direccion",SqlDbType.VarChar,50,"direccion");
				da.UpdateCommand.Parameters.Add("@cod_comuna",SqlDbType.SmallInt,5,"cod_comuna");
				da.UpdateCommand.Parameters.Add("@cod_ciudad",SqlDbType.SmallInt,5,"cod_ciudad");
				da.UpdateCommand.Parameters.Add("@dv_rbd",SqlDbType.VarChar,1,"dv_rbd");
				da.UpdateCommand.Parameters.Add("@escuela",SqlDbType.VarChar,1,"Escuela");
				da.UpdateCommand.Parameters.Add("@unidad_territorial",SqlDbType.Int,5,"unidad_territorial");
				da.UpdateCommand.Parameters.Add("@dependencia",SqlDbType.VarChar,25,"dependencia");
				da.UpdateCommand.Parameters.Add("@sector",SqlDbType.VarChar,20,"sector");
				da.UpdateCommand.Parameters.Add("@acceso",SqlDbType.VarChar,10,"acceso");
				da.UpdateCommand.Parameters.Add("@codigo_rbd",SqlDbType.VarChar,15,"codigo_rbd");
				da.UpdateCommand.Parameters.Add("@nivel_educacion",SqlDbType.VarChar,35,"nivel_educacion");
				da.InsertCommand= new SqlCommand("insert into lugar_trabajo (codigo_lugar_trabajo, cod_empresa, descripcion, direccion, cod_comuna, cod_ciudad, dv_rbd, Escuela, unidad_territorial, dependencia, sector, acceso, codigo_rbd, nivel_educacion)  values (@codigo_lugar_trabajo, @cod_empresa, @descripcion, @direccion, @cod_comuna, @cod_ciudad, @dv_rbd, @Escuela, @unidad_territorial, @dependencia, @sector, @acceso, @codigo_rbd, @nivel_educacion)", conexion);
				da.InsertCommand.Parameters.Add("@codigo_lugar_trabajo",SqlDbType.Int,6,"codigo_lugar_trabajo");
				da.InsertCommand.Parameters.Add("@cod_empresa",SqlDbType.SmallInt,5,"cod_empresa");
				da.InsertCommand.Parameters.Add("@descripcion",SqlDbType.VarChar,50,"descripcion");
				da.InsertCommand.Parameters.Add("@direccion",SqlDbType.VarChar,50,"direccion");
				da.InsertCommand.Parameters.Add("@cod_comuna",SqlDbType.SmallInt,5,"cod_comuna");
				da.InsertCommand.Parameters.Add("@cod_ciudad",SqlDbType.SmallInt,5,"cod_ciudad");
				da.InsertCommand.Parameters.Add("@dv_rbd",SqlDbType.VarChar,1,"dv_rbd");
				da.InsertCommand.Parameters.Add("@escuela",SqlDbType.VarChar,1,"Escuela");
				da.InsertCommand.Parameters.Add("@unidad_territorial",SqlDbType.Int,5,"unidad_territorial");
				da.InsertCommand.Parameters.Add("@dependencia",SqlDbType.VarChar,25,"dependencia");
				da.InsertCommand.Parameters.Add("@sector",SqlDbType.VarChar,20,"sector");
				da.InsertCommand.Parameters.Add("@acceso",SqlDbType.VarChar,10,"acceso");
				da.InsertCommand.Parameters.Add("@codigo_rbd",SqlDbType.VarChar,15,"codigo_rbd");
				da.InsertCommand.Parameters.Add("@nivel_educacion",SqlDbType.VarChar,35,"nivel_educacion");
				// Updates run before inserts. Each Update call commits row by row with no
				// transaction around them, so a failure partway leaves the earlier rows written.
				da.Update(dt_bd.Select(null,null,DataViewRowState.ModifiedCurrent));
				da.Update(dt_bd.Select(null,null,DataViewRowState.Added));
				/*Lugar de trabajo*/
			}
			catch(DBConcurrencyException )
			{
				// The adapter raises this when an update or insert reports zero rows affected. The
				// user is told, and a bare Exception is thrown so the caller only learns that the
				// import failed.
				MessageBox.Show("Error de Concurrencia, revise que no existan valores repetidos.","Error",MessageBoxButtons.OK,MessageBoxIcon.Stop);
				throw new Exception();
			}
			catch(Exception e)
			{
				// Any other failure is written to the console and shown on request, then rethrown
				// as a bare Exception without the original message.
				System.Console.WriteLine(e.Message);
				DialogResult res=MessageBox.Show("No se puede realizar la importación de datos\n¿Desea mayor información al respecto?","¿Desea más información?",MessageBoxButtons.YesNo,MessageBoxIcon.Question);
				if(res==DialogResult.Yes)
					MessageBox.Show(e.Message);
				throw new Exception();	
		}
		finally
		{
		// Closes the connection only if getConexion returned one, whether the import succeeded or
		// failed.
		if (conexion!=null)
			conexion.Close();
		}
	}
	}
}
