/*
 * Produces the fixed-width text of a bank payroll file. It has one header line with record type 01
 * and one type 02 body line per employee liquidation. Every field is padded or cut in SQL with
 * convert(char(n)) or right-aligned zero padding, and the C# side only concatenates the columns of
 * each row and adds a newline. getEncabezado binds its values as parameters. getCuerpo builds its
 * whole statement as text, quoting values through texto and appending reservado and filtro as
 * given.
 */
using System;
using Util;
using System.Data;
using System.Data.SqlClient;

namespace GestionRemuneraciones
{
    public class ExportaNominaBchile_BD
    {
        public string getEncabezado(string empresa, string cod_convenio, string numero_nomina, string nombre_nomina, string fecha, string monto, string endoso, string tipo_pago)
        {
            string linea = "";
            
            try{
                // RIGHT('00000'+rut,9) keeps the last nine characters, so 12345678 becomes
                // 012345678. monto is padded to 11 digits plus fixed '00' decimals, so 1500
                // becomes 0000000150000. @fecha is converted to datetime and printed in style 112,
                // yyyymmdd.
                SqlCommand command = new SqlCommand("select convert(char(2),'01'), RIGHT('00000' + convert(varchar,e.rut_empresa),9), convert(char(1),e.dv_empresa),  convert(char(3),@cod_convenio), convert(char(5),@numero_nomina),  convert(char(25),@nombre_nomina), convert(char(2),'01'), convert(varchar,convert(datetime,@fecha),112), right('0000000000000' + convert(varchar,@monto),11) + '00', convert(char(3),''), convert(char(1),@endoso), convert(char(324),''), "
                + " convert(char(4),@tipo_pago) from Empresa e where e.Nombre_fantasia like @empresa", S_ConexionBD.getConexion());
                command.Parameters.AddWithValue("@cod_convenio", cod_convenio ?? "");
                command.Parameters.AddWithValue("@numero_nomina", numero_nomina ?? "");
                command.Parameters.AddWithValue("@nombre_nomina", nombre_nomina ?? "");
                command.Parameters.AddWithValue("@fecha", fecha ?? "");
                command.Parameters.AddWithValue("@monto", monto ?? "");
                command.Parameters.AddWithValue("@endoso", endoso ?? "");
                command.Parameters.AddWithValue("@tipo_pago", tipo_pago ?? "");
                // The company is matched with LIKE, so a name with wildcards can match several
                // companies, each producing its own header line.
                command.Parameters.AddWithValue("@empresa", empresa ?? "");
                DataTable tabla = new DataTable("empresa");
                new SqlDataAdapter(command).Fill(tabla);
                int numero_campos = tabla.Columns.Count;
                // Columns are appended in select order, which is the field order of the line; an
                // empty result leaves linea as an empty string.
                foreach (DataRow fila in tabla.Rows)
                {
                    for (int campo = 0; campo < numero_campos; campo++)
                    {
                        linea += fila[campo].ToString();
                    }
                    linea += Environment.NewLine;
                }//foreach que recorre los registros
            }catch{
                // The catch does not rethrow, so after a failure the caller receives whatever had
                // been built so far, possibly an empty string.
                new S_Excepcion("E", "Eror al obtener los datos para el encabezado");
            }
            return linea;
        }
        public string getCuerpo(string empresa, string reservado,string cod_convenio, string numero_nomina, string nombre_nomina, string fecha, string monto, string endoso, string tipo_pago,string medio_pago, string codAct_econom, string of_destino, string descripcion_pago, string vv_acum, string vv_correlativo, string vv_virtual,string mes,string anio,string filtro,bool csv)
        {
            string linea="", todas_las_lineas = "";
            try{
                // Company, person, commune, city, liquidation and workplace are joined with comma
                // joins, with the links in WHERE; only liquidations of the given mes and agno are
                // kept. reservado and filtro follow the month filter verbatim, so they must
                // already be SQL text starting with and. liquido uses the header's 11-digit plus
                // '00' scheme. numero_nomina is zero-padded to 5 characters and vv_correlativo to
                // 6, so 1 becomes 000001.
                string consulta = " select convert(char(2),'02'), RIGHT('00000' + convert(varchar,e.rut_empresa),9), convert(char(1),e.dv_empresa), convert(char(3)," + texto(cod_convenio) + "), convert(char(2),''), right('00000' + convert(varchar," + texto(numero_nomina) + "),5), convert(char(2)," + texto(medio_pago) + 
                    "), RIGHT('00000' + convert(varchar,p.rut),9), convert(char(1),p.dv), convert(char(60),p.apellido_paterno + ' ' + p.apellido_materno + ' ' + p.nombre1), convert(char(1),'0'), convert(char(35),p.direccion), convert(char(15),c.comuna), convert(char(15),ci.ciudad), convert(char(7),''), convert(char(2)," + texto(codAct_econom)
                    + "), convert(char(3),dbo.getCodBanco_Exporta(p.cod_banco)), convert(char(22),p.tarjeta_bancaria), convert(char(3)," + texto(of_destino) + "), right('0000000000000000' + convert(varchar,l.liquido),11) + '00', convert(char(119)," + texto(descripcion_pago) + "), convert(char(4),'0000'), convert(char(1)," + texto(vv_acum)
                    + "), convert(char(3),'000'), convert(char(10),'0000000000'), convert(char(1),'+'), RIGHT('00000' + convert(varchar," + texto(vv_correlativo) + "),6), convert(char(1)," + texto(vv_virtual) + "), convert(char(45),'') from Empresa e, person p, comuna c, ciudad ci, liquidacion l, lugar_trabajo lt "
                    + " where p.cod_empleado=l.cod_empleado and p.codigo_ciudad=ci.cod_ciudad and p.codigo_lugar_trabajo=lt.codigo_lugar_trabajo " 
                    + " and p.codigo_comuna=c.cod_comuna and e.cod_empresa=p.cod_empresa and e.nombre_fantasia like " + texto(empresa) + " and l.mes=" + texto(mes) + " and l.agno=" + texto(anio) + " " + reservado + " " + filtro;
                // Tables[0] holds the body rows with the columns in select order.
                DataTable tabla = Consultas_Genericas_BD.Consultas_2_Dimensiones_DS(consulta, "empresa,person,comuna,ciudad, liquidacion").Tables[0];
                // With csv set, the same statement goes to the CSV exporter with ';' as separator
                // and '"' as quote, and the method returns an empty string because
                // todas_las_lineas stays untouched.
                if (csv)
                    new S_Import_Export_CSV().ExportarCSV(consulta, "empresa,person,comuna,ciudad,liquidacion,lugar_trabajo", ";", "\"", S_ConexionBD.getConexion());
                else
                {
                    int numero_campos = tabla.Columns.Count;
                    foreach (DataRow fila in tabla.Rows)
                    {
                        for (int campo = 0; campo < numero_campos; campo++)
                        {
                            linea += fila[campo].ToString();
                        }
                        // linea is cleared after each row so every employee produces exactly one
                        // line.
                        todas_las_lineas = todas_las_lineas + linea + Environment.NewLine;
                        linea = "";
                    }//foreach que recorre los registros
                }
            }catch{
                // Unlike getEncabezado, a failure here reaches the caller as an S_Excepcion.
                throw new S_Excepcion("E", "Error al obtener los datos para el cuerpo");
            }
            return todas_las_lineas;
        }
        /// <summary>
        /// Turns a value into a T-SQL string literal by doubling single quotes; null becomes ''.
        /// O'Hara becomes 'O''Hara'.
        /// </summary>
        private static string texto(string valor)
        {
            return "'" + (valor ?? "").Replace("'", "''") + "'";
        }
    }
}
