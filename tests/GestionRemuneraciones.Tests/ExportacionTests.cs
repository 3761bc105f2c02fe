/*
 * Exercises S_Import_Export_CSV, exporting from a grid and from SQL queries to files in the temp
 * folder. Files are read back with the system default encoding, so "Año" and "Ó" compare equal.
 * Headers come out in upper case, and every line ends with the separator.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Util;
using Xunit;

namespace GestionRemuneraciones.Tests
{
    public class ExportacionTests : PruebaBD
    {
        /// <summary>
        /// The accented alias makes the exported header DESCRIPCIÓN.
        /// </summary>
        private const string Consulta = "select cod_banco, descripcion as [Descripción], vigente from banco where cod_banco between 741 and 742 order by cod_banco";

        public ExportacionTests()
        {
            Ejecutar("delete from banco where cod_banco between 741 and 742");
            Ejecutar("insert into banco values (741, 'Banco Año', 1)");
            Ejecutar("insert into banco values (742, 'Otro', 0)");
        }

        private static string[] Leer(string archivo)
        {
            return File.ReadAllLines(archivo, Encoding.Default);
        }

        [Fact]
        public void ExportarCSV_DeUnaGrilla()
        {
            string archivo = Path.Combine(Path.GetTempPath(), "grilla741.csv");
            DataGridView grilla = new DataGridView();
            grilla.Columns.Add("Codigo", "Código");
            grilla.Columns.Add("Nombre", "Nombre");
            grilla.Rows.Add(741, "Banco Año");
            grilla.Rows.Add(742, "Otro");

            new S_Import_Export_CSV().ExportarCSV(grilla, "|", archivo);
            // The header uses the column name (Codigo), not the header text (Código), upper-cased.
            // The grid's blank new row produces no line.
            Assert.Equal(new[] { "CODIGO|NOMBRE|", "741|Banco Año|", "742|Otro|" }, Leer(archivo));
        }

        [Fact]
        public void ExportarCSV_DeUnaConsultaYExportaryGuardar()
        {
            string archivo = Path.Combine(Path.GetTempPath(), "bancos741.csv");
            File.Delete(archivo);
            // The file is the given name plus .csv in the temp folder. Data fields are wrapped in
            // the quote argument but the header is not, and bit values come out as True and False.
            new S_Import_Export_CSV().ExportarCSV(Consulta, "bancos741", ";", "\"", S_ConexionBD.getConexion());
            Assert.Equal(new[] { "COD_BANCO;DESCRIPCIÓN;VIGENTE;", "\"741\";\"Banco Año\";\"True\";", "\"742\";\"Otro\";\"False\";" }, Leer(archivo));

            string ruta = Path.Combine(Path.GetTempPath(), "guardado741");
            new S_Import_Export_CSV().ExportaryGuardar(ruta, Consulta, "banco", ",");
            Assert.Equal(new[] { "COD_BANCO,DESCRIPCIÓN,VIGENTE,", "741,Banco Año,True,", "742,Otro,False," }, Leer(ruta + ".csv"));

            File.Delete(archivo);
            Exception e = null;
            // On a failing query, ExportarCSV shows an error dialog and then throws with its own
            // message. It leaves no file behind and no progress bar open.
            Assert.Contains(Dialogos.Cerrar(() => e = Assert.ThrowsAny<Exception>(() => new S_Import_Export_CSV().ExportarCSV("select * from tabla_741", "bancos741", ";", "", S_ConexionBD.getConexion()))),
                m => m.Contains("Error al obtener la información"));
            Assert.Equal("No se puede exportar el archivo CSV", e.Message);
            Assert.False(File.Exists(archivo));
            Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is Barra_progreso);
            // ExportaryGuardar shows the same dialog but lets the SqlException through.
            Assert.Contains(Dialogos.Cerrar(() => Assert.Throws<System.Data.SqlClient.SqlException>(() => new S_Import_Export_CSV().ExportaryGuardar(ruta, "select * from tabla_741", "banco", ","))),
                m => m.Contains("Error al obtener la información"));
        }
    }
}
