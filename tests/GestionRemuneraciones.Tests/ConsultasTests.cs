/*
 * Checks the search methods of the BD_* classes. Each takes the search text, the column to search
 * ("Cualquiera" searches any column), an extra SQL condition, an order clause and some flags.
 * xUnit builds a new instance for every test, so the constructor reseeds range 700-799 each time.
 * It inserts two rows per catalog, two employees, 210 attributes for employee 701 and one for 702.
 * Columna turns one result column into strings for comparison.
 */
using System.Collections;
using System.Data;
using System.Linq;
using Xunit;

namespace GestionRemuneraciones.Tests
{
    public class ConsultasTests : PruebaBD
    {
        /// <summary>
        /// Returns one column's values as strings, chosen by index, in the order the query gave
        /// them.
        /// </summary>
        private static string[] Columna(DataTable dt, int columna = 0)
        {
            return dt.Rows.Cast<DataRow>().Select(r => r[columna].ToString()).ToArray();
        }

        public ConsultasTests()
        {
            // Employee rows go first, and horario before jornada, so nothing that points at a
            // catalog code outlives it.
            foreach (string t in new[] { "atributos", "person" })
                Ejecutar("delete from " + t + " where cod_empleado between 700 and 799");
            Ejecutar("delete from horario where cod_horario between 700 and 799 or cod_jornada between 700 and 799");
            foreach (string t in new[] { "cargo", "empresa", "afp", "banco", "salud", "haber_descto", "departamento", "jornada", "ciudad", "comuna", "region" })
                Ejecutar("delete from " + t + " where cod_" + (t == "haber_descto" ? "haber" : t) + " between 700 and 799");
            Ejecutar("delete from apv where codigo_apv between 700 and 799");
            Ejecutar("delete from asignacion_familiar where tramo between 700 and 799");
            Ejecutar("delete from parametros where cod_parametro between 700 and 799");
            // unidad_medida is keyed by text, so test rows are marked by the U7 prefix instead of
            // a numeric range.
            Ejecutar("delete from unidad_medida where unidad_medida like 'U7%'");
            for (int i = 701; i <= 702; i++)
            {
                Ejecutar("insert into cargo values (@p0, @p1)", i, "Cargo " + i);
                Ejecutar("insert into empresa (cod_empresa, razon_social, nombre_fantasia, rut_empresa, dv_empresa) values (@p0, @p1, @p1, 76000000, 'K')", i, "Empresa " + i);
                // The i == 701 flag makes 701 vigente and 702 not vigente. The tests use this to
                // see which flag keeps only vigente rows.
                Ejecutar("insert into afp (cod_afp, nombre, base, vigente) values (@p0, @p1, 10.5, @p2)", i, "Afp " + i, i == 701);
                Ejecutar("insert into banco values (@p0, @p1, @p2)", i, "Banco " + i, i == 701);
                Ejecutar("insert into salud values (@p0, @p1, 'S', @p2)", i, "Salud " + i, i == 701);
                Ejecutar("insert into apv values (@p0, '1', @p1, 'AFP', @p2)", i, "Apv " + i, i == 701);
                Ejecutar("insert into haber_descto (cod_haber, descripcion, tipo) values (@p0, @p1, 'H')", i, "Haber " + i);
                Ejecutar("insert into asignacion_familiar values (@p0, 0, 100, @p0)", i);
                Ejecutar("insert into departamento values (@p0, @p1, @p2)", i, "Depto " + i, i == 701);
                Ejecutar("insert into jornada values (@p0, @p1)", i, "Jornada " + i);
                // Both horarios belong to jornada 701, so looking up horario 702 still shows
                // "Jornada 701".
                Ejecutar("insert into horario values (@p0, 701, @p1, '08:00-17:00')", i, "Horario " + i);
                Ejecutar("insert into region values (@p0, @p1)", i, "Región " + i);
                // Comuna 701's name contains an apostrophe, which exercises quoting in GetComunas
                // and getNombreComunas. Both comunas belong to region 701.
                Ejecutar("insert into comuna values (@p0, @p1, @p2)", i, i == 701 ? "O'Higgins 701" : "Comuna 702", 701);
                Ejecutar("insert into ciudad values (@p0, @p1)", i, "Ciudad " + i);
                // The date parameter is later found by searching "mar 15 2024". The "Cualquiera"
                // search therefore matches dates through their text form, ignoring case.
                Ejecutar("insert into parametros values (@p0, @p1, 12.5, 'texto', '15-03-2024', 1, null)", i, "Parametro " + i);
                Ejecutar("insert into unidad_medida values (@p0)", "U" + i);
                Ejecutar("insert into person (cod_empleado, cod_empresa, rut, dv, apellido_paterno, nombre1, fecha_ingreso) values (@p0, 701, @p1, '1', @p2, 'Ana', '01-02-2024')",
                    i, 11000000 + i, "Pérez " + i);
            }
            // One batch of 210 attribute rows for 701, each with cod_haber and valor equal to h.
            // That is more than the 200-row cap that one flag applies.
            Ejecutar(string.Join(";", Enumerable.Range(1, 210).Select(h => "insert into atributos values (701, " + h + ", " + h + ")")));
            // Employee 702's single attribute points at haber 701, so the join shows "Haber 701".
            Ejecutar("insert into atributos values (702, 701, 5000)");
        }

        [Fact]
        public void Consultas_CadaVistaPorColumna()
        {
            // Each lookup names its search column by display title and expects exactly one match
            // from the seeded rows.
            Assert.Equal(new[] { "702" }, Columna(new BD_Cargo().GetCargos("Cargo 702", "Cargo", "", "", true)));
            Assert.Equal(new[] { "701" }, Columna(new BD_Empresa().GetEmpresa("701", "Código Empresa", "", "", true)));
            Assert.Equal(new[] { "Afp 702" }, Columna(new BD_AFP().GetAFP("702", "Código AFP", "", "", false, true), 1));
            Assert.Equal(new[] { "Banco 701" }, Columna(new BD_Banco().GetBancos("701", "Código Banco", "", "", false, true), 1));
            Assert.Equal(new[] { "Salud 702" }, Columna(new BD_Salud().GetSalud("Salud 702", "Nombre", "", "", false, true), 1));
            Assert.Equal(new[] { "Apv 701" }, Columna(new BD_APV().GetAPV("701", "Código APV", false, null, "", true), 2));
            Assert.Equal(new[] { "Haber 702" }, Columna(new BD_Haberes().GetHaberes("702", "Código Haber", "", "", true), 1));
            Assert.Equal(new[] { "701" }, Columna(new BD_AsignacionFamiliar().GetAsignacionFamiliar("701", "Tramo", "", "", true)));
            Assert.Equal(new[] { "Depto 702" }, Columna(new BD_Departamento().GetDepartamentos("702", "Código Departamento", false, "", true), 1));
            Assert.Equal(new[] { "Jornada 701" }, Columna(new BD_Jornada().GetJornadas("701", "Código Jornada", "", "", true), 1));
            Assert.Equal(new[] { "Jornada 701" }, Columna(new BD_Jornada().GetHorarios("702", "Código Horario", "", "", true), 2));
            Assert.Equal(new[] { "Pérez 702" }, Columna(new BD_Personal().GetPersonal("702", "Código Empleado", "", "", true), 4));
            DataTable atributos = new BD_Personal().GetAtributos("702", "Código Empleado", "", "", true);
            Assert.Equal("Haber 701", atributos.Rows[0]["Haber o Descuento"]);
            Assert.Equal(new[] { "Región 702" }, Columna(new BD_Util().GetRegiones("702", "Código Region", false, "", "", true), 1));
            Assert.Equal(new[] { "O'Higgins 701" }, Columna(new BD_Util().GetComunas("O'Higgins 701", "Comuna", false, "", "", true), 1));
            Assert.Equal(new[] { "Ciudad 701" }, Columna(new BD_Util().GetCiudades("701", "Código Ciudad", false, "", "", true), 1));
            Assert.Equal(new[] { "Parametro 702" }, Columna(new BD_Util().getParametros("702", "Código Parámetro", null), 1));
        }

        [Fact]
        public void Consultas_CualquieraVigentePrimeros200FiltroYOrden()
        {
            // The lowercase "pérez 70" still matches "Pérez 701" and "Pérez 702", and the order
            // clause puts 702 first.
            Assert.Equal(new[] { "702", "701" }, Columna(new BD_Personal().GetPersonal("pérez 70", "Cualquiera", " and [Código Empleado] between 701 and 702", "[Código Empleado] desc", true)));
            // The first flag set to true drops the non-vigente 702, even though both names match
            // "banco 70".
            Assert.Equal(new[] { "701" }, Columna(new BD_Banco().GetBancos("banco 70", "Cualquiera", " and [Código Banco] between 701 and 702", "", true, true)));
            Assert.Equal(new[] { "701" }, Columna(new BD_AFP().GetAFP("10.5", "Cualquiera", " and [Código AFP] between 701 and 702", "", true, false)));
            Assert.Equal(new[] { "701", "702" }, Columna(new BD_Salud().GetSalud("Salud 70", "Cualquiera", "", "", false, false)));
            // GetAPV takes its vigente flag before the extra condition, unlike the other catalogs.
            Assert.Equal(new[] { "701" }, Columna(new BD_APV().GetAPV("Apv", "Cualquiera", true, " and [Código APV] between 701 and 799", "", true)));
            Assert.Equal(new[] { "701" }, Columna(new BD_Departamento().GetDepartamentos("Depto 70", "Cualquiera", true, "", true)));
            // With the last flag true the result stops at 200 rows; with it false, all 210 come
            // back.
            Assert.Equal(200, new BD_Personal().GetAtributos("701", "Código Empleado", "", "", true).Rows.Count);
            Assert.Equal(210, new BD_Personal().GetAtributos("701", "Código Empleado", "", "[Valor] desc", false).Rows.Count);
            // An empty search text and column return every row that passes the extra condition.
            Assert.Equal(new[] { "Cargo 702", "Cargo 701" }, Columna(new BD_Cargo().GetCargos("", "", " and [Código Cargo] between 701 and 702", "[Cargo] desc", false), 1));
            Assert.Equal(new[] { "701", "702" }, Columna(new BD_Util().getParametros("mar 15 2024", "Cualquiera", " and [Código Parámetro] between 701 and 702")));
        }

        [Fact]
        public void Consultas_ListasDeBD_Util()
        {
            ArrayList unidades = new BD_Util().getUnidadesMedida();
            Assert.Contains("U701", unidades.Cast<string>());
            Assert.Contains("U702", unidades.Cast<string>());
            Assert.Equal(new[] { "cod_banco", "descripcion", "vigente" }, new BD_Util().getNombreColumnas("banco").Cast<string>());
            // A table name carrying a quote and an always-true condition must return an empty list
            // rather than any columns.
            Assert.Empty(new BD_Util().getNombreColumnas("banco' or 'a'='a"));
            ArrayList regiones = new BD_Util().getCodigosRegiones();
            // Region codes come back sorted, so 702 directly follows 701.
            Assert.True(regiones.IndexOf("701") >= 0 && regiones.IndexOf("701") + 1 == regiones.IndexOf("702"));
            // Comunas of region 701 come back sorted by name. An empty region code returns the
            // comunas of every region.
            Assert.Equal(new[] { "Comuna 702", "O'Higgins 701" }, new BD_Util().getNombreComunas("701").Cast<string>());
            Assert.Contains("O'Higgins 701", new BD_Util().getNombreComunas("").Cast<string>());
        }
    }
}
