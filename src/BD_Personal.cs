/*
 * Reads and writes employee data and each employee's per-item values (code, haber code, amount).
 * The two Get methods forward searches of getPersonal and getAtributos, both keyed on Código
 * Empleado, to ConsultaBD.BuscarCualquierColumna. SetPersonal pushes every field of an
 * Obj_Personal into the setPersonal stored procedure in one transaction. SetAtributos replaces an
 * employee's whole item list: it deletes the existing rows and inserts the new ones inside a
 * single transaction, so a failure leaves the old list intact. Both writers open and close their
 * own connection and rethrow failures as an Exception with a Spanish message and the original as
 * InnerException.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

using Util;

namespace GestionRemuneraciones
{
    class BD_Personal
    {
        /// <summary>
        /// Column precedes value in the forwarded call; no validity column is sent.
        /// </summary>
        internal DataTable GetPersonal(string filtroValor, string columna, string filtroAdicional, string orderBy, bool primero200)
        {

            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor,string.Empty,filtroAdicional,orderBy,"getPersonal","Código Empleado",primero200, S_ConexionBD.getConexion());

            
        }

        /// <summary>
        /// Saves one employee through setPersonal in its own transaction. Parameters are bound by
        /// name, so their order here does not have to match the procedure's declaration.
        /// </summary>
        internal void SetPersonal(Obj_Personal oPer)
        {
            // Both are declared outside try so that the catch and finally blocks can reach them.
            SqlConnection con = null; SqlTransaction trans = null;

            try
            {
                

                con = S_ConexionBD.getConexion();
                con.Open();
                // The command must carry this transaction (set just below) or SqlClient will not
                // execute it on this connection.
                trans = con.BeginTransaction();

                //parÃ¡metros
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;
                cmd.Transaction = trans;
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "setPersonal";

                // Each value is taken from oPer as-is. The SqlDbType fixes how it is sent, so for
                // example SueldoBase goes as Decimal and CodEmpresa as SmallInt.
                cmd.Parameters.Add("@cod_empleado", System.Data.SqlDbType.Decimal).Value = oPer.CodPersonal;
                cmd.Parameters.Add("@cod_empresa", System.Data.SqlDbType.SmallInt).Value = oPer.CodEmpresa;
                cmd.Parameters.Add("@Rut", System.Data.SqlDbType.Decimal).Value = oPer.RUT;
                cmd.Parameters.Add("@dv", System.Data.SqlDbType.VarChar).Value = oPer.DV;
                cmd.Parameters.Add("@apellido_paterno", System.Data.SqlDbType.VarChar).Value = oPer.ApellidoPaterno;
                cmd.Parameters.Add("@apellido_materno", System.Data.SqlDbType.VarChar).Value = oPer.ApellidoMaterno;
                cmd.Parameters.Add("@nombre1", System.Data.SqlDbType.VarChar).Value = oPer.Nombre1;
                cmd.Parameters.Add("@nombre2", System.Data.SqlDbType.VarChar).Value = oPer.Nombre2;
                cmd.Parameters.Add("@sexo", System.Data.SqlDbType.VarChar).Value = oPer.Sexo;               
                cmd.Parameters.Add("@fecha_nacimiento", System.Data.SqlDbType.DateTime).Value = oPer.FechaNacimiento;
                cmd.Parameters.Add("@fecha_ingreso", System.Data.SqlDbType.DateTime).Value = oPer.FechaIngreso;
                cmd.Parameters.Add("@fecha_termino", System.Data.SqlDbType.DateTime).Value = oPer.FechaTermino;
                cmd.Parameters.Add("@Cod_departamento", System.Data.SqlDbType.SmallInt).Value = oPer.CodDepartamento;
                cmd.Parameters.Add("@estado_civil", System.Data.SqlDbType.VarChar).Value = oPer.EstadoCivil;
                cmd.Parameters.Add("@direccion", System.Data.SqlDbType.VarChar).Value = oPer.Direccion;
                cmd.Parameters.Add("@codigo_comuna", System.Data.SqlDbType.SmallInt).Value = oPer.CodComuna;
                cmd.Parameters.Add("@codigo_ciudad", System.Data.SqlDbType.SmallInt).Value = oPer.CodCiudad;
                cmd.Parameters.Add("@fono1", System.Data.SqlDbType.VarChar).Value = oPer.Telefono1;
                cmd.Parameters.Add("@fono2", System.Data.SqlDbType.VarChar).Value = oPer.Telefono2;
                cmd.Parameters.Add("@fono3", System.Data.SqlDbType.VarChar).Value = oPer.Teléfono3;

                cmd.Parameters.Add("@nacionalidad", System.Data.SqlDbType.VarChar).Value = oPer.Nacionalidad;     
                cmd.Parameters.Add("@tipo_contrato", System.Data.SqlDbType.VarChar).Value = oPer.TipoContrato;
                cmd.Parameters.Add("@cod_cargo", System.Data.SqlDbType.SmallInt).Value = oPer.CodCargo;
                cmd.Parameters.Add("@codigo_lugar_trabajo", System.Data.SqlDbType.Decimal).Value = oPer.CodLugarTrabajo;
                cmd.Parameters.Add("@sueldo_base", System.Data.SqlDbType.Decimal).Value = oPer.SueldoBase;

                cmd.Parameters.Add("@cod_afp", System.Data.SqlDbType.SmallInt).Value = oPer.CodAFP;
                cmd.Parameters.Add("@ahorro_afp", System.Data.SqlDbType.Decimal).Value = oPer.AhorroAFP;
                cmd.Parameters.Add("@moneda_ahorro_afp", System.Data.SqlDbType.VarChar).Value = oPer.MonedaAhorroAFP;

                cmd.Parameters.Add("@cod_salud", System.Data.SqlDbType.SmallInt).Value = oPer.CodSalud;
                cmd.Parameters.Add("@pactado_salud", System.Data.SqlDbType.Decimal).Value = oPer.PactadoSalud;
                cmd.Parameters.Add("@moneda_pactado_salud", System.Data.SqlDbType.VarChar).Value = oPer.MonedaPactadoSalud;

                cmd.Parameters.Add("@cod_jornada", System.Data.SqlDbType.SmallInt).Value = oPer.CodJornada;
                cmd.Parameters.Add("@seguro_de_cesantia", System.Data.SqlDbType.VarChar).Value = oPer.SeguroCesantia;

                cmd.Parameters.Add("@forma_pago", System.Data.SqlDbType.VarChar).Value = oPer.FormaPago;
                cmd.Parameters.Add("@tarjeta_bancaria", System.Data.SqlDbType.Decimal).Value = oPer.TarjetaBancaria;
                cmd.Parameters.Add("@cod_banco", System.Data.SqlDbType.SmallInt).Value = oPer.CodBanco;

                cmd.Parameters.Add("@reservado", System.Data.SqlDbType.VarChar).Value = oPer.Reservado;           
                cmd.Parameters.Add("@supervisor", System.Data.SqlDbType.Decimal).Value = oPer.CodSupervisor;

                cmd.Parameters.Add("@COD_APV", System.Data.SqlDbType.Decimal).Value = oPer.CodAPV;
                cmd.Parameters.Add("@monto_apv", System.Data.SqlDbType.Decimal).Value = oPer.MontoAPV;
                cmd.Parameters.Add("@moneda_apv", System.Data.SqlDbType.VarChar).Value = oPer.MonedaAPV;
                cmd.Parameters.Add("@FormaPagoAPV", System.Data.SqlDbType.SmallInt).Value = oPer.FormaPagoAPV;

                cmd.Parameters.Add("@Jubilado", System.Data.SqlDbType.VarChar).Value = oPer.Jubilado;
                cmd.Parameters.Add("@jubilado_impone", System.Data.SqlDbType.VarChar).Value = oPer.JubiladoImpone;
                cmd.Parameters.Add("@asig_familiar", System.Data.SqlDbType.VarChar).Value = oPer.AsignacionFamiliar;

                cmd.Parameters.Add("@cargas_familiares", System.Data.SqlDbType.SmallInt).Value = oPer.CargasFamiliares;
                cmd.Parameters.Add("@tramo_asig_familiar", System.Data.SqlDbType.SmallInt).Value = oPer.TramoAsignacionFamiliar;
                // This is the one parameter not taken from oPer: it is always sent as SQL NULL.
                cmd.Parameters.Add("@corr_liquidacion", System.Data.SqlDbType.SmallInt).Value = DBNull.Value;

                cmd.Parameters.Add("@fecha_contrato", System.Data.SqlDbType.DateTime).Value = oPer.FechaContrato;
                cmd.Parameters.Add("@cod_afc", System.Data.SqlDbType.SmallInt).Value = oPer.CodAFC;
                cmd.Parameters.Add("@fecha_afiliacion", System.Data.SqlDbType.DateTime).Value = oPer.FechaAfilicacion;

                cmd.Parameters.Add("@cod_horario", System.Data.SqlDbType.SmallInt).Value = oPer.CodHorario;
                cmd.Parameters.Add("@numero_licitacion", System.Data.SqlDbType.VarChar).Value = oPer.NumeroLicitacion;
                cmd.Parameters.Add("@bloqueado", System.Data.SqlDbType.Bit).Value = oPer.Bloqueado;
                cmd.Parameters.Add("@observacion", System.Data.SqlDbType.VarChar).Value = oPer.Observacion;
                cmd.Parameters.Add("@gratificacion_garantizada", System.Data.SqlDbType.VarChar).Value = oPer.GratificacionGarantizada;
                cmd.Parameters.Add("@seguro_sobrevivencia", System.Data.SqlDbType.VarChar).Value = oPer.SeguroSobrevivencia;

                // The procedure runs once, and the commit follows only if it raised no error.
                cmd.ExecuteNonQuery();
                trans.Commit();

            }

            catch (SqlException ex)
            {
                // When the connection never opened, trans is null and Rollback throws; the empty
                // catch hides that so the original error is what gets wrapped.
                try { trans.Rollback(); }
                catch { }; //Rollback routine
                Console.WriteLine(ex.Message);

                // 2627 maps to "La persona ya existe!", 50000 forwards the server's message text
                // unchanged, and any other SQL error gets the generic save message.
                if (ex.Number == 2627)
                    throw new Exception("La persona ya existe!", ex);
                else if (ex.Number == 50000)
                    throw new Exception(ex.Message, ex);
                else
                    throw new Exception("Error al guardar al personal", ex);




            }

            catch (Exception ex)
            {
                try { trans.Rollback(); }
                catch { }; //Rollback routine
                Console.WriteLine(ex.Message);

                // Only non-SQL failures land here, because exceptions thrown in the SqlException
                // handler skip sibling catch blocks.
                throw new Exception("Error al guardar al personal" , ex );



            }

            finally
            {
                // Closes the connection whether the save succeeded or failed; con stays null only
                // if getConexion threw.
                if (con != null)
                    con.Close();

            }

        }

        /// <summary>
        /// Searches getAtributos keyed on Código Empleado, with no validity column and column
        /// placed before value.
        /// </summary>
        internal DataTable GetAtributos(string filtroValor, string columna, string filtroAdicional, string orderBy, bool primero200)
        {

            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, string.Empty, filtroAdicional, orderBy, "getAtributos", "Código Empleado", primero200, S_ConexionBD.getConexion());


        }

        /// <summary>
        /// Replaces all stored items for codPersonal with the list oAtr. An empty list therefore
        /// deletes every item for that employee and commits. The delete is keyed on codPersonal,
        /// but each insert takes the employee code from its own item, so every item's CodPersonal
        /// should equal codPersonal for the new rows to belong to the same employee.
        /// </summary>
        internal void SetAtributos(decimal codPersonal, List<Obj_Personal> oAtr)
        {
            SqlConnection con = null; SqlTransaction trans = null;

            try
            {


                con = S_ConexionBD.getConexion();
                con.Open();
                // Delete and inserts share this transaction: if any insert fails, the rollback
                // also restores the deleted rows.
                trans = con.BeginTransaction();

                //parÃ¡metros
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = con;
                cmd.Transaction = trans;
                cmd.CommandType = CommandType.Text;
                // This is a parameterized text command, so the employee code is never spliced into
                // the SQL string.
                cmd.CommandText = "delete from atributos where cod_empleado=@cod_empleado";
                cmd.Parameters.Add("@cod_empleado", System.Data.SqlDbType.Decimal).Value = codPersonal;
                cmd.ExecuteNonQuery();

                // The same SqlCommand is reused for the inserts: its type and text are switched,
                // and Clear drops the delete's @cod_empleado so that it is not added twice below.
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = "setAtributos";
                cmd.Parameters.Clear();

                // The parameters are created once without values, and only their Value is
                // reassigned on each pass of the loop.
                cmd.Parameters.Add("@cod_empleado", System.Data.SqlDbType.Decimal);
                cmd.Parameters.Add("@cod_haber", System.Data.SqlDbType.SmallInt);
                cmd.Parameters.Add("@valor", System.Data.SqlDbType.Decimal);

                // Runs setAtributos once per item. For example, three items give three executions
                // after the single delete.
                foreach (Obj_Personal atributo in oAtr)
                {
                    cmd.Parameters["@cod_empleado"].Value = atributo.CodPersonal;
                    cmd.Parameters["@cod_haber"].Value = atributo.CodHaber;
                    cmd.Parameters["@valor"].Value = atributo.ValorHaberDescuento;
                    cmd.ExecuteNonQuery();
                }

                // Committing only after the loop means the new list is stored as a whole or not at
                // all.
                trans.Commit();

            }

            catch (SqlException ex)
            {
                // If the connection never opened, trans is null; the Rollback exception is
                // swallowed so the original error is what gets wrapped.
                try { trans.Rollback(); }
                catch { }; //Rollback routine
                Console.WriteLine(ex.Message);

                // 2627 is reported as a duplicate item, 50000 passes the server's message text
                // through, and anything else becomes the generic employee-save error.
                if (ex.Number == 2627)
                    throw new Exception("El atributo del empleado ya existe!", ex);
                else if (ex.Number == 50000)
                    throw new Exception(ex.Message, ex);
                else
                    throw new Exception("Error al guardar al empleado", ex);




            }

            catch (Exception ex)
            {
                try { trans.Rollback(); }
                catch { }; //Rollback routine
                Console.WriteLine(ex.Message);

                throw new Exception("Error al guardar al empleado", ex);



            }

            finally
            {
                // Closes the connection after both commit and rollback.
                if (con != null)
                    con.Close();

            }

        }
    }
}
