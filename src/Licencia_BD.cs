/*
 * Records leaves (licencia) and spreads each leave's days into monthly ausencia rows of tipo 'L'
 * and movimiento rows with code 3, all tied to the employee and a fecha_ingreso. InsertarDatos
 * stores the leave and then calls InsertaLicenciaAusencia to split the days by month.
 * EliminarDatos deletes the leave, has EliminaLicenciaAusencia wipe every monthly row for that
 * employee and fecha_ingreso, then rebuilds them from the leaves that remain. Each statement opens
 * and closes the connection by itself with no transaction, so a failure part way keeps the rows
 * already written. The helpers show a message and rethrow, and the public methods turn that into
 * false.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using Util;
using System.Windows.Forms;

namespace GestionRemuneraciones
{
    public class Licencia_BD
    {
        /// <summary>
        /// inicio, termino and ingreso must be dd-MM-yyyy text, because InsertaLicenciaAusencia
        /// parses them with that exact format; the licencia insert receives the same strings
        /// unchanged.
        /// </summary>
        public Boolean InsertarDatos(String cod_empleado, String tipo_lic, String inicio, String termino, String dias, String ingreso)
        {
            Boolean estado = false;

            SqlConnection conexion = null;

            try
            {
                conexion = S_ConexionBD.getConexion();

                conexion.Open();


                SqlCommand comando = new SqlCommand("insert into licencia(cod_empleado,tipo_licencia,fecha_inicio,fecha_termino,dias,fecha_ingreso) values(@cod_empleado,@tipo_licencia,@inicio,@termino,@dias,@ingreso);", conexion);
                comando.Parameters.AddWithValue("@cod_empleado", cod_empleado);
                comando.Parameters.AddWithValue("@tipo_licencia", tipo_lic);
                comando.Parameters.AddWithValue("@inicio", inicio);
                comando.Parameters.AddWithValue("@termino", termino);
                comando.Parameters.AddWithValue("@dias", dias);
                comando.Parameters.AddWithValue("@ingreso", ingreso);

                comando.ExecuteNonQuery();
                // The connection is closed before the monthly split, which fetches and opens its
                // own; the finally block closes it again, which SqlConnection allows.
                conexion.Close();
                
                // If the split fails it has already shown its own message and rethrown a plain
                // Exception, so control lands in the general catch below, which shows that text
                // and returns false while the licencia row stays inserted.
                InsertaLicenciaAusencia(cod_empleado, inicio, termino, dias, ingreso);

                estado = true;
            }
            catch (SqlException ex)
            {
                // Only SQL errors from the licencia insert reach this branch, because the split
                // wraps its own errors; 2627 is reported as an already existing leave.
                if (ex.Number == 2627)
                    MessageBox.Show("La licencia ya existe!", "Licencia Existente", MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show("Error al insertar los datos\n" + ex.Message, "Error con la BD,Número:" + ex.Number, MessageBoxButtons.OK, MessageBoxIcon.Error);
                estado = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                estado = false;
            }
            finally
            {
                if (conexion != null) conexion.Close();
            }


            return estado;
        }

        /// <summary>
        /// All six values must match the stored row; if none matches, nothing is deleted, the
        /// monthly rows are still wiped and rebuilt, and true is returned.
        /// </summary>
        public Boolean EliminarDatos(String cod_empleado, String tipo_licencia, String inicio, String termino, String dias, String ingreso)
        {
            Boolean estado = false;

            SqlConnection conexion = null;

            try
            {
                conexion = S_ConexionBD.getConexion();

                conexion.Open();

                SqlCommand comando = new SqlCommand("delete from licencia where cod_empleado=@cod_empleado and tipo_licencia=@tipo_licencia and fecha_inicio=@inicio and fecha_termino=@termino and dias=@dias and fecha_ingreso=@ingreso;", conexion);
                comando.Parameters.AddWithValue("@cod_empleado", cod_empleado);
                comando.Parameters.AddWithValue("@tipo_licencia", tipo_licencia);
                comando.Parameters.AddWithValue("@inicio", inicio);
                comando.Parameters.AddWithValue("@termino", termino);
                comando.Parameters.AddWithValue("@dias", dias);
                comando.Parameters.AddWithValue("@ingreso", ingreso);


                comando.ExecuteNonQuery();
                conexion.Close();
                
                // Order matters: the licencia row is deleted first so the query below no longer
                // returns it and its months are not rebuilt.
                EliminaLicenciaAusencia(cod_empleado, ingreso);

                // Las ausencias y movimientos no dicen de qué licencia son: se vuelven a agregar los de las otras licencias con la misma fecha de ingreso
                DataTable otras = new DataTable();
                // Style 105 formats the dates as dd-mm-yyyy, the text InsertaLicenciaAusencia
                // parses with ParseExact; SqlDataAdapter.Fill opens and closes the closed
                // connection by itself.
                comando = new SqlCommand("select convert(varchar,fecha_inicio,105), convert(varchar,fecha_termino,105), dias from licencia where cod_empleado=@cod_empleado and fecha_ingreso=@ingreso;", conexion);
                comando.Parameters.AddWithValue("@cod_empleado", cod_empleado);
                comando.Parameters.AddWithValue("@ingreso", ingreso);
                new SqlDataAdapter(comando).Fill(otras);
                foreach (DataRow otra in otras.Rows)
                    InsertaLicenciaAusencia(cod_empleado, otra[0].ToString(), otra[1].ToString(), otra[2].ToString(), ingreso);
                
                // true means the leave was removed and the monthly rows of the remaining leaves
                // were written without error.
                estado = true;
            }
            catch (SqlException ex)
            {
                // This also receives SqlExceptions rethrown by EliminaLicenciaAusencia after it
                // showed its own message, so the user can get two messages for one failure.
                MessageBox.Show("Error al borrar los datos\n" + ex.Message, "Error con la BD,Número:" + ex.Number, MessageBoxButtons.OK, MessageBoxIcon.Error);
                estado = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                estado = false;
            }
            finally
            {
                if (conexion != null) conexion.Close();
            }

            return estado;
        }
        
        /**
         * Inserta las ausencias por licencia de acuerdo a la fecha de ingreso y lo que le queda del mes
         */
        public void InsertaLicenciaAusencia(String cod_empleado, String inicio, String termino, String dias, String ingreso)
        {
            // The days are split into one ausencia and one movimiento row per calendar month, with
            // three cases chosen by where TInicio and TTermino fall relative to Ingreso's month.
            // Every row carries Ingreso as fecha_ingreso so EliminaLicenciaAusencia can find it
            // again.
            SqlConnection conexion=null;

            try
            {
                 conexion = S_ConexionBD.getConexion();

                 // Parsing normalises the code, e.g. "007" becomes "7", and a non-numeric code
                 // throws before anything is written; the result is concatenated into the
                 // statements.
                 cod_empleado = long.Parse(cod_empleado).ToString();

                 // Text not in exact dd-MM-yyyy form throws FormatException here, before any row
                 // is written, and goes to the catch at the end.
                 DateTime TInicio = DateTime.ParseExact(inicio, "dd-MM-yyyy", null);
                 DateTime TTermino = DateTime.ParseExact(termino, "dd-MM-yyyy", null);
                 DateTime Ingreso = DateTime.ParseExact(ingreso, "dd-MM-yyyy", null);

                 // intDias is the running count of days still to place; each month written
                 // subtracts from it.
                 int intDias = int.Parse(dias);

                 /*
                     * En caso de que la licencia este en el mismo mes de ingreso
                     */
                 if (TTermino <= new DiasMes().GetLastDayOfMonth(Ingreso) && TInicio>=new DiasMes().GetFirstDayOfMonth(Ingreso))
                {
                    // The given dias string goes in unchanged, without the 31-day adjustment used
                    // below; year and month come from TInicio, which in this case lies in
                    // Ingreso's month.
                    conexion.Open();

                    SqlCommand comando = new SqlCommand("insert into ausencia(cod_empleado,dias,agno,mes,tipo,fecha_ingreso) values("+
                            cod_empleado + "," + dias + "," + TInicio.Year +"," + TInicio.Month + ",'L','" + Ingreso + "')", conexion);
                    comando.ExecuteNonQuery();
                    conexion.Close();
                    conexion.Open();
                    // Dates are concatenated with DateTime's default ToString(), so their text
                    // follows the current culture and the server has to accept that form.
                    comando = new SqlCommand("insert into movimiento(cod_empleado,agno,mes,codigo_movimiento,fecha_inicio,fecha_fin,fecha_ingreso) values(" +
                            cod_empleado + "," + TInicio.Year + "," + TInicio.Month + ",3,'" + TInicio + "','" + TTermino + "','" + Ingreso + "')", conexion);
                    comando.ExecuteNonQuery();
                    conexion.Close();
                }
                        /**
                         * En caso de que la licencia comience en un mes anterior al de ingreso
                         * */
                else if (TInicio < new DiasMes().GetFirstDayOfMonth(Ingreso))
                {
                    // dif spans the first to the last day of Ingreso's month, so fecha_diferencia
                    // is the month length, e.g. 31 or 30.
                    TimeSpan dif = new DiasMes().GetLastDayOfMonth(Ingreso) - new DiasMes().GetFirstDayOfMonth(Ingreso);
                    int fecha_diferencia = (dif.Days)+1;

                    // If the remaining days fit in Ingreso's month they are all placed there from
                    // its first day; intDias then drops to zero or below (20 days in a 30-day
                    // month leave -10), so the loop and tail below write nothing more.
                    if (intDias <= fecha_diferencia)
                    {

                        conexion.Open();

                        SqlCommand comando = new SqlCommand("insert into ausencia(cod_empleado,dias,agno,mes,tipo,fecha_ingreso) values("+
                            cod_empleado+","+intDias+","+Ingreso.Year+","+Ingreso.Month+",'L','"+Ingreso+"')", conexion);

                        comando.ExecuteNonQuery();
                        conexion.Close();
                        conexion.Open();
                        comando = new SqlCommand("insert into movimiento(cod_empleado,agno,mes,codigo_movimiento,fecha_inicio,fecha_fin,fecha_ingreso) values("+
                            cod_empleado+","+Ingreso.Year+","+Ingreso.Month+",3,'"+new DiasMes().GetFirstDayOfMonth(Ingreso)+"','"+new DiasMes().GetFirstDayOfMonth(Ingreso).AddDays(intDias-1)+"','"+Ingreso+"')", conexion);
                        comando.ExecuteNonQuery();
                        conexion.Close();

                        intDias -= fecha_diferencia;

                        if (fecha_diferencia < 0) fecha_diferencia = 0;
                    }
                    else if (intDias > fecha_diferencia)
                    {
                        // A 31-day month is recorded as 30 days while one more day is also taken
                        // from intDias, so it uses up 31 of the total. Example: 70 days in a
                        // 31-day month records 30 and leaves 39.
                        if (dif.Days + 1 > 30)
                        {
                            fecha_diferencia--;
                            intDias--;
                        }
                        conexion.Open();
                        

                        SqlCommand comando = new SqlCommand("insert into ausencia(cod_empleado,dias,agno,mes,tipo,fecha_ingreso) values("+
                            cod_empleado+","+fecha_diferencia+","+Ingreso.Year+","+Ingreso.Month+",'L','"+Ingreso+"')",conexion);

                        comando.ExecuteNonQuery();
                        conexion.Close();
                        conexion.Open();
                        comando = new SqlCommand("insert into movimiento(cod_empleado,agno,mes,codigo_movimiento,fecha_inicio,fecha_fin,fecha_ingreso) values("+
                            cod_empleado+","+Ingreso.Year+","+Ingreso.Month+",3,'"+new DiasMes().GetFirstDayOfMonth(Ingreso)+"','"+new DiasMes().GetFirstDayOfMonth(Ingreso).AddDays(fecha_diferencia-1)+
                            "','"+Ingreso+"')", conexion);

                        comando.ExecuteNonQuery();
                        conexion.Close();

                        intDias -= fecha_diferencia;
                    }

                    // From here the leave continues month by month, starting after Ingreso's
                    // month; datetime holds the month being filled and is still read by the tail
                    // after the loop.
                    DateTime datetime = Ingreso;
                    datetime = datetime.AddMonths(1);

                    dif = new DiasMes().GetLastDayOfMonth(datetime) - new DiasMes().GetFirstDayOfMonth(datetime);
                    fecha_diferencia = (dif.Days) + 1;

                    // Only months the remaining days can fill completely are written here, and the
                    // next month's length is read at the end of each pass. Example: 39 days left
                    // and a 30-day next month writes 30 and leaves 9, which is short of the
                    // following month, so the loop stops.
                    while (intDias >= fecha_diferencia && fecha_diferencia != 0)
                    {
                        dif = new DiasMes().GetLastDayOfMonth(datetime) - new DiasMes().GetFirstDayOfMonth(datetime);
                        fecha_diferencia = (dif.Days) + 1;

                        if (dif.Days + 1 > 30)
                        {
                            fecha_diferencia--;
                            intDias--;
                        }

                        conexion.Open();

                        SqlCommand comando = new SqlCommand("insert into ausencia(cod_empleado,dias,agno,mes,tipo,fecha_ingreso) values(" +
                                cod_empleado + "," + fecha_diferencia + "," + datetime.Year + "," + datetime.Month + ",'L','" + Ingreso + "')", conexion);
                        comando.ExecuteNonQuery();
                        conexion.Close();
                        conexion.Open();
                        comando = new SqlCommand("insert into movimiento(cod_empleado,agno,mes,codigo_movimiento,fecha_inicio,fecha_fin,fecha_ingreso) values("+
                            cod_empleado+","+datetime.Year+","+datetime.Month+",3,'"+new DiasMes().GetFirstDayOfMonth(datetime)+"','"+new DiasMes().GetFirstDayOfMonth(datetime).AddDays(fecha_diferencia-1)+"','"+Ingreso+"')", conexion);
                        comando.ExecuteNonQuery();
                        conexion.Close();

                        // For a 31-day month, intDias already lost one extra day above, so
                        // subtracting fecha_diferencia (30) consumes 31 days.
                        intDias -= fecha_diferencia;
                        if (fecha_diferencia < 0) fecha_diferencia = 0;

                        datetime = datetime.AddMonths(1);
                        dif = new DiasMes().GetLastDayOfMonth(datetime) - new DiasMes().GetFirstDayOfMonth(datetime);
                        fecha_diferencia = (dif.Days) + 1;
                    }
                    
                    
                    /**
                     * Si la licencia termina despues de la fecha de ingreso y quedan dias,
                     * inserta los dias restantes en el mes siguiente.
                     */
                    if (TTermino > Ingreso && intDias > 0)
                    {
                        // Leftover days, fewer than a full month, go into the month held in
                        // datetime, starting on its first day; fecha_diferencia is recomputed as
                        // TTermino's day of the month and subtracted after the insert.
                        dif = TTermino.Subtract(new DiasMes().GetFirstDayOfMonth(TTermino));
                        fecha_diferencia = (dif.Days) + 1;

                        conexion.Open();
                        
                        SqlCommand comando = new SqlCommand("insert into ausencia(cod_empleado,dias,agno,mes,tipo,fecha_ingreso) values(" +
                                    cod_empleado + "," + intDias + "," + datetime.Year +
                                    "," + datetime.Month + ",'L','" + Ingreso + "')", conexion);

                        comando.ExecuteNonQuery();
                        conexion.Close();

                        conexion.Open();
                        comando = new SqlCommand("insert into movimiento(cod_empleado,agno,mes,codigo_movimiento,fecha_inicio,fecha_fin,fecha_ingreso) values("+
                            cod_empleado+","+datetime.Year+","+datetime.Month+",3,'"+new DiasMes().GetFirstDayOfMonth(datetime)+"','"+new DiasMes().GetFirstDayOfMonth(datetime).AddDays(intDias-1)+"','"+Ingreso+"')", conexion);
                        comando.ExecuteNonQuery();
                        conexion.Close();

                        intDias -= fecha_diferencia;
                    }
                        /**
                         * En otro caso, si aun quedan dias de licencia, los inserta en el mes siguiente.
                         */
                    else
                    {
                        // Without a later TTermino, leftover days still go to the month held in
                        // datetime, from its first day.
                        if (intDias > 0)
                        {
                            conexion.Open();
                            
                            SqlCommand comando = new SqlCommand("insert into ausencia(cod_empleado,dias,agno,mes,tipo,fecha_ingreso) values(" +
                                        cod_empleado + "," + intDias + "," + datetime.Year + "," +
                                        datetime.Month + ",'L','" + Ingreso + "')", conexion);

                            comando.ExecuteNonQuery();
                            conexion.Close();

                            conexion.Open();
                            comando = new SqlCommand("insert into movimiento(cod_empleado,agno,mes,codigo_movimiento,fecha_inicio,fecha_fin,fecha_ingreso) values("+
                            cod_empleado+","+datetime.Year+","+datetime.Month+",3,'"+new DiasMes().GetFirstDayOfMonth(datetime)+"','"+new DiasMes().GetFirstDayOfMonth(datetime).AddDays(intDias-1)+"','"+Ingreso+"')", conexion);
                            comando.ExecuteNonQuery();
                            conexion.Close();

                            intDias -= fecha_diferencia;
                        }
                    }
                }
                    /**
                     * En otro caso se calcula desde la fecha de inicio de la licencia hasta el fin del mes de ingreso,
                     * y luego mes a mes con los dias restantes.
                     */ 
                else
                {
                    // Last case: TInicio is on or after the first of Ingreso's month but the leave
                    // ends after that month, so only the days from TInicio to the month's end are
                    // placed there. Example: TInicio on day 20 of a 31-day month gives dif 11 and
                    // fecha_diferencia 12, which the 31-day rule lowers to 11 while intDias also
                    // drops by one.
                    TimeSpan dif = new DiasMes().GetLastDayOfMonth(Ingreso) - TInicio;
                    int fecha_diferencia = 0;

                    // When TInicio is after the end of Ingreso's month, dif is negative and its
                    // sign is dropped, so the count becomes the size of that gap plus one.
                    if (dif.Days < 0)
                        fecha_diferencia = ((dif.Days)*-1) + 1;
                    else
                        fecha_diferencia = (dif.Days)+1;

                    // Same 31-day rule as in the previous case, applied to Ingreso's month.
                    if ((new DiasMes().GetLastDayOfMonth(Ingreso) - new DiasMes().GetFirstDayOfMonth(Ingreso)).Days +1 > 30)
                    {
                        fecha_diferencia--;
                        intDias--;
                    }
                    conexion.Open();
                    

                    SqlCommand comando = new SqlCommand("insert into ausencia(cod_empleado,dias,agno,mes,tipo,fecha_ingreso) values(" +
                            cod_empleado + "," + fecha_diferencia + "," + Ingreso.Year + "," +
                        Ingreso.Month + ",'L','" + Ingreso + "')", conexion);

                    comando.ExecuteNonQuery();
                    conexion.Close();

                    conexion.Open();
                    // Here the movimiento starts at TInicio itself rather than the first of the
                    // month, and ends fecha_diferencia - 1 days later.
                    comando = new SqlCommand("insert into movimiento(cod_empleado,agno,mes,codigo_movimiento,fecha_inicio,fecha_fin,fecha_ingreso) values("+
                            cod_empleado+","+Ingreso.Year+","+Ingreso.Month+",3,'"+TInicio+"','"+TInicio.AddDays(fecha_diferencia-1)+"','"+Ingreso+"')", conexion);
                    comando.ExecuteNonQuery();
                    conexion.Close();

                    // Continuing the example with 20 dias: intDias is 19 - 11 = 8, shorter than
                    // any month, so the loop is skipped and the tail writes 8 days into the next
                    // month from its first day.
                    intDias -= fecha_diferencia;

                    DateTime datetime = Ingreso;
                    datetime = datetime.AddMonths(1);

                    dif = new DiasMes().GetLastDayOfMonth(datetime) - new DiasMes().GetFirstDayOfMonth(datetime);

                    if (dif.Days < 0)
                        fecha_diferencia = ((dif.Days) * -1) + 1;
                    else
                        fecha_diferencia = (dif.Days) + 1;

                    // Same monthly loop as in the previous case, writing only months the remaining
                    // days can fill.
                    while (intDias >= fecha_diferencia && fecha_diferencia != 0)
                    {
                        dif = new DiasMes().GetLastDayOfMonth(datetime) - new DiasMes().GetFirstDayOfMonth(datetime);

                        if (dif.Days < 0)
                            fecha_diferencia = ((dif.Days) * -1) + 1;
                        else
                            fecha_diferencia = (dif.Days) + 1;

                        if (dif.Days + 1 > 30)
                        {
                            fecha_diferencia--;
                            intDias--;
                        }

                        conexion.Open();
                        

                        comando = new SqlCommand("insert into ausencia(cod_empleado,dias,agno,mes,tipo,fecha_ingreso) values(" +
                            cod_empleado + "," + fecha_diferencia + "," + datetime.Year + "," +
                        datetime.Month + ",'L','" + Ingreso + "')", conexion);


                        comando.ExecuteNonQuery();
                        conexion.Close();

                        conexion.Open();
                        comando = new SqlCommand("insert into movimiento(cod_empleado,agno,mes,codigo_movimiento,fecha_inicio,fecha_fin,fecha_ingreso) values("+
                            cod_empleado+","+datetime.Year+","+datetime.Month+",3,'"+new DiasMes().GetFirstDayOfMonth(datetime)+"','"+new DiasMes().GetFirstDayOfMonth(datetime).AddDays(fecha_diferencia-1)+"','"+Ingreso+"')", conexion);
                        comando.ExecuteNonQuery();
                        conexion.Close();

                        intDias -= fecha_diferencia;
                        datetime = datetime.AddMonths(1);
                        dif = new DiasMes().GetLastDayOfMonth(datetime) - new DiasMes().GetFirstDayOfMonth(datetime);
                        fecha_diferencia = (dif.Days) + 1;
                    }

                    // Leftover days go to the month in datetime, exactly as in the previous case.
                    if (TTermino > Ingreso && intDias > 0)
                    {
                        dif = TTermino.Subtract(new DiasMes().GetFirstDayOfMonth(TTermino));
                        fecha_diferencia = (dif.Days) + 1;
                        
                        conexion.Open();

                        comando = new SqlCommand("insert into ausencia(cod_empleado,dias,agno,mes,tipo,fecha_ingreso) values(" +
                                    cod_empleado + "," + intDias + "," + datetime.Year +
                            "," + datetime.Month + ",'L','" + Ingreso + "')", conexion);

                        comando.ExecuteNonQuery();
                        conexion.Close();

                        conexion.Open();
                        comando = new SqlCommand("insert into movimiento(cod_empleado,agno,mes,codigo_movimiento,fecha_inicio,fecha_fin,fecha_ingreso) values("+
                            cod_empleado+","+datetime.Year+","+datetime.Month+",3,'"+new DiasMes().GetFirstDayOfMonth(datetime)+"','"+new DiasMes().GetFirstDayOfMonth(datetime).AddDays(intDias-1)+"','"+Ingreso+"')", conexion);
                        comando.ExecuteNonQuery();
                        conexion.Close();

                        intDias -= fecha_diferencia;
                    }
                    else
                    {
                        if (intDias > 0)
                        {

                            conexion.Open();

                            comando = new SqlCommand("insert into ausencia(cod_empleado,dias,agno,mes,tipo,fecha_ingreso) values(" +
                                        cod_empleado + "," + intDias + "," + datetime.Year + "," +
                            datetime.Month + ",'L','" + Ingreso + "')", conexion);

                            comando.ExecuteNonQuery();
                            conexion.Close();

                            conexion.Open();
                            comando = new SqlCommand("insert into movimiento(cod_empleado,agno,mes,codigo_movimiento,fecha_inicio,fecha_fin,fecha_ingreso) values("+
                            cod_empleado+","+datetime.Year+","+datetime.Month+",3,'"+new DiasMes().GetFirstDayOfMonth(datetime)+"','"+new DiasMes().GetFirstDayOfMonth(datetime).AddDays(intDias-1)+"','"+Ingreso+"')", conexion);
                            comando.ExecuteNonQuery();
                            conexion.Close();

                            intDias -= fecha_diferencia;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Rows already inserted are kept; the message asks the user to check them, and the
                // exception thrown next makes the caller return false.
                Console.Write(ex.Message);
                MessageBox.Show("Se produjo un error mientras se agregaba la ausencia por licencia\nRevise que las ausencias por licencias para este empleado estén correctas", "Posible problema con ausencia", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Wrapping turns a SqlException into a plain Exception, so callers handle it in
                // their general catch, not their SqlException branch.
                throw new Exception("La licencia quedó sin todas sus ausencias por licencia", ex);
            }
            finally
            {
                if (conexion != null) conexion.Close();
            }
        }

        /**
         * Eliminar ausencia por licencia y posible movimiento de licencia
         */
        public void EliminaLicenciaAusencia(String cod_empleado, String fecha_ingreso)
        {
            // getConexion is called outside the try, so a failure there reaches the caller without
            // this method's message.
            SqlConnection conexion = S_ConexionBD.getConexion();

            try
            {
                conexion.Open();
                // Every tipo 'L' absence for the employee and fecha_ingreso is removed, whichever
                // leave produced it, which is why EliminarDatos rebuilds the others afterwards.
                SqlCommand comando = new SqlCommand("delete from ausencia where cod_empleado=@cod_empleado" + 
                                                " and fecha_ingreso=@fecha_ingreso and tipo='L';", conexion);
                comando.Parameters.AddWithValue("@cod_empleado", cod_empleado);
                comando.Parameters.AddWithValue("@fecha_ingreso", fecha_ingreso);
 
                comando.ExecuteNonQuery();
                conexion.Close();

                conexion.Open();
                // Movement rows with code 3 are removed by the same employee and fecha_ingreso
                // filter, matching what InsertaLicenciaAusencia writes.
                comando = new SqlCommand("delete from movimiento where cod_empleado=@cod_empleado" + 
                                                " and fecha_ingreso=@fecha_ingreso and codigo_movimiento=3;", conexion);
                comando.Parameters.AddWithValue("@cod_empleado", cod_empleado);
                comando.Parameters.AddWithValue("@fecha_ingreso", fecha_ingreso);

 
                comando.ExecuteNonQuery();
                conexion.Close();
            }
            catch 
            {
                MessageBox.Show("No se pueden eliminar las ausencias por licencias y/o movimientos del personal", "Error al eliminar las ausencias por licencias", MessageBoxButtons.OK,MessageBoxIcon.Error);
                // throw; keeps the original exception type, so a SqlException reaches the caller's
                // SqlException catch and a second message follows.
                throw;
            }
            finally
            {
                if (conexion != null) conexion.Close();
            }
        }
    }
}
