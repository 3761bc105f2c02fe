/*
 * Moves employee item data between a DataTable and a DataGridView using four fixed columns: Código
 * Empleado, Código Haber, Haber o Descuento and Valor. getDTAtributos creates an empty table with
 * those columns, and setDTAtributos copies the rows of such a table into a grid.
 */
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;


using Util;
using System.Drawing.Imaging;



namespace GestionRemuneraciones
{
    public class GH_Personal
    {
        /// <summary>
        /// Appends one grid row per table row without clearing the grid first. Cells are added by
        /// position, so the grid's first four columns must be in the order shown. Each value is
        /// copied as text through ToString; DBNull becomes an empty string.
        /// </summary>
        internal void setDTAtributos(DataGridView destino, DataTable origen)
        {
            foreach (DataRow row in origen.Rows)
            {
                DataGridViewRow r = new DataGridViewRow();

                DataGridViewCell c = new DataGridViewTextBoxCell();
                c.Value = row["Código Empleado"].ToString();
                r.Cells.Add(c);

                c = new DataGridViewTextBoxCell();
                c.Value = row["Código Haber"].ToString();
                r.Cells.Add(c);

                c = new DataGridViewTextBoxCell();
                c.Value = row["Haber o Descuento"].ToString();
                r.Cells.Add(c);

                c = new DataGridViewTextBoxCell();
                c.Value = row["Valor"].ToString();
                r.Cells.Add(c);

                destino.Rows.Add(r);
            }
        }

        /// <summary>
        /// Returns an empty table with the four column names read by setDTAtributos; columns added
        /// by name alone are typed as string.
        /// </summary>
        internal DataTable getDTAtributos()
        {
            DataTable dt = new DataTable();

            dt.Columns.Add("Código Empleado");
            dt.Columns.Add("Código Haber");
            dt.Columns.Add("Haber o Descuento");
            dt.Columns.Add("Valor");

            return dt;


        }
    }
}
