/*
 * First step of a CSV import for the data set named by contexto. It can export a blank template,
 * lets the user pick a .csv or .txt file and a separator, and passes both to
 * SG_PreliminarImportacion, which it opens as an owned window.
 */
using System;
using System.Windows.Forms;
using System.Data.OleDb;
using Util;
using System.Data.SqlClient;

namespace GestionRemuneraciones
{
    public partial class SG_Importar : Form
    {
        /// <summary>
        /// Passed unchanged both to the template export and to the preview form.
        /// </summary>
        private string contexto;
        OpenFileDialog openFile;
        public SG_Importar(string contexto)
        {
            InitializeComponent();
            this.contexto = contexto;
            openFile = new OpenFileDialog();
            openFile.FileName = "";
            openFile.Filter = "Archivos de Texto|*.csv;*.txt";
        }

        private void linkLabel_obtenerPlantilla_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            S_Import_Export_CSV csv = new S_Import_Export_CSV();
            // The template always uses ";" as separator and a double quote as quote character,
            // whatever is typed in txt_separador.
            csv.ExportarPlantilla(contexto, ";", "\"",S_ConexionBD.getConexion());
            GC.Collect();
        }

        private void button_examinar_Click(object sender, EventArgs e)
        {
            // The dialog's result is not checked; after a cancel, FileName keeps its previous
            // value, which starts empty.
            openFile.ShowDialog();
            txt_archivo.Text = openFile.FileName;
        }

        private void button_siguiente_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                // Validation failures are thrown so that the catch below shows them and restores
                // the cursor.
                if (txt_archivo.Text.Equals(""))
                    throw new Exception("El nombre del archivo no debe estar vacío.\nHaga click en examinar para buscar un archivo de excel");
                if (txt_separador.Text.Equals(""))
                    throw new Exception("Debe especificar el separador del archivo CSV");
                SG_PreliminarImportacion preliminar = new SG_PreliminarImportacion(txt_archivo.Text, txt_separador.Text, contexto);
                preliminar.Show(this);
                this.Cursor = Cursors.Default;
                GC.Collect();
            }
            catch (Exception ex)
            {
                this.Cursor = Cursors.Default;
                MessageBox.Show(ex.Message, "Ocurrió un error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void button_cancelar_Click(object sender, EventArgs e)
        {
            this.Dispose();
        }

    }
}
