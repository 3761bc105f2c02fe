/*
 * Checks that the BCI and Banco de Chile payroll exporters pick the right employees from the
 * liquidation data and lay out their records correctly. The base class opens the database session
 * before each test, and the constructor then inserts the shared liquidation rows. The BCI test
 * passes reserved, code-range, name and active-staff filters to the CSV and TXT queries and
 * compares the employee codes that come back. The Banco de Chile test builds the expected
 * fixed-width header and body lines by hand and checks that the CSV output holds the same fields.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace GestionRemuneraciones.Tests
{
    public class NominaBancoTests : PruebaBD
    {
        public NominaBancoTests() { DatosLiquidaciones.Insertar(); }

        private static string Codigos(DataTable t)
        {
            // Sorts the codes and keeps duplicates, so the test does not depend on row order, and
            // an employee who appears twice, like 604, shows up twice.
            return string.Join(",", t.Rows.Cast<DataRow>().Select(r => r["Código Empleado"].ToString()).OrderBy(c => c));
        }

        [Fact]
        public void NominaBCI_FiltraReservadosRangoYPersonalVigente()
        {
            var bci = new ExportaNominaBCI_BD();
            DataTable todos = bci.getNominaCSV("SIETE A UNO", "6", "2023", "TARJETA", "Todos", "", "", "", "Todos");
            Assert.Equal("601,602,603,604,604", Codigos(todos));
            // The first five values after the first column of employee 601's row are compared in
            // order.
            Assert.Equal("12345678-5|PEREZ SOTO JUAN|601|10000000601|488290", string.Join("|", todos.Select("[Código Empleado]=601")[0].ItemArray.Skip(1).Take(5)));

            Assert.Equal("602", Codigos(bci.getNominaCSV("SIETE A UNO", "6", "2023", "TARJETA", "Sólo Reservados", "", "", "", "Todos")));
            Assert.Equal("601", Codigos(bci.getNominaCSV("SIETE A UNO", "6", "2023", "TARJETA", "Sólo NO Reservados", "Código Empleado", "601", "603", "Sólo Personal Vigente")));
            // The name filter takes a SQL LIKE pattern, so "GOMEZ%" matches names that start with
            // GOMEZ.
            Assert.Equal("603", Codigos(bci.getNominaCSV("SIETE A UNO", "6", "2023", "TARJETA", "Todos", "Nombre", "GOMEZ%", "", "Sólo Personal NO Vigente")));

            // The TXT query takes no active-staff argument, so both 604 rows pass the 603 to 699
            // range.
            DataTable txt = bci.getNominaTXT("SIETE A UNO", "6", "2023", "TARJETA", "Sólo NO Reservados", "Código Empleado", "603", "699");
            Assert.Equal("603,604,604", Codigos(txt));
            Assert.Equal("11111111|1|GOMEZ ROJAS PEDRO|601|10000000603|326240", string.Join("|", txt.Select("[Código Empleado]=603")[0].ItemArray.Skip(1).Take(6)));
        }

        [Fact]
        public void NominaBchile_LineasDeAnchoFijoYCsv()
        {
            var bch = new ExportaNominaBchile_BD();
            // The expected header shows the date 30-06-2023 written as 20230630 and the total
            // 2000000 written as "0000200000000", which is 2000000 followed by two zeros and
            // padded to 13 digits.
            Assert.Equal("01076123456" + "7" + "123" + "45   " + "NOMINA JUNIO".PadRight(25) + "01" + "20230630" + "0000200000000" + "   " + "N" + new string(' ', 324) + "PAGO" + Environment.NewLine,
                bch.getEncabezado("SIETE A UNO", "123", "45", "NOMINA JUNIO", "30-06-2023", "2000000", "N", "PAGO"));

            Func<bool, string> cuerpo = csv => bch.getCuerpo("SIETE A UNO", " and p.reservado='N'", "123", "45", "NOMINA JUNIO", "30-06-2023", "2000000", "N", "PAGO",
                "01", "12", "001", "REMUNERACIONES JUNIO", "0", "1", "N", "6", "2023", " and p.forma_pago='TARJETA'", csv);
            string[] lineas = cuerpo(false).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(4, lineas.Length);
            // Every body line, whatever the employee, must be exactly 400 characters wide.
            Assert.All(lineas, l => Assert.Equal(400, l.Length));
            string perez = "02076123456" + "7" + "123" + "  " + "00045" + "01" + "012345678" + "5" + "PEREZ SOTO JUAN".PadRight(60) + "0" + "CALLE PEREZ 601".PadRight(35)
                + "COMUNA UNO".PadRight(15) + "CIUDAD SIETE".PadRight(15) + new string(' ', 7) + "12" + "601" + "10000000601".PadRight(22) + "001" + "0000048829000"
                + "REMUNERACIONES JUNIO".PadRight(119) + "0000" + "0" + "000" + "0000000000" + "+" + "000001" + "N" + new string(' ', 45);
            Assert.Contains(perez, lineas);

            // With csv=true, getCuerpo writes to this fixed file in the temp folder, so the file
            // is deleted first to make sure the lines read back come from this call.
            string archivo = Path.Combine(Path.GetTempPath(), "empresa,person,comuna,ciudad,liquidacion,lugar_trabajo.csv");
            File.Delete(archivo);
            Assert.Equal("", cuerpo(true));
            string[] filas = File.ReadAllLines(archivo);
            // One header row of COLUMN names plus one row for each of the four body lines.
            Assert.Equal(5, filas.Length);
            Assert.StartsWith("COLUMN1;COLUMN2;", filas[0]);
            Assert.Contains("\"02\";\"076123456\";\"7\";\"123\";\"  \";\"00045\";", filas[1]);
            // Removing the quotes and semicolons from a CSV row must rebuild the fixed-width line
            // exactly, which shows the CSV fields are the same padded pieces.
            Assert.Contains(perez, filas.Select(f => f.Replace("\"", "").Replace(";", "")));

            string malo = null;
            // The date 31-02-2023 does not exist, so getEncabezado shows this message and returns
            // an empty string instead of throwing.
            Assert.Equal(new[] { "Error: Eror al obtener los datos para el encabezado" },
                Dialogos.Cerrar(() => malo = bch.getEncabezado("SIETE A UNO", "123", "45", "NOMINA", "31-02-2023", "2000000", "N", "PAGO")));
            Assert.Equal("", malo);

            // A month given as "JUNIO" instead of a number makes the body query fail; one message
            // is shown and the exception still reaches the caller.
            Assert.Equal(new[] { "Error: Error al obtener los datos para el cuerpo" }, Dialogos.Cerrar(() => Assert.ThrowsAny<Exception>(() =>
                bch.getCuerpo("SIETE A UNO", "", "123", "45", "NOMINA", "30-06-2023", "2000000", "N", "PAGO", "01", "12", "001", "REM", "0", "1", "N", "JUNIO", "2023", "", false))));
        }
    }
}
