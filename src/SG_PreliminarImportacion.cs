/*
 * Preview window for a CSV import. It loads the file into a DataTable, shows it in an editable
 * grid and, on Importar, hands that same table to the checker and then the loader of the context
 * chosen by the caller. An exception from ImportarCSV escapes the constructor, so the window is
 * never built for a missing or unreadable file. The context comparisons are exact and
 * case-sensitive.
 */
using System;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace GestionRemuneraciones
{
    public class SG_PreliminarImportacion : Form
    {
        private string contexto;
        DataGridView dataGridView_datos = new DataGridView();
        Button button_importar = new Button();
        Button button_cancelar = new Button();

        public SG_PreliminarImportacion(string archivo, string separador, string contexto)
        {
            this.contexto = contexto;
            Text = "Vista preliminar de la importación";
            ClientSize = new Size(640, 400);
            // The grid is bound to the returned table, so cell edits made in the preview change
            // the data that is later imported.
            dataGridView_datos.DataSource = new S_Import_Export_CSV().ImportarCSV(archivo, Encoding.Default, separador);
            dataGridView_datos.SetBounds(0, 0, 640, 360);
            dataGridView_datos.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            // Hides the blank new-row line, so every grid row is a real CSV row.
            dataGridView_datos.AllowUserToAddRows = false;
            button_importar.Text = "Importar";
            button_importar.SetBounds(470, 368, 75, 25);
            button_importar.Anchor = button_cancelar.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            button_importar.Click += button_importar_Click;
            button_cancelar.Text = "Cancelar";
            button_cancelar.SetBounds(555, 368, 75, 25);
            button_cancelar.Click += (s, e) => Close();
            Controls.AddRange(new Control[] { dataGridView_datos, button_importar, button_cancelar });
        }

        private void button_importar_Click(object sender, EventArgs e)
        {
            DataTable dt = (DataTable)dataGridView_datos.DataSource;
            try
            {
                if (contexto.Equals("lugar_trabajo"))
                {
                    Lugar_Trabajo_BD lugar = new Lugar_Trabajo_BD();
                    // Checking runs before writing, so if verificarImportacion throws,
                    // setImportacion is never reached.
                    lugar.verificarImportacion(dt);
                    lugar.setImportacion(dt);
                }
                else if (contexto.Equals("raciones"))
                {
                    Raciones_BD raciones = new Raciones_BD();
                    raciones.verificarImportacion(dt);
                    raciones.setImportacion(dt);
                }
                MessageBox.Show("Los datos se importaron correctamente", "Importación", MessageBoxButtons.OK, MessageBoxIcon.Information);
                Close();
            }
            catch
            {
                // Las clases de importación ya mostraron el motivo.
            }
        }
    }
}
