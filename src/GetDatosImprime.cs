/*
 * Builds SQL Server report queries for payroll printouts and returns each result as a
 * two-dimensional string array, with rows first and columns second. Every public method makes its
 * filter fragments, puts together one SELECT (or one stored-procedure call and a SELECT), and
 * passes it with named parameters to the private getDatos. getDatos runs the query and copies
 * every cell to a string. Column aliases in the SQL never reach the caller, so callers read the
 * results by column position only. Several methods first decide whether reserved employees are
 * included by calling Acceso_Reservado.getAcceso(). On any database error a message box is shown,
 * and callers receive null instead of an array.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Util;
using System.Windows.Forms;

namespace GestionRemuneraciones
{
    /// <summary>
    /// Holds no state between calls: every method builds its own command, and all parameters and
    /// filter fragments come in through the method arguments.
    /// </summary>
    public class GetDatosImprime
    {
        /// <summary>
        /// Runs a query through a SqlDataAdapter and returns a string matrix sized [rows, columns],
        /// so a query that matches nothing gives a 0-by-N array rather than null. Any exception,
        /// including a timeout or a SQL error inside a scalar function, is shown to the user in a
        /// dialog and turned into a null return. Callers that index the result straight away
        /// therefore fail when the query fails.
        /// </summary>
        private string[,] getDatos(String consulta, params SqlParameter[] parametros)
        {
            string[,] datos = null;
            SqlConnection con = null;
            try
            {
                con = Util.S_ConexionBD.getConexion();
                SqlCommand comando = new SqlCommand();
                comando.Connection = con;
                // The timeout is in seconds. The report queries call scalar functions per row, so
                // the default command timeout of the library is raised here.
                comando.CommandTimeout = 50;
                comando.CommandText = consulta;
                // Callers always pass parameters, but a null array is skipped so a query without
                // parameters can still run.
                if (parametros != null)
                {
                    comando.Parameters.AddRange(parametros);
                }
                SqlDataAdapter adapter = new SqlDataAdapter();
                adapter.SelectCommand = comando;
                System.Data.DataTable dt = new System.Data.DataTable();
                // Fill opens the connection itself if it is closed and leaves it as it found it,
                // so getDatos never calls Open.
                adapter.Fill(dt);
                datos = new string[dt.Rows.Count, dt.Columns.Count];
                int j;
                int i = 0;
                foreach (System.Data.DataRow row in dt.Rows)
                {
                    j = 0;
                    foreach (System.Data.DataColumn column in dt.Columns)
                    {
                        // Cells are read by column index, matching the SELECT order. A database
                        // NULL becomes an empty string through DBNull.ToString(), so callers
                        // cannot tell NULL from an empty value.
                        datos[i, j] = row[j].ToString();
                        j++;
                    }
                    i++;
                }
                return datos;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Ocurrió un Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Returns one row per workplace (address, comuna, region) for the month. Each row holds
        /// the employee count and the sum of dbo.getDatos(7, …) for those employees. The third
        /// column is always NULL, so it comes back as an empty string.
        /// </summary>
        public String[,] getAnexo_Decl_PagCotiz(String mes, String anio, String cod_empresa, Boolean solo_reservados)
        {
            // By default reserved employees are left out. Only a user for whom getAcceso() is true
            // can change that: with solo_reservados the fragment keeps only reserved employees,
            // and without it the fragment is empty, so everyone is included. If getAcceso() is
            // false, the flag is ignored and 'N' stays.
            string reservado = " and person.reservado='N'";
            if (Acceso_Reservado.getAcceso() && solo_reservados)
            {
                reservado = " and person.reservado='S'";
            }
            if (Acceso_Reservado.getAcceso() && !solo_reservados)
            {
                reservado = "";
            }

            // Each dbo.getDatos(7, …) value is converted to int before summing. A value that
            // cannot be converted makes the whole query fail, and getDatos then returns null.
            String query = "select lugar_trabajo.direccion, comuna.comuna, null, comuna.codigo_region, " +
                           " count(person.cod_empleado), " +
                           " sum(convert(int,dbo.getDatos(7,person.cod_empleado,liquidacion.corr_liquidacion,null)))" +
                           " from lugar_trabajo,comuna,person,liquidacion " +
                           " where liquidacion.cod_empleado=person.cod_empleado and person.codigo_lugar_trabajo=lugar_trabajo.codigo_lugar_trabajo " +
                           " and lugar_trabajo.cod_comuna=comuna.cod_comuna and liquidacion.agno=@anio " +
                           " and liquidacion.mes=@mes and person.cod_empresa=@cod_empresa" + reservado +
                           " group by lugar_trabajo.direccion,comuna.comuna,comuna.codigo_region " +
                           " order by comuna.codigo_region,comuna.comuna,lugar_trabajo.direccion";
            // Parameter names must match the @ placeholders. Their order in the call does not
            // matter because SqlClient binds them by name.
            return this.getDatos(query, new SqlParameter("@anio", anio), new SqlParameter("@mes", mes), new SqlParameter("@cod_empresa", cod_empresa));
        }

        /// <summary>
        /// Returns one row per pay settlement (liquidacion) of the month for the company: RUT with
        /// check digit, full name, and the sum of detail values whose haber_descto is flagged
        /// imponible='S'. The reserved-employee rule is the same as in getAnexo_Decl_PagCotiz.
        /// </summary>
        public String[,] getAnexo_Trabajadores_ACHS(String mes, String anio, String cod_empresa, Boolean solo_reservados)
        {
            string reservado = " and person.reservado='N'";
            if (Acceso_Reservado.getAcceso() && solo_reservados)
            {
                reservado = " and person.reservado='S'";
            }
            if (Acceso_Reservado.getAcceso() && !solo_reservados)
            {
                reservado = "";
            }
            // The imponible subquery has no isnull. A settlement with no imponible lines yields
            // NULL, which getDatos turns into an empty string rather than "0".
            string query = " select (convert(varchar(8),person.rut) + '-' + person.dv), " +
                           " person.apellido_paterno + ' ' + isnull(person.apellido_materno,'') + ' ' + person.nombre1 + ' ' " +
                           " + isnull(person.nombre2,''), (select sum(valor) from detalle_liquidacion d, haber_descto h where d.cod_haber=h.cod_haber and " +
                           " h.imponible='S' and d.cod_empleado=person.cod_empleado and d.corr_liquidacion = liquidacion.corr_liquidacion) from person, " +
                           " liquidacion " +
                           " where liquidacion.cod_empleado=person.cod_empleado and liquidacion.agno=@anio " +
                           " and liquidacion.mes=@mes and person.cod_empresa=@cod_empresa" + reservado +
                           " order by person.apellido_paterno,person.apellido_materno,person.nombre1,person.nombre2;";
            return this.getDatos(query, new SqlParameter("@anio", anio), new SqlParameter("@mes", mes), new SqlParameter("@cod_empresa", cod_empresa));
        }

        /// <summary>
        /// Unlike the methods above, reservado and filtro arrive as ready-made SQL fragments and
        /// are appended as written. Each must start with " and …" or be empty, or the WHERE clause
        /// breaks.
        /// </summary>
        public String[,] getAnexo_Trab_Caja_Compensacion(String mes, String anio, String cod_empresa, String reservado, String filtro)
        {
            // Converts an upper-case Spanish month name to its number. The match is exact and
            // case-sensitive, so "Marzo" or an already numeric "3" passes through unchanged, and a
            // numeric value still matches liquidacion.mes.
            if (mes.Equals("ENERO")) mes = "1";
            if (mes.Equals("FEBRERO")) mes = "2";
            if (mes.Equals("MARZO")) mes = "3";
            if (mes.Equals("ABRIL")) mes = "4";
            if (mes.Equals("MAYO")) mes = "5";
            if (mes.Equals("JUNIO")) mes = "6";
            if (mes.Equals("JULIO")) mes = "7";
            if (mes.Equals("AGOSTO")) mes = "8";
            if (mes.Equals("SEPTIEMBRE")) mes = "9";
            if (mes.Equals("OCTUBRE")) mes = "10";
            if (mes.Equals("NOVIEMBRE")) mes = "11";
            if (mes.Equals("DICIEMBRE")) mes = "12";

            // Column order, which callers depend on: name, RUT, the two getMovimientoCaja dates
            // (modes 2 and 3), imponible split into two columns by whether salud.nombre is
            // 'FONASA' (the other column gets 0), cargas, getValorDL 3500, getDatos 1, getValorDL
            // 3550, getDatos 2, the 0.006 amount, and the nationality flag. The last two columns
            // work as follows. The 0.006 amount is computed only for FONASA and truncated by
            // convert(int): an imponible of 450000 gives 2700. A nacionalidad beginning with
            // 'CHILE' gives 'S', and anything else gives 'N'.
            String query = " select person.apellido_paterno + ' ' + isnull(person.apellido_materno,'') + ' ' + person.nombre1 + ' ' + isnull(person.nombre2,''), " +
                           " (convert(varchar(8),person.rut) + '-' + person.dv), " +
                           " dbo.getMovimientoCaja(person.cod_empleado,liquidacion.agno,liquidacion.mes,2) as 'Fecha Inicio', " +
                           " dbo.getMovimientoCaja(person.cod_empleado,liquidacion.agno,liquidacion.mes,3) as 'Fecha Fin', " +
                           " case when salud.nombre like 'FONASA' then (select sum(valor) from detalle_liquidacion d, haber_descto h where d.cod_haber=h.cod_haber and "+
                           " h.imponible='S' and d.cod_empleado=person.cod_empleado and d.corr_liquidacion = liquidacion.corr_liquidacion) else 0 end, " +
                           " case when salud.nombre not like 'FONASA' then (select sum(valor) from detalle_liquidacion d, haber_descto h where d.cod_haber=h.cod_haber and "+
                           " h.imponible='S' and d.cod_empleado=person.cod_empleado and d.corr_liquidacion = liquidacion.corr_liquidacion) else 0 end, " +
                           " case when asig_familiar='N' then 0 else isnull(person.cargas_familiares,0) end as 'Cargas Familiares', "+
                           " dbo.getValorDL(3500,liquidacion.corr_liquidacion,person.cod_empleado), dbo.getDatos(1,person.cod_empleado,liquidacion.agno,liquidacion.mes) as 'num cargas', "+
                           " dbo.getValorDL(3550,liquidacion.corr_liquidacion,person.cod_empleado), dbo.getDatos(2,person.cod_empleado,liquidacion.agno,liquidacion.mes) as 'valor no pagado', "+
                           " case when salud.nombre not like 'FONASA' then 0 else convert(int,((select sum(valor) from detalle_liquidacion d, haber_descto h where d.cod_haber=h.cod_haber and " +
                           " h.imponible='S' and d.cod_empleado=person.cod_empleado and d.corr_liquidacion = liquidacion.corr_liquidacion)*0.006))end, " +
                           " case when nacionalidad like 'CHILE%' then 'S' else 'N' end " +
                           " from person,liquidacion,salud, lugar_trabajo lt,comuna c where person.cod_empleado=liquidacion.cod_empleado and person.cod_salud=salud.cod_salud " +
                           " and liquidacion.agno=@anio and liquidacion.mes=@mes and person.cod_empleado=liquidacion.cod_empleado " +
                           " and person.cod_empresa=@cod_empresa" + reservado + filtro + " and person.codigo_lugar_trabajo=lt.codigo_lugar_trabajo and lt.cod_comuna=c.cod_comuna order by apellido_paterno, " +
                           "apellido_materno, nombre1, nombre2, rut";
           
            // lugar_trabajo and comuna are joined only through inner conditions, so an employee
            // whose workplace or comuna row is missing drops out of this report, even though no
            // column is read from them.
            return this.getDatos(query, new SqlParameter("@anio", anio), new SqlParameter("@mes", mes), new SqlParameter("@cod_empresa", cod_empresa));
        }

        /// <summary>
        /// Calls the stored procedure dbo.getAfpDetalle, which fills temp_afp, then reads that
        /// table in the same batch, then empties it. The reserved flag here has only two values:
        /// 'S' when the user has access and asks for reserved employees only, and 'N' in every
        /// other case. So, unlike the other methods, there is no setting that includes everyone.
        /// </summary>
        public String[,] getDeclaraciónAFP(String mes, String anio, String cod_afp, String cod_empresa, Boolean solo_reservados)
        {

            String reservado = "N";
            if (Acceso_Reservado.getAcceso() && solo_reservados)
            {
                reservado = "S";
            }

            // The EXEC and the SELECT run in one command on one connection, so the SELECT sees the
            // rows the procedure has just written. getDatos returns only the SELECT's rows, since
            // the procedure's own statements fill no DataTable here. The last column is always
            // NULL.
            String query = " exec dbo.getAfpDetalle @cod_afp,@mes,@anio,@cod_empresa,@reservado; " +
                           " select rut,nombre,imponible,monto_afp,ahorro_afp, imponible_cesantia,seg_ces,seg_ces_emp,cod_movimiento,fecha_inicio,fecha_fin,null " +
                           " from temp_afp;";

            // The result is stored in res before the cleanup so the data is already copied out
            // when temp_afp is cleared.
            string[,] res = getDatos(query, new SqlParameter("@cod_afp", cod_afp), new SqlParameter("@mes", mes), new SqlParameter("@anio", anio),
                                     new SqlParameter("@cod_empresa", cod_empresa), new SqlParameter("@reservado", reservado));

            // The cleanup runs on a new connection opened explicitly. It runs whether or not the
            // read succeeded, and any failure is swallowed, so the caller still gets res, which
            // may be null.
            try
            {
                using SqlConnection con = Util.S_ConexionBD.getConexion();
                con.Open();
                // Deletes every row in temp_afp, not just the rows for this company and month.
                SqlCommand comando = new SqlCommand("delete from temp_afp",con);
                comando.ExecuteNonQuery();
                con.Close();
            }
            catch
            {

            }

            return res;
        }

        /// <summary>
        /// Returns one row per employee of the given health institution (cod_salud) for the month,
        /// with contribution columns computed in SQL. The reserved-employee rule is the same as in
        /// getAnexo_Decl_PagCotiz.
        /// </summary>
        public String[,] getDeclaracionIsapre(String mes, String anio, String cod_salud, String cod_empresa, Boolean solo_reservados)
        {
            string reservado = " and person.reservado='N'";
            if (Acceso_Reservado.getAcceso() && solo_reservados)
            {
                reservado = " and person.reservado='S'";
            }
            if (Acceso_Reservado.getAcceso() && !solo_reservados)
            {
                reservado = "";
            }
            // Worked values: with renta_imponible 1000000, cotiz7 is 70000. If getValorDL(3200, …)
            // returns -95000, cotizPagar is 95000 and cotizVoluntaria is 95000 − 70000 = 25000.
            // pactada is pactado_salud multiplied by that month's moneda.valor and rounded. For
            // example, 2.5 × 30000 gives 75000. Columns two, six and seven are fixed as NULL, 0
            // and 0.
            String query = " select  convert(varchar(8),person.rut) + '-' + person.dv, "+
                           " null, "+
                           " person.apellido_paterno + isnull(' ' + person.apellido_materno,'') +  ' ' + person.nombre1  + isnull(' ' + person.nombre2,'') as nombre, " +
                           " (select sum(valor) from detalle_liquidacion d, haber_descto h where d.cod_haber=h.cod_haber and " +
                           " h.imponible='S' and d.cod_empleado=person.cod_empleado and d.corr_liquidacion = liquidacion.corr_liquidacion) as 'Total Imponible', " +
                           " convert(int,liquidacion.renta_imponible*0.07) as cotiz7," +
                           " 0," +
                           " 0," +
                           " convert(int,-dbo.getValorDL(3200, liquidacion.corr_liquidacion, person.cod_empleado) - (convert(int,liquidacion.renta_imponible*0.07)))" +
                           " as cotizVoluntaria," +
                           " convert(int,-dbo.getValorDL(3200, liquidacion.corr_liquidacion, person.cod_empleado)) as cotizPagar," +
                           " convert(int,round(person.pactado_salud*moneda.valor,0)) as pactada," +
                           " dbo.getCodigoSaludAFP(person.cod_empleado,liquidacion.agno,liquidacion.mes,1) as codigo," +
                           " (select fecha_inicio from movimiento where codigo_movimiento=dbo.getCodigoSaludAFP(person.cod_empleado,liquidacion.agno,liquidacion.mes,1) " +
                           " and cod_empleado=person.cod_empleado and mes=liquidacion.mes and agno=liquidacion.agno) as fecha_inicio," +
                           " (select fecha_fin from movimiento where codigo_movimiento=dbo.getCodigoSaludAFP(person.cod_empleado,liquidacion.agno,liquidacion.mes,1) " +
                           " and cod_empleado=person.cod_empleado and mes=liquidacion.mes and agno=liquidacion.agno) as fecha_termino " +
                           " from person,liquidacion,moneda where liquidacion.cod_empleado=person.cod_empleado and liquidacion.agno=@anio " +
                           " and liquidacion.mes=@mes and person.cod_salud=@cod_salud and moneda.agno=@anio and moneda.mes=@mes" +
                           " and moneda.moneda=person.moneda_pactado_salud and person.cod_empresa=@cod_empresa" + reservado +
                           " order by person.apellido_paterno,person.apellido_materno,person.nombre1,person.nombre2, person.rut";

            return getDatos(query, new SqlParameter("@anio", anio), new SqlParameter("@mes", mes), new SqlParameter("@cod_salud", cod_salud),
                            new SqlParameter("@cod_empresa", cod_empresa));
        }

        /// <summary>
        /// Builds the pay book for one month, company and region. It combines each regular
        /// settlement (l) with an optional finiquito (f) of the same month that has
        /// recontratacion='S', so each employee's row adds both sources column by column. reservado
        /// is a raw SQL fragment appended after the company condition.
        /// </summary>
        public String[,] getLibroRemuneraciones(String mes, String anio, String cod_empresa, String reservado, String region, String tipo, String numero_licitacion)
        {
            String complemento = "";
            // Any tipo other than the two exact labels leaves complemento empty, so both regular
            // and gratificación settlements are listed.
            if (tipo.Equals("Sólo Liquidaciones"))
            {
                complemento = " and l.gratificacion='N'";
            }
            if (tipo.Equals("Sólo Gratificaciones"))
            {
                complemento = " and l.gratificacion='S'";
            }

            // The original value is kept for the parameter because the variable is then reused to
            // hold the SQL fragment. When it is empty, no fragment is added, but
            // @numero_licitacion is still sent with an empty value, which the query simply does
            // not reference.
            String valor_licitacion = numero_licitacion;
            if (!numero_licitacion.Equals(""))
            {
                numero_licitacion = " and p.numero_licitacion=@numero_licitacion ";
            }

            int cantidad_personas = 0;

            try
            {
                // Counts all company employees, with no reserved or termination filter. If
                // getDatos fails it returns null, the indexer throws, the catch shows a dialog,
                // and the count stays 0. In that case the "100 or fewer" columns below are used.
                cantidad_personas = Int32.Parse(this.getDatos("select count(cod_empleado) from person where cod_empresa=@cod_empresa",
                    new SqlParameter("@cod_empresa", cod_empresa))[0, 0]);
            }
            catch
            {
                MessageBox.Show("No se puede obtener la cantidad de trabajadores", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            String complemento2 = "";

            // Columns are positional for the caller, and adding or moving one shifts every later
            // index. Each amount adds the getValorDL (settlement) value to the getValorDF
            // (finiquito) value for the same code. The imponible sums are wrapped in isnull(…,0)
            // so an employee without a finiquito still gets a number rather than NULL.
            String query = 

                " select  p.apellido_paterno + isnull(' ' + p.apellido_materno,'') + ' ' + p.nombre1 + isnull(' ' + p.nombre2,'') as 'Nombre Empleado', " +
                " convert(varchar(8),p.rut) + '-' + p.dv as 'RUT', " +
                " (case when l.gratificacion='S' then 0 else l.dias_trabajados end) + isnull(f.dias_trabajados,0) as 'Días Trabajados', " +
                " dbo.getValorDL(1000,l.corr_liquidacion,p.cod_empleado) + dbo.getValorDF(1000,f.corr_liquidacion,p.cod_empleado) as 'Sueldo Mes', " +
                " dbo.getValorDL(1300,l.corr_liquidacion,p.cod_empleado) + dbo.getValorDL(1400,l.corr_liquidacion,p.cod_empleado) + " +
                " ( " +
                "    dbo.getValorDF(1300,f.corr_liquidacion,p.cod_empleado) + dbo.getValorDF(1400,f.corr_liquidacion,p.cod_empleado) " +
                " ) as 'Horas Extras', " +
                " dbo.getValorDL(5000,l.corr_liquidacion,p.cod_empleado) + dbo.getValorDL(5001,l.corr_liquidacion,p.cod_empleado) + " +
                " ( " +
                "  dbo.getValorDF(5000,f.corr_liquidacion,p.cod_empleado) + dbo.getValorDF(5001,f.corr_liquidacion,p.cod_empleado) " +
                " ) as 'Gratificación', " +
                " dbo.getBonificacion(l.corr_liquidacion,p.cod_empleado,'L') + dbo.getBonificacion(f.corr_liquidacion,p.cod_empleado,'F') as 'Bonificación', " +

                " (select isnull(sum(valor),0) from detalle_liquidacion d, haber_descto h where d.cod_haber=h.cod_haber and " +
                " h.imponible='S' and d.cod_empleado=p.cod_empleado and d.corr_liquidacion = l.corr_liquidacion) + " +
                " ( " +
                "  (select isnull(sum(valor),0) from detalle_finiquito df, haber_descto h where df.cod_haber=h.cod_haber and " +
                " h.imponible='S' and df.cod_empleado=p.cod_empleado and df.corr_liquidacion = f.corr_liquidacion) " +
                " ) as 'Renta Imponible', " +

                " isnull(l.cargas_familiares,0) as 'N° Cargas Familiares', " +
                " dbo.getValorDL(3500,l.corr_liquidacion,p.cod_empleado) + dbo.getValorDL(3550,l.corr_liquidacion,p.cod_empleado) + " +
                " ( " +
                "  dbo.getValorDF(3500,f.corr_liquidacion,p.cod_empleado) + dbo.getValorDF(3550,f.corr_liquidacion,p.cod_empleado) " +
                " ) as 'Monto Cargas Familiares (Incluye Retroactivas)', " +

                " dbo.getValorDL(1200,l.corr_liquidacion,p.cod_empleado) + " +
                " ( " +
                "   dbo.getValorDF(1200,f.corr_liquidacion,p.cod_empleado) " +
                "  ) as 'Movilización'," +

                " dbo.getOtrosNoImponible(l.corr_liquidacion, p.cod_empleado,'L') + " +
                " ( " +
                "   dbo.getOtrosNoImponible(f.corr_liquidacion, p.cod_empleado,'F') " +
                "  ) as 'Otros NO Imponibles', " +

                " dbo.getTotalHaberes(p.cod_empleado, l.corr_liquidacion, 'L') + dbo.getTotalHaberes(p.cod_empleado, f.corr_liquidacion, 'F') as [Total Haberes], " +

                " (case when p.jubilado = 'N' then afp.nombre else 'Jubilado ' + afp.nombre end) as 'Nombre AFP',";

                // The count decides which AFP rate and which contribution codes are reported.
                // Above 100 employees, afp.seguro and code 3100 are left out. At exactly 100, the
                // else branch applies and both are included. For a jubilado with
                // jubilado_impone='N', the rate is 0 in either branch.
                if (cantidad_personas > 100)
                {
                    complemento2 = " case when p.jubilado = 'N' then afp.base + afp.comision when p.jubilado_impone='N' then 0 else afp.base_jubilado + afp.comision_jubilado end as '% Cotización AFP',"+
                    " -dbo.getValorDL(3000,l.corr_liquidacion,p.cod_empleado) + -dbo.getValorDL(3150,l.corr_liquidacion,p.cod_empleado) + -dbo.getValorDL(3125,l.corr_liquidacion,p.cod_empleado)  + "+
                    "-dbo.getValorDF(3000,f.corr_liquidacion,p.cod_empleado) + -dbo.getValorDF(3150,f.corr_liquidacion,p.cod_empleado) + -dbo.getValorDF(3125,f.corr_liquidacion,p.cod_empleado)" +
                    " as 'Cotización Obligatoria y Adicional AFP',";
                    
                }
                else
                {
                    complemento2 = " case when p.jubilado = 'N' then afp.base + afp.seguro + afp.comision when p.jubilado_impone='N' then 0 else afp.base_jubilado + afp.seguro_jubilado + afp.comision_jubilado end as '% Cotización AFP',"+
                    "-dbo.getValorDL(3000,l.corr_liquidacion,p.cod_empleado) + -dbo.getValorDL(3150,l.corr_liquidacion,p.cod_empleado) + -dbo.getValorDL(3125,l.corr_liquidacion,p.cod_empleado) + -dbo.getValorDL(3100,l.corr_liquidacion,p.cod_empleado) + "+
                    "-dbo.getValorDF(3000,f.corr_liquidacion,p.cod_empleado) + -dbo.getValorDF(3150,f.corr_liquidacion,p.cod_empleado) + -dbo.getValorDF(3125,f.corr_liquidacion,p.cod_empleado) + -dbo.getValorDF(3100,f.corr_liquidacion,p.cod_empleado) " +
                    "  as 'Cotización Obligatoria y Adicional AFP',";
                }

                // Descuento codes are negated before they are added, so each descuento column adds
                // up the opposite sign of the stored detail values. 'Alcance Liquido' starts from
                // liquido and subtracts the values of codes 6000, 6002 and 7000. 'A pagar
                // (liquido)' is l.liquido plus f.liquido, with a missing finiquito counted as 0.
                query = query + complemento2 + " dbo.getOtrosDesctos(l.corr_liquidacion,p.cod_empleado,'L') + dbo.getOtrosDesctos(f.corr_liquidacion,p.cod_empleado,'F') as 'Otros Descuentos', " +
                
                " salud.nombre as 'Nombre Salud', -dbo.getValorDL(3200,l.corr_liquidacion,p.cod_empleado) + -dbo.getValorDF(3200,f.corr_liquidacion,p.cod_empleado) as 'Monto en Salud', " +
                
                " -dbo.getValorDL(2000,l.corr_liquidacion,p.cod_empleado) + -dbo.getValorDF(2000,f.corr_liquidacion,p.cod_empleado) as 'Impuesto a la Renta', " +
                
                " cast(dbo.getDatosColilla(p.cod_empleado,l.corr_liquidacion,null,null,5) as int) +  dbo.getValorDL(6000,l.corr_liquidacion,p.cod_empleado) +  "+
                " dbo.getValorDL(6002,l.corr_liquidacion,p.cod_empleado) + dbo.getValorDL(7000,l.corr_liquidacion,l.cod_empleado) +  "+
                " -dbo.getValorDL(3400,l.corr_liquidacion,l.cod_empleado) +  " +
                " (  " +
                "    cast(dbo.getDatosColilla(p.cod_empleado,f.corr_liquidacion,null,null,55) as int) +  dbo.getValorDF(6000,f.corr_liquidacion,p.cod_empleado) + "+
                "    dbo.getValorDF(6002,f.corr_liquidacion,p.cod_empleado) + dbo.getValorDF(7000,f.corr_liquidacion,p.cod_empleado) +  "+
                "    -dbo.getValorDF(3400,f.corr_liquidacion,l.cod_empleado) " +
                "   ) " +
                "   as 'Total Descuentos sin Anticipos', "+

                " l.liquido + -dbo.getValorDL(6000,l.corr_liquidacion,p.cod_empleado) +-dbo.getValorDL(6002,l.corr_liquidacion,p.cod_empleado) "+
                " + -dbo.getValorDL(7000,l.corr_liquidacion,p.cod_empleado) + "+
                " ( "+
                "   isnull(f.liquido,0) + -dbo.getValorDF(6000,f.corr_liquidacion,p.cod_empleado) + -dbo.getValorDF(6002,f.corr_liquidacion,p.cod_empleado) "+
                "   + -dbo.getValorDF(7000,f.corr_liquidacion,p.cod_empleado) "+
                "   ) "+
                "   as 'Alcance Liquido', "+
                " -cast(dbo.getDatosColilla(p.cod_empleado,l.corr_liquidacion,null,null,4)as int) + -cast(dbo.getDatosColilla(p.cod_empleado,f.corr_liquidacion,null,null,44)as int) as 'Anticipos', "+
                                
                " l.liquido + isnull(f.liquido,0) as 'A pagar (liquido)', "+

                " dbo.getValorDL(4400,l.corr_liquidacion,p.cod_empleado) + dbo.getValorDL(4500,l.corr_liquidacion,p.cod_empleado) + dbo.getValorDF(4400,f.corr_liquidacion,p.cod_empleado) + dbo.getValorDF(4500,f.corr_liquidacion,p.cod_empleado) as 'Aguinaldo' " +

                " from person p,afp,salud, lugar_trabajo, comuna, " +
                " liquidacion l left outer join finiquito f on (l.cod_empleado=f.cod_empleado and l.mes=f.mes and l.agno=f.agno and recontratacion='S') "+
                " where p.cod_empleado=l.cod_empleado and p.cod_afp=afp.cod_afp and p.cod_salud=salud.cod_salud and " +
                " l.agno=@anio and l.mes=@mes and p.cod_empresa=@cod_empresa" + reservado + " and p.codigo_lugar_trabajo = lugar_trabajo.codigo_lugar_trabajo"+
                " and lugar_trabajo.cod_comuna=comuna.cod_comuna and comuna.codigo_region=@region "+
                complemento + numero_licitacion + " order by p.apellido_paterno,p.apellido_materno,p.nombre1,p.nombre2,p.rut"; 


            // Five parameters are sent for every call. The SQL Server columns they compare against
            // determine how the string values are converted.
            return getDatos(query, new SqlParameter("@numero_licitacion", valor_licitacion), new SqlParameter("@anio", anio), new SqlParameter("@mes", mes),
                            new SqlParameter("@cod_empresa", cod_empresa), new SqlParameter("@region", region));
           
        }

        /// <summary>
        /// Produces the pay-slip summary list for one month. filtro is a raw SQL fragment that must
        /// be empty or begin with " and". The reserved-employee rule is the same as in
        /// getAnexo_Decl_PagCotiz. The same tipo labels as getLibroRemuneraciones restrict the list
        /// to regular or gratificación settlements.
        /// </summary>
        public String[,] getLiquidacionSueldo(String mes, String anio, String filtro, String cod_empresa, Boolean solo_reservados, String tipo)
        {
            String reservado = " and p.reservado='N'";
            String complemento = "";
                if (tipo.Equals("Sólo Liquidaciones"))
                {
                    complemento = " and l.gratificacion='N'";
                }
                if (tipo.Equals("Sólo Gratificaciones"))
                {
                    complemento = " and l.gratificacion='S'";
                }

            int cantidad_personas = 0;
            String complemento2 = "";

            try
            {
                // Same company-wide count as in getLibroRemuneraciones, and it fails the same way:
                // on error the count stays 0 and the columns that include seguro are chosen.
                cantidad_personas = Int32.Parse(this.getDatos("select count(cod_empleado) from person where cod_empresa=@cod_empresa",
                    new SqlParameter("@cod_empresa", cod_empresa))[0, 0]);
            }
            catch
            {
                MessageBox.Show("No se puede obtener la cantidad de trabajadores", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            
            // The reserved fragment is decided after the count, so the count always covers every
            // employee of the company, whatever the reserved setting is.
            if (Acceso_Reservado.getAcceso() && solo_reservados)
            {
                reservado = " and p.reservado='S'";
            }
            if (Acceso_Reservado.getAcceso() && !solo_reservados)
            {
                reservado = "";
            
            }

            // 'Dias No Trabajados' is 30 minus the days worked: 25 days worked gives 5.
            // 'Supervisor' and 'Lugar de Trabajo' are scalar subqueries, so they come back NULL
            // (an empty string) when the employee has no supervisor or workplace row.
            String query = " select  p.cod_empleado as 'Código', p.apellido_paterno + isnull(' ' + p.apellido_materno,'') + ' ' + p.nombre1 + isnull(' ' + p.nombre2,'') as 'Nombres', " +
                           " convert(varchar,p.rut) + '-' + p.dv as 'Rut', " +
                           " (select apellido_paterno + isnull(' ' + apellido_materno,'') + ' ' + nombre1 + isnull(' ' + nombre2,'') from person where cod_empleado=p.supervisor) as 'Supervisor', "+
                           " (select descripcion from lugar_trabajo where codigo_lugar_trabajo=p.codigo_lugar_trabajo) as 'Lugar de Trabajo', l.sueldo_base as 'Sueldo Base', 30 -  l.dias_trabajados as 'Dias No Trabajados',";

                                // The AFP column is text such as "<rate>% <AFP name>", with "
                                // JUBILADO" added for retirees. Above 100 employees the rate is
                                // base+comision, and otherwise seguro+base+comision. A retiree
                                // with jubilado_impone='N' always shows "0% ".
                                if (cantidad_personas > 100)
                                {
                                    complemento2 =" (select case when p.jubilado='S' and p.jubilado_impone='S' then convert(varchar,base_jubilado+comision_jubilado) + '% ' + nombre + ' JUBILADO' "+
                                    " when p.jubilado='N' then convert(varchar,base+comision) + '% ' + nombre "+
                                    " when p.jubilado='S' and p.jubilado_impone='N' then '0% ' + nombre + ' JUBILADO' end from afp where cod_afp=p.cod_afp) as 'AFP',";
                                    
                                }
                                else
                                {
                                    complemento2 = " (select case when p.jubilado='S' and p.jubilado_impone='S' then convert(varchar,seguro_jubilado+base_jubilado+comision_jubilado) + '% ' + nombre + ' JUBILADO' " +
                                    " when p.jubilado='N' then convert(varchar,seguro+base+comision) + '% ' + nombre " +
                                    " when p.jubilado='S' and p.jubilado_impone='N' then '0% ' + nombre + ' JUBILADO' end from afp where cod_afp=p.cod_afp) as 'AFP',";
                                }
                       // 'Total Haberes' sums values of type 'H', and 'Total Descuentos' sums
                       // negated values of type 'D'. 'Tipo de Pago' maps TARJETA, SERVIPAG and
                       // CHEQUE to printable labels, and any other forma_pago becomes NULL.
                       // 'Notas' is a scalar subquery per employee and month.
                       query = query + complemento2 +
                       " (select nombre from salud where cod_salud=p.cod_salud) as 'Salud', " +
                       " (select convert(varchar,(sum(isnull(valor,0)))) from detalle_liquidacion d,haber_descto h where d.cod_haber=h.cod_haber and " +
                       " d.cod_empleado=p.cod_empleado and d.corr_liquidacion=l.corr_liquidacion and h.imponible='S') as 'Renta Imponible', " +
                       " isnull(l.renta_tributaria,0) as 'Renta Tributaria', l.liquido + -dbo.getValorDL(6000,l.corr_liquidacion,p.cod_empleado) +  "+
                       " -dbo.getValorDL(6002,l.corr_liquidacion,p.cod_empleado) + -dbo.getValorDL(7000,l.corr_liquidacion,p.cod_empleado) "+
                       " as 'Alcance Liquido', " +
                      
                       " (select sum(isnull(valor,0)) from detalle_liquidacion d,haber_descto h where d.cod_haber=h.cod_haber and " +
                       " d.cod_empleado=p.cod_empleado and d.corr_liquidacion=l.corr_liquidacion and h.tipo='H') as 'Total Haberes', " +
                       " (select sum(isnull(-valor,0)) from detalle_liquidacion d,haber_descto h where d.cod_haber=h.cod_haber and " +
                       " d.cod_empleado=p.cod_empleado and d.corr_liquidacion=l.corr_liquidacion and h.tipo='D') as 'Total Descuentos', " +
                       " isnull(l.liquido,0) as 'Liquido'," +
                       " (case when p.forma_pago='TARJETA' then 'TRANSFERENCIA BANCARIA' when p.forma_pago='SERVIPAG' then 'SERVIPAG' when p.forma_pago='CHEQUE' then 'CHEQUE, EFECTIVO U OTRO' end) as 'Tipo de Pago', " +
                       " (select isnull(nota,'') from notas where cod_empleado=p.cod_empleado and agno=l.agno and mes=l.mes) as 'Notas' " +
                       " from person p, liquidacion l ,afp,salud,lugar_trabajo,comuna " +
                       " where p.cod_empleado=l.cod_empleado and afp.cod_afp=p.cod_afp and salud.cod_salud=p.cod_salud and lugar_trabajo.codigo_lugar_trabajo=p.codigo_lugar_trabajo " +
                       " and comuna.cod_comuna=lugar_trabajo.cod_comuna and p.cod_empresa=@cod_empresa and l.mes=@mes and l.agno=@anio" + reservado + filtro + complemento +
                       " order by supervisor,p.codigo_lugar_trabajo,p.apellido_paterno,p.cod_empleado";
            
            // Only three named parameters are used. filtro, reservado and complemento are already
            // part of the query text.
            return getDatos(query, new SqlParameter("@cod_empresa", cod_empresa), new SqlParameter("@mes", mes), new SqlParameter("@anio", anio));
        }

        /// <summary>
        /// Returns the registration data for employees who are still current in one company, one
        /// row each. Both reservado and filtro are raw SQL fragments placed straight after the join
        /// condition, so each must be empty or begin with " and". Dates are formatted with SQL
        /// Server style 105, which is dd-mm-yyyy.
        /// </summary>
        public String[,] getFichaIngreso(String reservado, String filtro, String cod_empresa)
        {
            // An employee is current when fecha_termino is null or later than this moment minus
            // one day. For example, if the query runs on day D at 10:00, a fecha_termino of D at
            // 00:00 is included and D−1 at 00:00 is not. tipo_contrato 'I' prints INDEFINIDO, and
            // any other value prints PARCIAL.
            String query = "select p.cod_empleado, p.apellido_paterno, p.apellido_materno, p.nombre1, p.nombre2, convert(varchar,p.rut) + '-' + p.dv, " +
                           " convert(varchar,p.fecha_nacimiento,105), (Select descripcion from estado_civil where cod_estado=p.estado_civil) as 'Estado Civil', " +
                           " p.direccion, (select codigo_region from comuna where cod_comuna=p.codigo_comuna) as 'Region', " +
                           " (select comuna from comuna where cod_comuna=p.codigo_comuna) as 'Comuna', "+
                           " (select ciudad from ciudad where cod_ciudad=p.codigo_ciudad) as 'Ciudad', " +
                            " p.fono1,p.fono2, p.jubilado, p.jubilado_impone, p.asig_familiar, convert(varchar,p.fecha_ingreso,105), convert(varchar,p.fecha_termino,105), " +
                           " case when p.tipo_contrato='I' then 'INDEFINIDO' else 'PARCIAL' end, " +
                           " (select cargo from cargo where cod_cargo=p.cod_cargo), " +
                           " (select nombre1 + isnull(' ' + nombre2,'') + ' ' + apellido_paterno + isnull(' ' + apellido_materno,'') from person where cod_empleado=p.supervisor), " +
                           " p.sueldo_base, " +
                           " (select nombre from afp where cod_afp=p.cod_afp), " +
                           " convert(int,p.ahorro_afp), " +
                           " isnull(convert(varchar,p.fecha_afiliacion,105),''), " +
                           " (select nombre from salud where cod_salud=p.cod_salud), " +
                           " convert(int,p.pactado_salud), " +
                           " (select descripcion from jornada where cod_jornada=p.cod_jornada), " +
                           " lt.codigo_rbd + isnull('-' + (select dv_rbd from lugar_trabajo where codigo_lugar_trabajo=p.codigo_lugar_trabajo),''), " +
                           " (select sum(valor) from atributos "+
                           " where cod_empleado=p.cod_empleado and cod_haber=1200) as movilizacion," +
                           " (select descripcion from lugar_trabajo where codigo_lugar_trabajo=p.codigo_lugar_trabajo), " +
                           " (select direccion from lugar_trabajo where codigo_lugar_trabajo=p.codigo_lugar_trabajo), " +
                           " (select ciudad from ciudad where cod_ciudad=(select cod_ciudad from lugar_trabajo where codigo_lugar_trabajo=p.codigo_lugar_trabajo)), " +
                           " (select comuna from comuna where cod_comuna=(select cod_comuna from lugar_trabajo where codigo_lugar_trabajo=p.codigo_lugar_trabajo)) from person p, comuna c, lugar_trabajo lt " +
                           " where (p.fecha_termino > dateadd(day,-1,getdate()) or p.fecha_termino is null) and " +
                           " p.codigo_lugar_trabajo=lt.codigo_lugar_trabajo and lt.cod_comuna=c.cod_comuna " + reservado +
                           filtro + " and p.cod_empresa=@cod_empresa order by p.supervisor,lt.codigo_lugar_trabajo, p.apellido_paterno, p.apellido_materno";

            // Results are ordered by supervisor, then workplace code, then surnames, so each
            // printed sheet follows that grouping.
            return this.getDatos(query, new SqlParameter("@cod_empresa", cod_empresa));
        }
    }
}
