/*
 * Builds and runs a filtered select over a view or table and returns the rows as a DataTable named
 * after it.
 */
using System.Data;
using System.Data.SqlClient;

namespace Util
{
    public static class ConsultaBD
    {
        public static DataTable BuscarCualquierColumna(string columna, string valor, string columnaVigente, string filtroAdicional, string orderBy, string vista, string columnaOrden, bool primeros200, SqlConnection conexion)
        {
            SqlCommand cmd = new SqlCommand("", conexion);
            string filtro = "";
            // Without both a value and a column, no text filter is added. A single column gets
            // valor as given, so the caller supplies any % wildcards. Names are bracketed with ]
            // doubled, so a]b becomes [a]]b].
            if (!string.IsNullOrEmpty(valor) && !string.IsNullOrEmpty(columna))
            {
                if (columna.Equals("Cualquiera"))
                {
                    DataTable columnas = new DataTable();
                    // where 1=0 returns only the column list. For columns Id and Nombre the loop
                    // yields and ([Id] like @valor or [Nombre] like @valor), and valor gets % on
                    // both sides for a contains match.
                    new SqlDataAdapter("select * from " + vista + " where 1=0", conexion).Fill(columnas);
                    foreach (DataColumn c in columnas.Columns)
                        filtro += (filtro.Equals("") ? "" : " or ") + "[" + c.ColumnName.Replace("]", "]]") + "] like @valor";
                    filtro = " and (" + filtro + ")";
                    valor = "%" + valor + "%";
                }
                else
                    filtro = " and [" + columna.Replace("]", "]]") + "] like @valor";
                cmd.Parameters.AddWithValue("@valor", valor);
            }
            if (columnaVigente.Equals("Vigente"))
                filtro += " and [Vigente]=1";
            // where 1=1 lets every filter piece start with and; orderBy wins over columnaOrden
            // when given.
            cmd.CommandText = "select " + (primeros200 ? "top 200 " : "") + "* from " + vista + " where 1=1" + filtro + " " + filtroAdicional
                + " order by " + (string.IsNullOrEmpty(orderBy) ? "[" + columnaOrden + "]" : orderBy);
            DataTable dt = new DataTable(vista);
            new SqlDataAdapter(cmd).Fill(dt);
            return dt;
        }
    }
}
