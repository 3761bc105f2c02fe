/*
 * Tests the CSV reader and the row checks of two import targets, with no database setup.
 * ImportarCSV turns a file into a DataTable whose column names come from the header line.
 * verificarImportacion on Lugar_Trabajo_BD and Raciones_BD shows a message for a bad row and
 * throws; Dialogos.Cerrar captures the message.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using Xunit;

namespace GestionRemuneraciones.Tests
{
    public class ImportacionTests
    {
        [Fact]
        public void ImportarCSV_LeeEncabezadoYFilas()
        {
            string archivo = Path.GetTempFileName();
            File.WriteAllText(archivo, "CODIGO;DESCRIPCION\n1;Escuela A\n2;Liceo B\n");
            DataTable dt = new S_Import_Export_CSV().ImportarCSV(archivo, Encoding.UTF8, ";");
            // Only two rows, because the header line becomes the column names rather than data.
            Assert.Equal(2, dt.Rows.Count);
            Assert.Equal("DESCRIPCION", dt.Columns[1].ColumnName);
            Assert.Equal("Liceo B", dt.Rows[1][1]);
            // Opening the file for writing and disposing it at once confirms that ImportarCSV left
            // no handle that blocks write access.
            File.OpenWrite(archivo).Dispose();
        }

        [Fact]
        public void ImportarCSV_SinArchivoLanzaExcepcion()
        {
            Assert.Throws<FileNotFoundException>(() => new S_Import_Export_CSV().ImportarCSV("/no/existe.csv", Encoding.UTF8, ";"));
        }

        [Fact]
        public void LugarTrabajo_RechazaCodigoNoNumericoNombrandoLaFila()
        {
            DataTable dt = new DataTable();
            // Fourteen columns match the lugar_trabajo layout. Values are placed by position, so
            // the first column is the workplace code.
            for (int i = 0; i < 14; i++) dt.Columns.Add("c" + i);
            dt.Rows.Add("15", "1", "Escuela", "Calle 1", "1", "1", "", "S", "1", "", "", "", "", "");
            dt.Rows.Add("X7", "1", "Liceo", "Calle 2", "1", "1", "", "S", "1", "", "", "", "", "");
            // The first row is valid, so the message must name the second row's non-numeric code
            // X7.
            var vistos = Dialogos.Cerrar(() => Assert.ThrowsAny<Exception>(() => new Lugar_Trabajo_BD().verificarImportacion(dt)));
            Assert.Contains(vistos, v => v.Contains("Código Lugar de Trabajo:X7"));
        }

        [Fact]
        public void Raciones_RechazaFechaFueraDeFormato()
        {
            DataTable dt = new DataTable();
            for (int i = 0; i < 11; i++) dt.Columns.Add("c" + i);
            // The year-first date in the tenth column is rejected, with a message quoting the
            // expected dd-mm-aaaa form.
            dt.Rows.Add("15", "P1", "1", "1", "1", "1", "1", "JUNAEB", "1", "2024-03-01", "S");
            var vistos = Dialogos.Cerrar(() => Assert.ThrowsAny<Exception>(() => new Raciones_BD().verificarImportacion(dt)));
            Assert.Contains(vistos, v => v.Contains("dd-mm-aaaa"));
        }
    }
}
