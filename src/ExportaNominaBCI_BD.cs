/*
 * Runs filtered payroll queries against the getNominaBCICSV and getNominaBCITXT sources and
 * returns the matching rows as a DataTable. Each public method starts from a fixed parameterized
 * select and appends SQL fragments. The fragments come from the caller's option labels: reserved
 * status, a column filter and, for CSV only, employment status. The finished text goes to
 * consultar, which binds every value and fills the table. Only the filter column name is spliced
 * into the text, as a bracketed identifier; all values travel as parameters.
 */
using System;
using Util;
using System.Data;
using System.Data.SqlClient;
namespace GestionRemuneraciones
{
    class ExportaNominaBCI_BD
    {
        public DataTable getNominaCSV(string empresa, string mes, string anio,string formaPago,string reservado,string filtro,string filtro_valor1,string filtro_valor2,string vigencia)
        {
            string consulta = "select * from dbo.getNominaBCICSV where Empresa=@empresa  and Mes=@mes and [Año]=@anio and [Forma Pago]=@formaPago";

            // reservado is turned from a label into a SQL fragment; a label other than the three
            // listed is appended to the query exactly as received.
            if (reservado.Equals("Todos"))
                reservado = "";
            else if (reservado.Equals("Sólo Reservados"))
                reservado = " and [Reservado]='S'";
            else if (reservado.Equals("Sólo NO Reservados"))
                reservado = " and [Reservado]='N'";

            // An empty filtro adds nothing. "Código Empleado" becomes a range test between both
            // values; any other name becomes a LIKE on @filtro_valor1, so the caller supplies its
            // own wildcards. Doubling ] keeps the name inside its brackets, e.g. a]b becomes
            // [a]]b].
            if (!filtro.Equals(""))
                if (filtro.Equals("Código Empleado"))
                    filtro = " and [" + filtro.Replace("]", "]]") + "] between @filtro_valor1 and @filtro_valor2";
                else
                    filtro = " and [" + filtro.Replace("]", "]]") + "] like @filtro_valor1";
            // Compares [Fecha Término] with the last day of the month. Read as day-month-year, mes
            // 02 and anio 2024 give 01-02-2024, plus one month is 01-03-2024, minus one day is
            // 29-02-2024. A later or null termination counts as vigente; the NOT branch takes the
            // non-null dates on or before that day.
            if (vigencia.Equals("Sólo Personal Vigente"))
                vigencia = " and ([Fecha Término] > DATEADD(day,-1,(dateadd(month,1,'01-' + @mes + '-' + @anio))) or [Fecha Término] is null)";
            else if (vigencia.Equals("Sólo Personal NO Vigente"))
                vigencia = " and ([Fecha Término] <= DATEADD(day,-1,(dateadd(month,1,'01-' + @mes + '-' + @anio))) and [Fecha Término] is not null)";
            else if (vigencia.Equals("Todos"))
                vigencia = "";

            // Each fragment starts with " and", so they can be appended in any combination after
            // the WHERE clause.
            return consultar(consulta + reservado + filtro + vigencia, empresa, mes, anio, formaPago, filtro_valor1, filtro_valor2);
        }
        /// <summary>
        /// Same reservado and filtro rules as getNominaCSV, but with no vigencia condition.
        /// </summary>
        public DataTable getNominaTXT(string empresa, string mes, string anio, string formaPago, string reservado, string filtro, string filtro_valor1, string filtro_valor2)
        {
            string consulta = "select * from dbo.getNominaBCITXT where Empresa=@empresa  and Mes=@mes and [Año]=@anio and [Forma Pago]=@formaPago";

            if (reservado.Equals("Todos"))
                reservado = "";
            else if (reservado.Equals("Sólo Reservados"))
                reservado = " and [Reservado]='S'";
            else if (reservado.Equals("Sólo NO Reservados"))
                reservado = " and [Reservado]='N'";

            if (!filtro.Equals(""))
                if (filtro.Equals("Código Empleado"))
                    filtro = " and [" + filtro.Replace("]", "]]") + "] between @filtro_valor1 and @filtro_valor2";
                else
                    filtro = " and [" + filtro.Replace("]", "]]") + "] like @filtro_valor1";

            return consultar(consulta + reservado + filtro, empresa, mes, anio, formaPago, filtro_valor1, filtro_valor2);
        }
        private static DataTable consultar(string consulta, string empresa, string mes, string anio, string formaPago, string filtro_valor1, string filtro_valor2)
        {
            DataTable tabla = new DataTable();
            using SqlCommand command = new SqlCommand(consulta, S_ConexionBD.getConexion());
            command.Parameters.AddWithValue("@empresa", empresa ?? "");
            command.Parameters.AddWithValue("@mes", mes ?? "");
            command.Parameters.AddWithValue("@anio", anio ?? "");
            command.Parameters.AddWithValue("@formaPago", formaPago ?? "");
            command.Parameters.AddWithValue("@filtro_valor1", filtro_valor1 ?? "");
            command.Parameters.AddWithValue("@filtro_valor2", filtro_valor2 ?? "");
            using SqlDataAdapter adaptador = new SqlDataAdapter(command);
            adaptador.Fill(tabla);
            return tabla;
        }
    }
}
