/*
 * Keeps the raciones table in a SQL Server database in step with the forms. Single rows are
 * inserted, updated or deleted by the key codigo_lugar_trabajo plus programa, each call on a
 * connection from S_ConexionBD; failures are shown in message boxes and the method returns false.
 * Bulk loading takes two calls in order: verificarImportacion checks every row of an imported
 * DataTable, then setImportacion compares those rows with the stored table and sends updates for
 * keys that exist and inserts for the rest. In the single-row methods, empty meal counts become
 * database NULLs through ValorONulo.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using Util;

namespace GestionRemuneraciones
{
    /// <summary>
    /// Holds no state, and every method gets its own connection, so instances can be created per
    /// call and discarded.
    /// </summary>
    public class Raciones_BD
    {
        public Raciones_BD()
        { 
        }

        /// <summary>
        /// Turns the literal text "null" into DBNull.Value so the parameter writes a database NULL;
        /// any other text, including an empty string, passes through unchanged. Insertar and
        /// Modificar first rewrite empty meal fields to "null", so together the two steps map "" to
        /// NULL.
        /// </summary>
        private object ValorONulo(string valor)
        {
            if (valor.Equals("null"))
                return DBNull.Value;
            return valor;
        }

        /// <summary>
        /// Inserts one raciones row and returns true only when ExecuteNonQuery completes; any
        /// failure is shown to the user and yields false instead of propagating. All values are
        /// sent as strings through AddWithValue, so converting them to the column types is left to
        /// SQL Server.
        /// </summary>
        public bool Insertar(string cod_lugar_trabajo, string programa, string desayuno, string almuerzo, string once, string cena, string colacion, string institucion, string estrato, string fecha_ingreso, string derecho_bono)
        {
            bool exito = false;
            SqlConnection conn = null;
            // Only the five meal counts are optional: an empty string here becomes "null" and
            // then, through ValorONulo, a database NULL. The other fields are sent as given, empty
            // or not.
            if (desayuno.Equals(""))
                desayuno = "null";
            if (almuerzo.Equals(""))
                almuerzo = "null";
            if (once.Equals(""))
                once = "null";
            if (cena.Equals(""))
                cena = "null";
            if (colacion.Equals(""))
                colacion = "null";
            try
            {
                conn = S_ConexionBD.getConexion();
                conn.Open();
                SqlCommand cmd = new SqlCommand("insert into raciones(codigo_lugar_trabajo,programa,desayuno" +
                    ",almuerzo,la_once,cena,colacion,institucion,estrato,fecha_ingreso,bono_produccion) " +
                    "values (@codigo_lugar_trabajo,@programa,@desayuno,@almuerzo,@la_once,@cena,@colacion," +
                    "@institucion,@estrato,@fecha_ingreso,@bono_produccion);", conn);
                cmd.Parameters.AddWithValue("@codigo_lugar_trabajo", cod_lugar_trabajo);
                // programa and institucion are stored in upper case, while Modificar and Eliminar
                // do not upper-case programa before using it in their WHERE clauses.
                cmd.Parameters.AddWithValue("@programa", programa.ToUpper());
                cmd.Parameters.AddWithValue("@desayuno", ValorONulo(desayuno));
                cmd.Parameters.AddWithValue("@almuerzo", ValorONulo(almuerzo));
                cmd.Parameters.AddWithValue("@la_once", ValorONulo(once));
                cmd.Parameters.AddWithValue("@cena", ValorONulo(cena));
                cmd.Parameters.AddWithValue("@colacion", ValorONulo(colacion));
                cmd.Parameters.AddWithValue("@institucion", institucion.ToUpper());
                cmd.Parameters.AddWithValue("@estrato", estrato);
                cmd.Parameters.AddWithValue("@fecha_ingreso", fecha_ingreso);
                cmd.Parameters.AddWithValue("@bono_produccion", derecho_bono);
                cmd.ExecuteNonQuery();
                conn.Close();
                exito = true;

            }
            catch (SqlException sqle)
            {
                // 2627 is SQL Server's error for a duplicate primary or unique key; any other
                // server error is shown with its number in the title.
                if (sqle.Number == 2627)
                    MessageBox.Show("El codigo ya existe, ingrese uno distino", "Codigo Existente",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show("Error al insertar los datos\n" + sqle.Message, "Error con la BD,Numero:" +
                        sqle.Number.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                exito = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                exito = false;
            }
            finally
            {
                conn.Close();
            }
            return exito;
        }

        /// <summary>
        /// Updates the meals, institucion, estrato, fecha_ingreso and bono_produccion of the row
        /// matched by codigo_lugar_trabajo and programa; the key columns are not changed. Returns
        /// true even when no row matched, because the row count from ExecuteNonQuery is not
        /// checked.
        /// </summary>
        public bool Modificar(string cod_lugar_trabajo, string programa, string desayuno, string almuerzo, string once, 
            string cena, string colacion, string institucion, string estrato, string fecha_ingreso, string derecho_bono)
        {
            bool exito = false;
            SqlConnection conn = null;
            // Same empty-to-NULL rule as Insertar: a blank meal field clears the stored count.
            if (desayuno.Equals(""))
                desayuno = "null";
            if (almuerzo.Equals(""))
                almuerzo = "null";
            if (once.Equals(""))
                once = "null";
            if (cena.Equals(""))
                cena = "null";
            if (colacion.Equals(""))
                colacion = "null";
            try
            {
                conn = S_ConexionBD.getConexion();
                conn.Open();
                SqlCommand cmd = new SqlCommand("update raciones set desayuno=@desayuno, almuerzo=@almuerzo, " +
                    "la_once=@la_once, cena=@cena, colacion=@colacion, institucion=@institucion, estrato=@estrato, " +
                    "fecha_ingreso=@fecha_ingreso,bono_produccion=@bono_produccion" +
                    " where codigo_lugar_trabajo=@codigo_lugar_trabajo and programa=@programa", conn);
                cmd.Parameters.AddWithValue("@desayuno", ValorONulo(desayuno));
                cmd.Parameters.AddWithValue("@almuerzo", ValorONulo(almuerzo));
                cmd.Parameters.AddWithValue("@la_once", ValorONulo(once));
                cmd.Parameters.AddWithValue("@cena", ValorONulo(cena));
                cmd.Parameters.AddWithValue("@colacion", ValorONulo(colacion));
                // institucion is upper-cased as on insert, while programa below goes into the
                // WHERE clause unchanged.
                cmd.Parameters.AddWithValue("@institucion", institucion.ToUpper());
                cmd.Parameters.AddWithValue("@estrato", estrato);
                cmd.Parameters.AddWithValue("@fecha_ingreso", fecha_ingreso);
                cmd.Parameters.AddWithValue("@bono_produccion", derecho_bono);
                cmd.Parameters.AddWithValue("@codigo_lugar_trabajo", cod_lugar_trabajo);
                cmd.Parameters.AddWithValue("@programa", programa);
                cmd.ExecuteNonQuery();
                conn.Close();
                exito = true;
            }
            catch (SqlException sqle)
            {
                MessageBox.Show("Error al actualizar los datos\n" + sqle.Message, "Error con la BD,Número:" +
                    sqle.Number.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                exito = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                exito = false;
            }
            finally
            {
                // The null check covers a failure inside getConexion, before conn is assigned.
                if (conn != null) conn.Close();
            }
            return exito;
        }

        /// <summary>
        /// Deletes the raciones row for the given codigo_lugar_trabajo and programa. Returns true
        /// when the statement completes, whether or not a row was removed, and false after telling
        /// the user about any failure.
        /// </summary>
        public bool Eliminar(string cod_lugar_trabajo, string programa)
        {
            bool exito = false;
            SqlConnection conn = null;
            try
            {
                conn = S_ConexionBD.getConexion();
                conn.Open();
                SqlCommand cmd = new SqlCommand("delete from raciones where codigo_lugar_trabajo=" +
                    "@codigo_lugar_trabajo and programa=@programa;", conn);
                cmd.Parameters.AddWithValue("@codigo_lugar_trabajo", cod_lugar_trabajo);
                cmd.Parameters.AddWithValue("@programa", programa);
                cmd.ExecuteNonQuery();
                conn.Close();
                exito = true;
            }
            catch (SqlException sqle)
            {
                //dependencia con otras tablas
                if (sqle.Number == 547)
                {
                    // 547 is SQL Server's constraint-conflict error; here another table still
                    // references the row. The dependency list is filled by looking for a
                    // constraint name in the message, and only FK_programa_person_raciones is
                    // recognised, so any other reference shows an empty list.
                    string dependencia = "";
                    if (sqle.Message.Contains("FK_programa_person_raciones"))
                        dependencia += "\nExisten Raciones del Personal que dependen de las raciones de éste "
                            + "establecimiento";
                    // Answering Yes opens the Ayuda form non-modally, with search instructions
                    // built from the same key so the user can find the dependent personnel rows.
                    // Either way the method returns false.
                    DialogResult respuesta = MessageBox.Show("No puede eliminar, todavía dependencia con "+
                        "estas raciones.\nDependencias:"+dependencia+"\n\n¿Desea Ayuda?",
                        "Existe dependencia con estas raciones",MessageBoxButtons.YesNo,MessageBoxIcon.Error);
                    if (respuesta == DialogResult.Yes)
                    {
                        Ayuda ayuda = new Ayuda("Ayuda para eliminar las Raciones del personal", "Vaya a "+
                            "Personal>Personal>Raciones>Buscar...\nIngrese el "+
                            "Código lugar de trabajo:" +  cod_lugar_trabajo + " y "+
                            "Programa:" + programa + " para buscar\nEncontrará la "+
                            "lista de Raciones del Personal que dependen de la raciones "+
                            "que desea eliminar", null);

                        ayuda.Show();
                    }
                }
                else
                    MessageBox.Show("Error al borrar los datos\n" + sqle.Message,
                        "Error con la BD,Número:" + sqle.Number.ToString(), MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                exito = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                exito = false;
            }
            finally
            {
                if (conn != null) conn.Close();
            }
            return exito;
        }

        /// <summary>
        /// Validates every row of an imported table by column position before anything is written,
        /// and throws S_Excepcion at the first bad row; returning normally means all rows passed.
        /// Expected order: 0 codigo_lugar_trabajo, 1 programa, 2 desayuno, 3 almuerzo, 4 once, 5
        /// cena, 6 colacion, 7 institucion, 8 estrato, 9 fecha_ingreso, 10 bono. A table with fewer
        /// than eleven columns fails on its first row.
        /// </summary>
        public void verificarImportacion(DataTable dt)
        {
            string contexto = "";
            try
            {
                string codigo_lugar_trabajo, programa, desayuno, almuerzo, once, cena, colacion;
                string institucion, estrato, fecha_ingreso, derecho_bono;
                foreach (DataRow row in dt.Rows)
                {
                    // contexto is refreshed before the checks so the outer catch can name the
                    // offending row. It stays empty if the failure comes before the first row is
                    // read.
                    contexto = "Código Lugar de Trabajo:" + row[0].ToString() + " Programa: " + row[1].ToString() + " Desayuno: " + row[2].ToString() +
                        " Almuerzo: " + row[3].ToString() + " Once: " + row[4].ToString() + " Cena: " + row[5].ToString() + " Colación: " + row[6].ToString() +
                        " Institución: " + row[7].ToString() + " Estrato: " + row[8].ToString() +
                        " Fecha Ingreso: " + row[9].ToString() + " Bono Producción: " + row[10].ToString();
                    codigo_lugar_trabajo = row[0].ToString();
                    programa = row[1].ToString();
                    desayuno = row[2].ToString();
                    almuerzo = row[3].ToString();
                    once = row[4].ToString();
                    cena = row[5].ToString();
                    colacion = row[6].ToString();
                    institucion = row[7].ToString();
                    estrato = row[8].ToString();
                    fecha_ingreso = row[9].ToString();
                    derecho_bono = row[10].ToString();
                    //verificación codigo
                    if (codigo_lugar_trabajo.Equals(""))
                        throw new S_Excepcion("E", "El código de lugar de trabajo no puede estar vacío");
                    // Length is checked before parsing, so "1234567" fails here; int.Parse then
                    // rejects non-digits. A leading sign also passes int.Parse, so "-12" is
                    // accepted.
                    if (codigo_lugar_trabajo.Length > 6)
                        throw new S_Excepcion("E", "El código de lugar de trabajo debe tener hasta 6 dígitos");
                    try
                    {
                        int.Parse(codigo_lugar_trabajo);
                    }
                    catch
                    {
                        throw new S_Excepcion("E", "El código de lugar de trabajo debe ser numérico");
                    }
                    if (programa.Length > 6)
                        throw new S_Excepcion("E", "El Programa debe tener hasta 6 carácteres");

                    // desayuno is mandatory: unlike the other meals it has no empty-string branch,
                    // so "" fails short.Parse. The five-character limit does not keep every value
                    // in range: "99999" exceeds 32767 and is rejected by the parse instead.
                    if (desayuno.Length > 5)
                        throw new S_Excepcion("E", "El desayuno no debe tener más de 5 dígitos");
                    try
                    {
                        short.Parse(desayuno);
                    }
                    catch
                    {
                        throw new S_Excepcion("E", "El desayuno debe ser numérico");
                    }
                    // The remaining meals may be blank; the empty branches leave the value as it
                    // is. Only non-empty values must be numeric and at most five characters.
                    if (almuerzo.Equals(""))
                        almuerzo = "";
                    else
                    {
                        if (almuerzo.Length > 5)
                            throw new S_Excepcion("E", "El almuerzo no debe tener más de 5 dígitos");
                        try
                        {
                            short.Parse(almuerzo);
                        }
                        catch
                        {
                            throw new S_Excepcion("E", "El almuerzo debe ser numérico");
                        }
                    }
                    if (once.Equals(""))
                        once = "";
                    else
                    {
                        if (once.Length > 5)
                            throw new S_Excepcion("E", "La once no debe tener más de 5 dígitos");
                        try
                        {
                            short.Parse(once);
                        }
                        catch
                        {
                            throw new S_Excepcion("E", "La once debe ser numérica");
                        }
                    }
                    if (cena.Equals(""))
                        cena = "";
                    else
                    {
                        if (cena.Length > 5)
                            throw new S_Excepcion("E", "La cena no debe tener más de 5 dígitos");
                        try
                        {
                            short.Parse(cena);
                        }
                        catch
                        {
                            throw new S_Excepcion("E", "La cena debe ser numérica");
                        }
                    }
                    if (colacion.Equals(""))
                        colacion = "";
                    else
                    {
                        if (colacion.Length > 5)
                            throw new S_Excepcion("E", "La colacion no debe tener más de 5 dígitos");
                        try
                        {
                            short.Parse(colacion);
                        }
                        catch
                        {
                            throw new S_Excepcion("E", "La colación debe ser numérico");
                        }
                    }
                    // institucion is required and limited to 20 characters, matching the
                    // VarChar(20) parameter used when the rows are saved.
                    if (institucion.Equals(""))
                        throw new S_Excepcion("E", "La institución no debe estar vacía");
                    if (institucion.Length > 20)
                        throw new S_Excepcion("E", "Si es escuela o no no debe tener más de 20 carácteres.");
                    // estrato follows the same rule as desayuno: required, at most five
                    // characters, and parsable as short.
                    if (estrato.Equals(""))
                        throw new S_Excepcion("E", "El estrato no debe estar vacío");
                    if (estrato.Length > 5)
                        throw new S_Excepcion("E", "El estrato no debe tener más de 5 dígitos");
                    try
                    {
                        short.Parse(estrato);
                    }
                    catch
                    {
                        throw new S_Excepcion("E", "El estrato debe ser numérico");
                    }
                    // Dates must match dd-MM-yyyy exactly: two-digit day and month, a four-digit
                    // year and hyphens, ten characters in all. A day without a leading zero is
                    // rejected. The null provider means the current culture is used.
                    if (fecha_ingreso.Length > 10)
                        throw new S_Excepcion("E", "La fecha de ingreso no debe tener más de 10 dígitos");
                    try
                    {
                        DateTime.ParseExact(fecha_ingreso, "dd-MM-yyyy", null);
                    }
                    catch
                    {
                        throw new S_Excepcion("E", "La fecha debe estar en formato dd-mm-aaaa");
                    }
                    // bono_produccion may be empty or one character; its content is not checked
                    // against S or N here.
                    if (derecho_bono.Length > 1)
                        throw new S_Excepcion("E", "El bono de produccion no debe tener más de 1 carácter. (S/N)");
                }
            }
            catch
            {
                // Every exception from the loop, including the specific S_Excepcion messages
                // above, ends up here and is replaced by one generic S_Excepcion that carries only
                // the row context.
                throw new S_Excepcion("E", "Se produjo un error al verificar los datos, el error corresponde al movimiento del mes:\n" + contexto);
            }
        }

        /// <summary>
        /// Writes the rows of dt to raciones, updating rows whose key already exists and inserting
        /// the rest; on any failure it tells the user and rethrows a plain Exception. It expects dt
        /// to have passed verificarImportacion and to use the column names of the select below,
        /// because the adapter parameters bind to rows by source column name.
        /// </summary>
        public void setImportacion(DataTable dt)
        {
            SqlConnection conn = null;
            try
            {
                // The connection is not opened here; Fill and Update open and close it themselves
                // when it is closed.
                conn = S_ConexionBD.getConexion();
                //obteniendo datos de la bd
                SqlDataAdapter da = new SqlDataAdapter("select codigo_lugar_trabajo, programa, desayuno, almuerzo, la_once, cena, "
                    + "colacion, institucion, estrato, fecha_ingreso, bono_produccion from raciones", conn);
                // Snapshot of the stored table. Its rows load as Unchanged, so Update acts only on
                // the rows imported from dt later.
                DataTable dt_bd = new DataTable();
                da.Fill(dt_bd);
                //comparando los datos
                foreach (DataRow row in dt.Rows)
                {
                    // Every row is first brought to Unchanged because SetModified and SetAdded
                    // below are only allowed on Unchanged rows.
                    if (!(row.RowState == DataRowState.Unchanged))
                        row.AcceptChanges();
                    for (int j = 0; j < dt_bd.Rows.Count; j++)
                    {
                        // Keys are compared as upper-cased text on codigo_lugar_trabajo and
                        // programa, so a file row with programa "abc" matches a stored "ABC" and
                        // becomes an update. dt_bd also holds rows imported on earlier passes, so
                        // a key repeated inside dt matches its own earlier copy.
                        if (dt_bd.Rows[j][0].ToString().ToUpper().Equals(row[0].ToString().ToUpper()) && dt_bd.Rows[j][1].ToString().ToUpper().Equals(row[1].ToString().ToUpper())
                            && row.RowState == DataRowState.Unchanged)
                        {
                            row.SetModified();
                            break;
                        }
                    }
                    // With no match the row is still Unchanged, so it is marked Added and becomes
                    // an insert.
                    if (row.RowState == DataRowState.Unchanged)
                        row.SetAdded();
                    // ImportRow keeps the copy's Modified or Added state, which the filtered
                    // Select calls below rely on; the adapter writes only the copies in dt_bd.
                    dt_bd.ImportRow(row);
                }
                //conectar comandos
                da.UpdateCommand = new SqlCommand("update raciones set desayuno=@desayuno, almuerzo=@almuerzo, la_once=@la_once,  cena=@cena, "
                    + "colacion=@colacion, institucion=@institucion, estrato=@estrato, fecha_ingreso=@fecha_ingreso,  bono_produccion=@bono_produccion"
                    + " where codigo_lugar_trabajo=@codigo_lugar_trabajo and programa=@programa ", conn);
                // Each parameter names its source column, so the adapter fills it from the current
                // value of each row it sends. The sizes mirror the limits checked in
                // verificarImportacion.
                da.UpdateCommand.Parameters.Add("@codigo_lugar_trabajo", SqlDbType.Int, 6, "codigo_lugar_trabajo");
                da.UpdateCommand.Parameters.Add("@programa", SqlDbType.VarChar, 6, "programa");
                da.UpdateCommand.Parameters.Add("@desayuno", SqlDbType.SmallInt, 5, "desayuno");
                da.UpdateCommand.Parameters.Add("@almuerzo", SqlDbType.SmallInt, 5, "almuerzo");
                da.UpdateCommand.Parameters.Add("@la_once", SqlDbType.SmallInt, 5, "la_once");
                da.UpdateCommand.Parameters.Add("@cena", SqlDbType.SmallInt, 5, "cena");
                da.UpdateCommand.Parameters.Add("@colacion", SqlDbType.SmallInt, 5, "colacion");
                da.UpdateCommand.Parameters.Add("@institucion", SqlDbType.VarChar, 20, "institucion");
                da.UpdateCommand.Parameters.Add("@estrato", SqlDbType.SmallInt, 5, "estrato");
                da.UpdateCommand.Parameters.Add("@fecha_ingreso", SqlDbType.SmallDateTime, 10, "fecha_ingreso");
                da.UpdateCommand.Parameters.Add("@bono_produccion", SqlDbType.VarChar, 1, "bono_produccion");

                // The insert binds the same eleven columns, including the two key columns.
                da.InsertCommand = new SqlCommand("insert into raciones (codigo_lugar_trabajo, programa, desayuno, almuerzo, la_once, cena, colacion, institucion, estrato, fecha_ingreso, bono_produccion ) "+
                    " values (@codigo_lugar_trabajo, @programa, @desayuno, @almuerzo, @la_once, @cena, @colacion, @institucion, @estrato, @fecha_ingreso, @bono_produccion)", conn);
                da.InsertCommand.Parameters.Add("@codigo_lugar_trabajo", SqlDbType.Int, 6, "codigo_lugar_trabajo");
                da.InsertCommand.Parameters.Add("@programa", SqlDbType.VarChar, 6, "programa");
                da.InsertCommand.Parameters.Add("@desayuno", SqlDbType.SmallInt, 5, "desayuno");
                da.InsertCommand.Parameters.Add("@almuerzo", SqlDbType.SmallInt, 5, "almuerzo");
                da.InsertCommand.Parameters.Add("@la_once", SqlDbType.SmallInt, 5, "la_once");
                da.InsertCommand.Parameters.Add("@cena", SqlDbType.SmallInt, 5, "cena");
                da.InsertCommand.Parameters.Add("@colacion", SqlDbType.SmallInt, 5, "colacion");
                da.InsertCommand.Parameters.Add("@institucion", SqlDbType.VarChar, 20, "institucion");
                da.InsertCommand.Parameters.Add("@estrato", SqlDbType.SmallInt, 5, "estrato");
                da.InsertCommand.Parameters.Add("@fecha_ingreso", SqlDbType.SmallDateTime, 10, "fecha_ingreso");
                da.InsertCommand.Parameters.Add("@bono_produccion", SqlDbType.VarChar, 1, "bono_produccion");
                // Updates are sent before inserts, each set through its own Update call. An update
                // that affects no row raises DBConcurrencyException, for example when a key
                // repeated in the file made its first copy Added and a later copy Modified,
                // because that insert has not run yet.
                da.Update(dt_bd.Select(null, null, DataViewRowState.ModifiedCurrent));
                da.Update(dt_bd.Select(null, null, DataViewRowState.Added));
            }
            catch (DBConcurrencyException)
            {
                // Concurrency failures get a hint about repeated values. Rows sent before the
                // failing one remain written, since no transaction wraps the two Update calls.
                MessageBox.Show("Error de Concurrencia, revise que no existan valores repetidos.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // A bare Exception is rethrown so the caller sees the failure after the user has
                // already been told.
                throw new Exception();
            }
            catch (Exception ex)
            {
                // The full message goes to the console and is shown only if the user asks for it;
                // the import then aborts with a bare Exception.
                Console.WriteLine(ex.Message);
                DialogResult d_result = MessageBox.Show("No se puede realizar la importación de datos\n¿Desea mayor información al respecto?", "¿Desea más información?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (d_result == DialogResult.Yes)
                    MessageBox.Show(ex.Message);
                throw new Exception();
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }
    }
}
