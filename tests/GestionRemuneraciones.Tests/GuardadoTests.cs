/*
 * Checks the save methods of the BD_* classes. A first save with a code inserts, and a second save
 * with the same code updates. Each save writes an audit entry to registro, read back through
 * BD_Util.getRegistro. Validation errors must throw and leave earlier rows untouched. The
 * constructor clears range 700-799 and inserts company 711, which Persona uses.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GestionRemuneraciones.Tests
{
    public class GuardadoTests : PruebaBD
    {
        /// <summary>
        /// Keeps the audit rows whose Código equals the text code, formatted as "user action
        /// old&gt;new". The rows are sorted alphabetically, so "Inserta" comes before "Modifica".
        /// An insert has no old value, giving "admin Inserta &gt;Banco Uno".
        /// </summary>
        private static string Registro(string seccion, string codigo)
        {
            DataTable dt = new BD_Util().getRegistro("", "", "", "", "", "", seccion, "", "", "");
            return string.Join(",", dt.Rows.Cast<DataRow>().Where(r => r["Código"].Equals(codigo))
                .Select(r => r["Nombre Usuario"] + " " + r["Acción Realizada"] + " " + r["Valor Antiguo"] + ">" + r["Valor Nuevo"]).OrderBy(l => l));
        }

        /// <summary>
        /// Builds the same employee 711 every time; only the first name varies, so a second save is
        /// an update.
        /// </summary>
        private static Obj_Personal Persona(string nombre)
        {
            return new Obj_Personal { CodPersonal = 711, CodEmpresa = 711, RUT = 12345678, DV = "5", ApellidoPaterno = "Soto", Nombre1 = nombre,
                FechaIngreso = new DateTime(2024, 3, 1), SueldoBase = 500000, AhorroAFP = 1.5m, FormaPago = "Tarjeta", TarjetaBancaria = 123456789012m,
                CodBanco = 711, Reservado = "N", CargasFamiliares = 2, Bloqueado = false, TipoContrato = "I" };
        }

        public GuardadoTests()
        {
            Ejecutar("delete from atributos where cod_empleado between 700 and 799");
            Ejecutar("delete from person where cod_empleado between 700 and 799");
            Ejecutar("delete from empresa where cod_empresa=711");
            Ejecutar("delete from banco where cod_banco between 711 and 712");
            Ejecutar("delete from salud where cod_salud between 711 and 712");
            Ejecutar("delete from apv where codigo_apv between 711 and 712");
            Ejecutar("delete from parametros where cod_parametro between 711 and 712");
            // registro codes are text, so this range is compared as strings.
            Ejecutar("delete from registro where codigo between '700' and '799'");
            Ejecutar("insert into empresa (cod_empresa, razon_social, nombre_fantasia, rut_empresa, dv_empresa) values (711, 'E', 'E', 1, '9')");
        }

        [Fact]
        public void SetBancoSaludAPV_InsertaActualizaYRegistra()
        {
            new BD_Banco().SetBanco(new Obj_Banco { CodBanco = 711, Banco = "Banco Uno", Vigente = true });
            // The second save with code 711 updates the name and clears vigente.
            new BD_Banco().SetBanco(new Obj_Banco { CodBanco = 711, Banco = "Banco Dos", Vigente = false });
            new BD_Banco().SetBanco(new Obj_Banco { CodBanco = 712, Banco = "Banco Tres", Vigente = true });
            new BD_Salud().SetSalud(new Obj_Salud { CodSalud = 711, NombreSalud = "Isapre", Abreviacion = "IS", Vigente = true });
            new BD_Salud().SetSalud(new Obj_Salud { CodSalud = 711, NombreSalud = "Isapre 2", Abreviacion = null, Vigente = true });
            new BD_APV().SetAPV(new Obj_APV { CodAPV = 711, CodPrevired = "P1", NombreAPV = "Apv", TipoAPV = "AFP", Vigente = true });
            new BD_APV().SetAPV(new Obj_APV { CodAPV = 711, CodPrevired = "P2", NombreAPV = "Apv 2", TipoAPV = "Bancos", Vigente = false });

            DataTable bancos = new BD_Banco().GetBancos("", "", " and [Código Banco] between 711 and 712", "", false, true);
            Assert.Equal(new[] { "711 Banco Dos False", "712 Banco Tres True" }, bancos.Rows.Cast<DataRow>().Select(r => string.Join(" ", r.ItemArray)));
            Assert.Equal("admin Inserta >Banco Uno,admin Modifica Banco Uno>Banco Dos", Registro("Bancos", "711"));
            DataRow salud = new BD_Salud().GetSalud("711", "Código Salud", "", "", false, true).Rows.Cast<DataRow>().Single();
            Assert.Equal("Isapre 2", salud["Nombre"]);
            // A null abbreviation is stored as a database null.
            Assert.Equal(DBNull.Value, salud["Abreviación"]);
            Assert.Equal("admin Inserta >Isapre,admin Modifica Isapre>Isapre 2", Registro("Salud", "711"));
            Assert.Equal("711 P2 Apv 2 Bancos False", string.Join(" ", new BD_APV().GetAPV("711", "Código APV", false, "", "", true).Rows[0].ItemArray));
            Assert.Equal("admin Inserta >Apv,admin Modifica Apv>Apv 2", Registro("APV", "711"));

            // An empty bank name throws a plain Exception, and bank 712 keeps its earlier name.
            Exception e = Assert.Throws<Exception>(() => new BD_Banco().SetBanco(new Obj_Banco { CodBanco = 712, Banco = "", Vigente = true }));
            Assert.StartsWith("Debe ingresar el nombre del banco", e.Message);
            // An APV without a name is rejected before anything is inserted.
            e = Assert.Throws<Exception>(() => new BD_APV().SetAPV(new Obj_APV { CodAPV = 712, Vigente = true }));
            Assert.StartsWith("Debe ingresar el nombre de la institución de APV", e.Message);
            Assert.Equal("Banco Tres", Valor("select descripcion from banco where cod_banco=712"));
            Assert.Equal(0, Valor("select count(*) from apv where codigo_apv=712"));
        }

        [Fact]
        public void SetParametros_GuardaDosVecesYGetParametrosLoMuestra()
        {
            var p = new Obj_Parametros { Codigo = 711, Descripcion = "Tope", ValorNumerico = 81.6m, ValorTexto = "UF", ValorFecha = new DateTime(2024, 5, 31), ValorLogico = true, Observacion = "obs" };
            new BD_Parametros().SetParametros(p);
            p.Descripcion = "Tope imponible";
            p.ValorNumerico = 84.3m;
            new BD_Parametros().SetParametros(p);

            DataRow fila = new BD_Parametros().GetParametros().Rows.Cast<DataRow>().Single(r => r["Código"].Equals(711));
            // The expected text depends on a culture with a decimal comma and dd-MM-yyyy dates.
            // The numeric value comes back with four decimal places.
            Assert.Equal("711|Tope imponible|84,3000|UF|31-05-2024 0:00:00|True|obs", string.Join("|", fila.ItemArray));
            Assert.Equal("admin Inserta >Tope,admin Modifica Tope>Tope imponible", Registro("Parámetros", "711"));

            p.Codigo = 712;
            p.ValorFecha = null;
            // A missing date makes the save show an error dialog and throw S_Excepcion, and no row
            // 712 is written.
            Assert.Contains(Dialogos.Cerrar(() => Assert.Throws<S_Excepcion>(() => new BD_Parametros().SetParametros(p))), m => m.Contains("Error al guardar los parametros"));
            Assert.Equal(0, Valor("select count(*) from parametros where cod_parametro=712"));
        }

        [Fact]
        public void SetPersonal_NuevoYCambioDelMismo()
        {
            new BD_Personal().SetPersonal(Persona("Juan"));
            Obj_Personal cambio = Persona("Juana");
            cambio.FechaTermino = new DateTime(2024, 12, 31);
            cambio.ApellidoMaterno = "Rojas";
            new BD_Personal().SetPersonal(cambio);

            DataRow fila = new BD_Personal().GetPersonal("711", "Código Empleado", "", "", true).Rows.Cast<DataRow>().Single();
            // The fields are read in this order: first name, both surnames, termination date,
            // card, payment form and base salary.
            Assert.Equal("Juana Soto Rojas 31-12-2024 0:00:00 123456789012 Tarjeta 500000", string.Join(" ", new[] { "Nombre 1", "Apellido Paterno", "Apellido Materno", "Fecha Término", "Tarjeta Bancaria", "Forma Pago", "Sueldo Base" }.Select(c => fila[c])));
            // Persona sets no AFP, so the AFP code stays null.
            Assert.Equal(DBNull.Value, fila["Código AFP"]);
            // The audit value for personal is first name plus paternal surname.
            Assert.Equal("admin Inserta >Juan Soto,admin Modifica Juan Soto>Juana Soto", Registro("Personal", "711"));

            // An empty first name is rejected, and the stored name stays "Juana".
            Exception e = Assert.Throws<Exception>(() => new BD_Personal().SetPersonal(Persona("")));
            Assert.StartsWith("Debe ingresar el nombre y el apellido paterno del empleado", e.Message);
            Assert.Equal("Juana", Valor("select nombre1 from person where cod_empleado=711"));
        }

        [Fact]
        public void SetAtributos_ReemplazaYGH_PersonalLosMuestra()
        {
            new BD_Personal().SetPersonal(Persona("Juan"));
            Func<short, decimal, Obj_Personal> atributo = (h, v) => new Obj_Personal { CodPersonal = 711, CodHaber = h, ValorHaberDescuento = v };
            // SetAtributos replaces the whole set. After the second call, 1300 is gone, 1200 holds
            // 20000.5, and 2000 is added with a negative value.
            new BD_Personal().SetAtributos(711, new List<Obj_Personal> { atributo(1200, 15000), atributo(1300, 1) });
            new BD_Personal().SetAtributos(711, new List<Obj_Personal> { atributo(1200, 20000.5m), atributo(2000, -300) });

            DataGridView grilla = new DataGridView { ColumnCount = 4 };
            new GH_Personal().setDTAtributos(grilla, new BD_Personal().GetAtributos("711", "Código Empleado", "", "[Código Haber]", true));
            // The grid shows employee, haber code and value, with values at two decimals and a
            // decimal comma. The blank new row is skipped.
            Assert.Equal(new[] { "711 1200 20000,50", "711 2000 -300,00" }, grilla.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => r.Cells[0].Value + " " + r.Cells[1].Value + " " + r.Cells[3].Value));
            Assert.Equal(4, Valor("select count(*) from registro where seccion='Atributos' and codigo='711'"));

            // Two entries with the same haber code throw, and the two rows already stored remain.
            Exception e = Assert.Throws<Exception>(() => new BD_Personal().SetAtributos(711, new List<Obj_Personal> { atributo(1200, 1), atributo(1200, 2) }));
            Assert.Equal("El atributo del empleado ya existe!", e.Message);
            Assert.Equal(2, Valor("select count(*) from atributos where cod_empleado=711"));

            // An empty list removes every attribute of the employee.
            new BD_Personal().SetAtributos(711, new List<Obj_Personal>());
            Assert.Equal(0, Valor("select count(*) from atributos where cod_empleado=711"));
        }
    }
}
