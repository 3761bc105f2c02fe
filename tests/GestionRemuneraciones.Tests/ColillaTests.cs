/*
 * Prints pay slips end to end and reads the result back as a PDF. Fila builds the 40-column rows
 * that PrintColilla reads. The test copies two of them into a 2×40 array and calls
 * Click_en_imprimir, which must show no dialog. It then polls $HOME/PDF for a PDF written after
 * the start and inspects it with the pdfinfo and pdftotext command-line tools through Ejecutar.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace GestionRemuneraciones.Tests
{
    public class ColillaTests
    {
        // Una fila de 40 columnas como las lee PrintColilla: 0-2 empleado, 3-33 montos, 34 supervisor, 35 vencimiento,
        // 36 nota, 37 tarjeta, 38 aguinaldo ("0") o gratificación, 39 descuento celular.
        private static string[] Fila(string codigo, string nombre, string horasExtra, string tipoAguinaldo)
        {
            // Both rows carry the same amounts, so both pages are expected to show A PAGAR $
            // 462800. Index 20 (57200) and index 17 (555000) are the other amounts the asserts
            // look for.
            return new[] { codigo, nombre, "11.111.111-1", "500000", "0", "0", "500000", "4", horasExtra, "0", "25000", "525000",
                "0", "0", "0", "0", "30000", "555000", "11,44", "Capital", "57200", "0", "Fonasa", "35000", "0", "0", "0", "92200",
                "462800", "0", "0", "0", "92200", "462800", "JEFE " + codigo, "31-01-2024", "nota " + codigo, "1234", tipoAguinaldo, "0" };
        }

        /// <summary>
        /// Reads all of standard output before WaitForExit, so a full pipe cannot stall the child.
        /// A non-zero exit code yields null, which the polling loop treats as not ready yet.
        /// </summary>
        private static string Ejecutar(string programa, string argumentos)
        {
            using (Process p = Process.Start(new ProcessStartInfo(programa, argumentos) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string salida = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return p.ExitCode == 0 ? salida : null;
            }
        }

        [Fact]
        public void Imprimir_UnaPaginaPorFilaEnLaImpresoraPredeterminada()
        {
            string[][] filas = { Fila("501", "PEREZ SOTO JUAN", "40000", "0"), Fila("502", "ROJAS DIAZ ANA", "0", "1") };
            string[,] datos = new string[2, 40];
            for (int i = 0; i < 2; i++) for (int j = 0; j < 40; j++) datos[i, j] = filas[i][j];
            // Row two gets a null code and a null column 26, so printing must cope with missing
            // cells. Its page is still expected to show the name and the totals.
            datos[1, 0] = datos[1, 26] = null;
            string carpeta = Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF");
            // Set one second back so that a file whose timestamp is rounded down still counts as
            // new.
            DateTime inicio = DateTime.Now.AddSeconds(-1);

            var mensajes = Dialogos.Cerrar(() => new PrintColilla(new ColillaSueldo()).Click_en_imprimir(null, EventArgs.Empty,
                "EMPRESA 5XX", "76.543.210-K", "ENERO", "2024", "SANTIAGO", "31-01-2024", "EMPRESA 5XX", datos, "18279"));
            Assert.Empty(mensajes);

            string pdf = null, paginas = null;
            // Up to 120 tries of 500 ms, about a minute. A missing PDF, or pdfinfo failing on it,
            // leaves paginas null, and the loop waits again.
            for (int i = 0; i < 120 && paginas == null; i++)
            {
                Thread.Sleep(500);
                pdf = Directory.Exists(carpeta) ? new DirectoryInfo(carpeta).GetFiles("*.pdf")
                    .Where(f => f.LastWriteTime >= inicio).Select(f => f.FullName).FirstOrDefault() : null;
                paginas = pdf == null ? null : Ejecutar("pdfinfo", "\"" + pdf + "\"");
            }
            Assert.NotNull(paginas);
            // Two pages are expected, one per row of datos.
            Assert.Matches(@"Pages:\s+2\n", paginas);
            string hoja1 = Ejecutar("pdftotext", "-f 1 -l 1 \"" + pdf + "\" -"), hoja2 = Ejecutar("pdftotext", "-f 2 -l 2 \"" + pdf + "\" -");
            // Deleted so that a later run cannot pick up this file as its own.
            File.Delete(pdf);

            Assert.Contains("PEREZ SOTO JUAN", hoja1);
            Assert.Contains("$ 57200", hoja1);
            Assert.Contains("A PAGAR $ 462800", hoja1);
            Assert.Contains("RECIBÍ CONFORME", hoja1);
            Assert.Contains("PAGO CON TARJETA BANCARIA: 1234", hoja1);
            // Row one carries 40000 of overtime and type "0", so its page shows both the overtime
            // line and AGUINALDO. Row two has no overtime and type "1", so its page shows
            // GRATIFICACIÓN instead.
            Assert.Contains("HORAS EXTRAORDINAR", hoja1);
            Assert.Contains("AGUINALDO", hoja1);
            Assert.Contains("ROJAS DIAZ ANA", hoja2);
            Assert.DoesNotContain("PEREZ", hoja2);
            Assert.Contains("A PAGAR $ 462800", hoja2);
            Assert.DoesNotContain("HORAS EXTRAORDINAR", hoja2);
            Assert.Contains("GRATIFICACIÓN", hoja2);
            Assert.Contains("$ 555000", hoja2);
        }
    }
}
