/*
 * Checks the report queries of GetDatosImprime against fixed payroll data that the constructor
 * inserts through DatosLiquidaciones.Insertar. xUnit builds a new instance per test, so that
 * seeding runs before every test. Each query returns a string[,]; Filas joins each row with '|'
 * and Columna joins one column with ',', so whole rows or orderings compare as single strings. The
 * arguments give month, year, codes, extra SQL conditions, a liquidation type and a
 * reserved-access flag. The last test changes the role's reserved-access setting and must restore
 * it in finally.
 */
using System.Linq;
using Util;
using Xunit;

namespace GestionRemuneraciones.Tests
{
    public class InformesTests : PruebaBD
    {
        private readonly GetDatosImprime informes = new GetDatosImprime();

        public InformesTests() { DatosLiquidaciones.Insertar(); }

        private static string[] Filas(string[,] d)
        {
            // Row i becomes its cells 0..n-1 joined with '|'. Empty cells stay as empty segments,
            // which is why expected strings contain '||'.
            return Enumerable.Range(0, d.GetLength(0)).Select(i => string.Join("|", Enumerable.Range(0, d.GetLength(1)).Select(j => d[i, j]))).ToArray();
        }

        private static string Columna(string[,] d, int j)
        {
            return string.Join(",", Enumerable.Range(0, d.GetLength(0)).Select(i => d[i, j]));
        }

        [Fact]
        public void LibroRemuneraciones_SumaLiquidacionYFiniquitoDelMes()
        {
            string[] libro = Filas(informes.getLibroRemuneraciones("6", "2023", "601", "", "601", "Todos", ""));
            // Five rows for the month: the person with two documents appears only once, with the
            // amounts summed as traced below.
            Assert.Equal(5, libro.Length);
            // PEREZ: liquidación 2 y finiquito 3 de junio. Sueldo 500000+33333, bonificación 25000+5000, imponible 700000+38333,
            // otros no imponibles 15000+2000, haberes 775000+40333, AFP 80080+10430+10000+4385, otros descuentos 5000+1000,
            // salud 49000+2683, descuentos sin anticipos 104895+6000+51683+8000+4200 (cesantía), alcance 488290+120000+22265+10000,
            // anticipos 100000+20000+10000, a pagar 488290+22265.
            Assert.Contains("PEREZ SOTO JUAN ANDRES|12345678-5|30|533333|40000|135000|30000|738333|2|20000|30000|17000|815333|AFP SIETE|12,93|104895|6000"
                + "|FONASA|51683|8000|174778|640555|130000|510555|10000", libro);
            Assert.Contains("ALVAREZ DIAZ MARIA|9876543-2|30|1234567|0|0|0|1234567|0|0|0|0|1234567|AFP SIETE|12,93|159629|0|ISAPRE SIETE|126002|50000|343038|891529|0|891529|0", libro);

            // The extra condition " and p.reservado='N'", the type 'Sólo Gratificaciones' and the
            // last argument LIC-1 together narrow the result to one row.
            Assert.Equal(new[] { "SILVA MORA ANA LUISA|22222222-2|0|0|0|100000|0|100000|0|0|0|0|100000|AFP SIETE|12,93|11440|0|FONASA|7000|0|18440|81560|0|81560|0" },
                Filas(informes.getLibroRemuneraciones("6", "2023", "601", " and p.reservado='N'", "601", "Sólo Gratificaciones", "LIC-1")));
            Assert.Equal("ROJAS VERA ELENA,TAPIA LUIS", Columna(informes.getLibroRemuneraciones("6", "2023", "602", "", "602", "Sólo Liquidaciones", ""), 0));
            // When the third and fifth codes differ (602 and 601) the query returns no rows rather
            // than an error.
            Assert.Empty(Filas(informes.getLibroRemuneraciones("6", "2023", "602", "", "601", "Todos", "")));

            string[,] malo = new string[0, 0];
            // A non-numeric code X makes the query fail. The method shows a message starting with
            // "Ocurrió un Error" and returns null, which replaces the empty array set beforehand,
            // so the null check is meaningful.
            Assert.Contains(Dialogos.Cerrar(() => malo = informes.getLibroRemuneraciones("6", "2023", "601", "", "X", "Todos", "")), m => m.StartsWith("Ocurrió un Error"));
            Assert.Null(malo);
        }

        [Fact]
        public void LiquidacionSueldoYFichaIngreso_OrdenanPorSupervisor()
        {
            string[,] liquidaciones = informes.getLiquidacionSueldo("6", "2023", "", "601", false, "Todos");
            // The first column isn't sorted by code: 602 comes after 603. The row for 602 names
            // 601's person as supervisor in its fourth column.
            Assert.Equal("601,603,602,604,604", Columna(liquidaciones, 0));
            Assert.Equal("601|PEREZ SOTO JUAN ANDRES|12345678-5||CASA MATRIZ|500000|2|12.93% AFP SIETE|FONASA|700000|556290|608290|775000|286710|488290"
                + "|TRANSFERENCIA BANCARIA|LICENCIA DE DOS DIAS", Filas(liquidaciones)[0]);
            Assert.StartsWith("602|ALVAREZ DIAZ MARIA|9876543-2|PEREZ SOTO JUAN ANDRES|CASA MATRIZ|", Filas(liquidaciones)[2]);
            Assert.Equal("603,604", Columna(informes.getLiquidacionSueldo("6", "2023", " and p.codigo_lugar_trabajo=602", "601", false, "Sólo Liquidaciones"), 0));

            // 603 terminó en 2023 y 604 termina en 2099: la ficha lista a quien sigue vigente.
            string[] fichas = Filas(informes.getFichaIngreso("", "", "601"));
            Assert.Equal(new[] { "601", "602", "604" }, fichas.Select(f => f.Split('|')[0]));
            // Ficha dates come out as dd-mm-yyyy, and the decimal amount uses a comma (30000,00).
            Assert.Equal("601|PEREZ|SOTO|JUAN|ANDRES|12345678-5|20-01-1980|CASADO|CALLE PEREZ 601|601|COMUNA UNO|CIUDAD SIETE|221234567||N|N|S|01-03-2015||INDEFINIDO"
                + "|CAJERO||500000|AFP SIETE|10000||FONASA|0|COMPLETA|12345-5|30000,00|CASA MATRIZ|AVENIDA UNO 100|CIUDAD SIETE|COMUNA UNO", fichas[0]);
            Assert.Contains("|JUAN ANDRES PEREZ SOTO|500000|AFP SIETE|10000||ISAPRE SIETE|3|", fichas[1]);
        }

        [Fact]
        public void Declaraciones_AFPIsapreCajaYAnexos()
        {
            // Each anexo row ends with a head count and a total. The second row's 1934567 is
            // 1234567 + 700000, the imponible amounts of its two people in the libro above.
            Assert.Equal(new[] { "CALLE DOS 200|COMUNA DOS||601|3|800000", "AVENIDA UNO 100|COMUNA UNO||601|2|1934567" },
                Filas(informes.getAnexo_Decl_PagCotiz("6", "2023", "601", false)));
            // Rows are per document, so the same RUT appears twice (300000 and 100000). Some names
            // keep a trailing space from an empty name part.
            Assert.Equal(new[] { "9876543-2|ALVAREZ DIAZ MARIA |1234567", "11111111-1|GOMEZ ROJAS PEDRO |400000", "12345678-5|PEREZ SOTO JUAN ANDRES|700000",
                "22222222-2|SILVA MORA ANA LUISA|300000", "22222222-2|SILVA MORA ANA LUISA|100000" }, Filas(informes.getAnexo_Trabajadores_ACHS("6", "2023", "601", false)));

            // This query takes the month by name (JUNIO), unlike the numeric months passed
            // elsewhere.
            string[] caja = Filas(informes.getAnexo_Trab_Caja_Compensacion("JUNIO", "2023", "601", "", ""));
            Assert.Equal(5, caja.Length);
            Assert.Contains("PEREZ SOTO JUAN ANDRES|12345678-5|13-06-2023|14-06-2023|700000|0|2|20000|2|0|0|4200|S", caja);
            Assert.Contains("ALVAREZ DIAZ MARIA |9876543-2|||0|1234567|0|0|0|0|0|0|S", caja);

            string[] afp = Filas(informes.getDeclaraciónAFP("6", "2023", "601", "601", false));
            Assert.Equal(4, afp.Length);
            // 90510 is 80080 + 10430, the first two AFP amounts from the libro comment, and the
            // dates keep their time part.
            Assert.Equal("12345678-5|PEREZ SOTO JUAN ANDRES|700000|90510|10000|700000|4200|16800|3|13-06-2023 0:00:00|14-06-2023 0:00:00|", afp[1]);
            // temp_afp must be empty after the call, so the declaration leaves no rows in that
            // work table.
            Assert.Equal(0, Valor("select count(*) from temp_afp"));

            Assert.Equal(new[] { "9876543-2||ALVAREZ DIAZ MARIA|1234567|86419|0|0|39583|126002|126002|0||" },
                Filas(informes.getDeclaracionIsapre("6", "2023", "602", "601", false)));
        }

        [Fact]
        public void AccesoReservado_SinAccesoSoloVeNoReservados()
        {
            // While the role still has reserved access, passing true lists only 9876543-2. The
            // anexo and liquidation queries likewise keep only that person, whose imponible is
            // 1234567.
            Assert.Equal("9876543-2", Columna(informes.getAnexo_Trabajadores_ACHS("6", "2023", "601", true), 0));
            Assert.Equal("AVENIDA UNO 100|COMUNA UNO||601|1|1234567", Filas(informes.getAnexo_Decl_PagCotiz("6", "2023", "601", true)).Single());
            Assert.Equal("9876543-2", Columna(informes.getDeclaraciónAFP("6", "2023", "601", "601", true), 0));
            Assert.Equal("602", Columna(informes.getLiquidacionSueldo("6", "2023", "", "601", true, "Todos"), 0));
            try
            {
                // Reserved access is read when connecting, so after changing the role the test
                // reconnects, and getAcceso must then report false.
                Ejecutar("update rol set acceso_reservado='N' where rol=@p0", Usuario);
                new BD_Conectar().Conectar(new Obj_Conectar { Nombre_Usuario = Usuario, Contrasena = Contrasena });
                Assert.False(Acceso_Reservado.getAcceso());

                // Without access, the same true argument now returns everyone except 9876543-2.
                Assert.Equal("11111111-1,12345678-5,22222222-2,22222222-2", Columna(informes.getAnexo_Trabajadores_ACHS("6", "2023", "601", true), 0));
                // Even with false, the anexo drops that person: the count is 1 and the total
                // 700000, instead of 2 and 1934567.
                Assert.Equal("AVENIDA UNO 100|COMUNA UNO||601|1|700000", Filas(informes.getAnexo_Decl_PagCotiz("6", "2023", "601", false))[1]);
                Assert.DoesNotContain("9876543-2", Columna(informes.getDeclaraciónAFP("6", "2023", "601", "601", true), 0));
                Assert.Empty(Filas(informes.getDeclaracionIsapre("6", "2023", "602", "601", true)));
                // Place 602's row disappears, leaving 601,603,604,604.
                Assert.Equal("601,603,604,604", Columna(informes.getLiquidacionSueldo("6", "2023", "", "601", false, "Todos"), 0));
            }
            finally
            {
                // Restored in finally so that a failed assertion doesn't leave the role without
                // reserved access for later tests.
                Ejecutar("update rol set acceso_reservado='S' where rol=@p0", Usuario);
            }
        }
    }
}
