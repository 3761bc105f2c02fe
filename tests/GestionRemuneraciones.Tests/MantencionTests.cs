/*
 * Covers the maintenance data classes against the test database, using only codes 800 to 899 so
 * that Limpiar removes test rows without touching other data. Empresa and Empleado seed parent
 * rows. Each test inserts, tries a duplicate, modifies, then deletes, both while a dependent row
 * exists and again once it is gone. Refusals return false and show a message, which
 * Dialogos.Cerrar captures. The helpers are internal so other test classes can reuse them.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace GestionRemuneraciones.Tests
{
    public class MantencionTests : PruebaBD
    {
        // Borra las filas de prueba (códigos 8xx) en el orden que piden las claves foráneas.
        internal static void Limpiar()
        {
            foreach (string t in new[] { "programa_person", "hora_extra", "vacaciones", "licencia", "ausencia", "movimiento", "atributos" })
                Ejecutar("delete from " + t + " where cod_empleado between 800 and 899");
            // person rows are also removed by company code, which catches employees outside 8xx
            // that belong to a test company.
            Ejecutar("delete from person where cod_empleado between 800 and 899 or cod_empresa between 800 and 899");
            Ejecutar("delete from raciones where codigo_lugar_trabajo between 800 and 899");
            Ejecutar("delete from lugar_trabajo where codigo_lugar_trabajo between 800 and 899");
            Ejecutar("delete from empresa where cod_empresa between 800 and 899");
        }

        internal static void Empresa(int cod)
        {
            // The RUT is 76000000 plus the code, for example 76000801 for 801, so each test
            // company gets its own.
            Ejecutar("insert into empresa (cod_empresa, razon_social, nombre_fantasia, rut_empresa, dv_empresa) values (@p0, 'PRUEBA', 'PRUEBA', @p1, 'K')", cod, 76000000 + cod);
        }

        internal static void Empleado(int cod, int empresa, int? lugar, int? afp = null, int? salud = null)
        {
            // @p4 fills both cod_afp and cod_afc, and the rut is 10000000 plus the employee code.
            Ejecutar("insert into person (cod_empleado, cod_empresa, rut, dv, apellido_paterno, nombre1, codigo_lugar_trabajo, cod_afp, cod_afc, cod_salud) "
                + "values (@p0, @p1, @p2, 'K', 'PRUEBA', 'UNO', @p3, @p4, @p4, @p5)", cod, empresa, 10000000 + cod, lugar, afp, salud);
        }

        private static object Programa(string metodo, params object[] args)
        {
            // The type is looked up by name in Empresa_BD's assembly and called through
            // reflection, so renaming the type or method fails only at run time.
            Type tipo = typeof(Empresa_BD).Assembly.GetType("GestionRemuneraciones.Programa_raciones_person_BD");
            return tipo.GetMethod(metodo).Invoke(Activator.CreateInstance(tipo), args);
        }

        [Fact]
        public void Empresa_LogoNombresYCodigoRepetido()
        {
            Limpiar();
            // A 256-byte logo holding every byte value checks that the image comes back unchanged.
            byte[] logo = Enumerable.Range(0, 256).Select(i => (byte)i).ToArray();
            Empresa_BD bd = new Empresa_BD();

            // The first insert must show no dialog, and the lower-case 'k' check digit is
            // accepted.
            Assert.Empty(Dialogos.Cerrar(() => Assert.True(bd.InsertarDatos("801", "Razón uno", "Fantasía uno", "76000801", "k", "Calle 1", "12345678", "9", "Ana", "Giro", "221", "222", "223", "c1", "", logo, "S"))));
            Assert.True(bd.InsertarDatos("802", "Razón dos", "Fantasía dos", "76000802", "1", "Calle 2", "12345679", "k", "Luis", "Giro", "", "", "", "", "1234", null, "N"));
            // Reusing code 801 returns false with an "already exists" message instead of throwing.
            var mensajes = Dialogos.Cerrar(() => Assert.False(bd.InsertarDatos("801", "Otra", "Otra", "1", "1", "", "1", "1", "", "", "", "", "", "", "", null, "N")));
            Assert.Contains(mensajes, m => m.Contains("ya existe"));

            Assert.Equal(logo, bd.getLogo("801"));
            // A null logo on insert comes back as null.
            Assert.Null(bd.getLogo("802"));
            Assert.True(bd.ModificarDatos("802", "Razón nueva", "Fantasía nueva", "76000802", "1", "Calle 3", "12345679", "k", "Luis", "Giro", "", "", "", "", "", logo.Reverse().ToArray(), "S"));
            Assert.Equal(logo.Reverse(), bd.getLogo("802"));
            // The empty field is saved as DBNull in cod_actividad_economica, and the lower-case k
            // is saved as K.
            Assert.Equal(DBNull.Value, Valor("select cod_actividad_economica from empresa where cod_empresa=802"));
            Assert.Equal("K", Valor("select dv_representante_legal from empresa where cod_empresa=802"));
            var nombres = bd.getNombresEmpresas();
            // Names come back upper-cased, with accents kept.
            Assert.Contains("FANTASÍA UNO", nombres.Cast<string>());
            Assert.Contains("FANTASÍA NUEVA", nombres.Cast<string>());

            Empleado(801, 801, null);
            // A company used by a person can't be deleted. 802 has no employees, so it is removed.
            mensajes = Dialogos.Cerrar(() => Assert.False(bd.EliminarDatos("801")));
            Assert.Contains(mensajes, m => m.Contains("existen registros que ocupan esta Empresa"));
            Assert.True(bd.EliminarDatos("802"));
            Assert.Equal(0, Valor("select count(*) from empresa where cod_empresa=802"));
        }

        [Fact]
        public void ApvHaberesHorario_InsertaModificaYRepetido()
        {
            Limpiar();
            Ejecutar("delete from apv where codigo_apv between 800 and 899");
            Ejecutar("delete from haber_descto where cod_haber between 800 and 899");
            Ejecutar("delete from horario where cod_horario between 800 and 899");

            Assert.True(new APV_BD().InsertaDatos("801", "apv uno", "1"));
            Assert.True(new APV_BD().InsertaDatos("802", "apv dos", "0"));
            Assert.Contains(Dialogos.Cerrar(() => Assert.False(new APV_BD().InsertaDatos("801", "x", "1"))), m => m.Contains("ya existe"));
            Assert.True(new APV_BD().ModificarDatos("802", "apv cambiado", "1"));
            // The name is stored upper-case, and after the change 802 has vigente=1, as passed in
            // the third argument.
            Assert.Equal("APV CAMBIADO", Valor("select nombre from apv where codigo_apv=802 and vigente=1"));

            Assert.True(new Haberes_BD().InsertarDatos("801", "bono uno", "s", "h", "s", "n", null));
            Assert.True(new Haberes_BD().InsertarDatos("802", "descuento", "s", "d", "n", "n", "S"));
            Assert.Contains(Dialogos.Cerrar(() => Assert.False(new Haberes_BD().InsertarDatos("802", "x", "s", "d", "n", "n", null))), m => m.Contains("ya existe"));
            Assert.True(new Haberes_BD().ModificarDatos("801", "bono cambiado", "n", "h", "n", "s", "S"));
            // The seven columns are joined with spaces, so one comparison covers the description
            // and all the flags, each stored upper-case.
            Assert.Equal("BONO CAMBIADO N H N S N S", Valor("select descripcion+' '+vigencia+' '+tipo+' '+imponible+' '+tributable+' '+interno+' '+proporcional from haber_descto where cod_haber=801"));

            Assert.True(new Horario_BD().InsertarDatos("801", "1", "diurno", "08:00 a 17:00"));
            Assert.True(new Horario_BD().InsertarDatos("802", "2", "nocturno", "20:00 a 08:00"));
            Assert.Contains(Dialogos.Cerrar(() => Assert.False(new Horario_BD().InsertarDatos("801", "1", "x", "x"))), m => m.Contains("ya existe"));
            // The row is found by cod_horario 801, and cod_jornada changes to 3.
            Assert.True(new Horario_BD().ModificarDatos("801", "3", "mixto", "09:00 a 18:00"));
            Assert.Equal("MIXTO", Valor("select descripcion from horario where cod_horario=801 and cod_jornada=3"));
            Empresa(801);
            Empleado(803, 801, null);
            Ejecutar("update person set cod_horario=802 where cod_empleado=803");
            // Horario 802 can't be deleted while a person points to it. Once that person is
            // removed the delete succeeds, leaving only 801.
            Assert.Contains(Dialogos.Cerrar(() => Assert.False(new Horario_BD().EliminarDatos("802"))), m => m.Contains("dependencia"));
            Ejecutar("delete from person where cod_empleado=803");
            Assert.True(new Horario_BD().EliminarDatos("802"));
            Assert.Equal(1, Valor("select count(*) from horario where cod_horario between 800 and 899"));
        }

        [Fact]
        public void Impuesto_DecimalesConComa()
        {
            Ejecutar("delete from impuesto where desde between 800 and 899");
            Impuesto_BD bd = new Impuesto_BD();

            // Decimals are passed as text with a comma and stored as numbers: '850,5' becomes
            // 850.5 and '0,04' becomes 0.04.
            Assert.True(bd.InsertarDatos("800", "850,5", "0,04", "32,45"));
            Assert.True(bd.InsertarDatos("850,5", "899,75", "0,08", "66,47"));
            // Repeating the range 800 to 850,5 is reported as already existing.
            Assert.Contains(Dialogos.Cerrar(() => Assert.False(bd.InsertarDatos("800", "850,5", "0,1", "0"))), m => m.Contains("ya existe"));
            // The row is located by its range, 850,5 to 899,75, and its tasa and rebaja are
            // replaced.
            Assert.True(bd.ModificarDatos("850,5", "899,75", "0,135", "100,2"));

            Assert.Equal(0.04m, Valor("select tasa from impuesto where desde=800 and hasta=850.5"));
            Assert.Equal(100.2m, Valor("select rebaja from impuesto where desde=850.5 and hasta=899.75 and tasa=0.135"));
        }

        [Fact]
        public void HorasExtraYVacaciones_DelEmpleado()
        {
            Limpiar();
            Empresa(801);
            Empleado(801, 801, null);

            Assert.True(new HorasExtra_BD().InsertarDatos("801", "3", "2024", "50%", "10"));
            Assert.True(new HorasExtra_BD().InsertarDatos("801", "3", "2024", "100%", "2.5"));
            // A second 50% entry for the same month is refused with an insert error, not the "ya
            // existe" message the other classes show.
            Assert.Contains(Dialogos.Cerrar(() => Assert.False(new HorasExtra_BD().InsertarDatos("801", "3", "2024", "50%", "1"))), m => m.Contains("Error al insertar"));
            Assert.True(new HorasExtra_BD().EliminarDatos("801", "3", "2024", "100%", "2.5"));
            // After the 100% row is deleted, only its 10 hours remain.
            Assert.Equal(10m, Valor("select sum(horas_extras) from hora_extra where cod_empleado=801"));

            Vacaciones_BD vac = new Vacaciones_BD();
            Assert.True(vac.InsertarDatos("801", "05-02-2024", "16-02-2024", "10", "2023"));
            Assert.True(vac.InsertarDatos("801", "02-09-2024", "06-09-2024", "5", "2024"));
            // A period starting on the same day as the first is refused as existing, even with a
            // different end and day count.
            Assert.Contains(Dialogos.Cerrar(() => Assert.False(vac.InsertarDatos("801", "05-02-2024", "09-02-2024", "5", "2024"))), m => m.Contains("ya existe"));
            Assert.True(vac.EliminarDatos("801", "02-09-2024", "06-09-2024", "5", "2024"));
            // The one remaining row shows day-first parsing: '16-02-2024' is stored as day 16 of
            // month 2.
            Assert.Equal(new DateTime(2024, 2, 16), Valor("select fecha_fin from vacaciones where cod_empleado=801"));
        }

        [Fact]
        public void LugarRacionesYProgramas_DependenciasOfrecenAyuda()
        {
            Limpiar();
            Empresa(801);
            Lugar_Trabajo_BD lugar = new Lugar_Trabajo_BD();
            Raciones_BD raciones = new Raciones_BD();

            Assert.True(lugar.IngresarDatos("801", "escuela uno", "calle 1", "1", "1", "S", "4", "Municipal", "Urbano", "Libre", "123", "K", "Básica"));
            Assert.True(lugar.IngresarDatos("802", "oficina", "calle 2", "2", "3", "N", "", "", "", "", "", "", ""));
            Assert.Contains(Dialogos.Cerrar(() => Assert.False(lugar.IngresarDatos("801", "x", "x", "1", "1", "N", "", "", "", "", "", "", ""))), m => m.Contains("ya existe"));
            Assert.True(lugar.ModificarDatos("802", "oficina central", "calle 9", "2", "3", "N", "7", "", "Rural", "", "", "", ""));
            // Empty optional arguments are stored as null (dependencia is null), the description
            // is upper-cased, and sector keeps its case.
            Assert.Equal("OFICINA CENTRAL 7 Rural", Valor("select descripcion+' '+convert(varchar,unidad_territorial)+' '+sector from lugar_trabajo where codigo_lugar_trabajo=802 and dependencia is null"));

            // Empty ration counts are stored as null, and 'p1' is saved as 'P1', which is why
            // inserting 'P1' again counts as a duplicate.
            Assert.True(raciones.Insertar("801", "p1", "10", "", "20", "", "", "junaeb", "1", "01-03-2024", "S"));
            Assert.True(raciones.Insertar("801", "p2", "5", "6", "7", "8", "9", "junaeb", "2", "15-03-2024", "N"));
            Assert.Contains(Dialogos.Cerrar(() => Assert.False(raciones.Insertar("801", "P1", "1", "", "", "", "", "x", "1", "01-03-2024", "N"))), m => m.Contains("ya existe"));
            Assert.Equal(1, Valor("select count(*) from raciones where codigo_lugar_trabajo=801 and programa='P1' and desayuno=10 and la_once=20 and almuerzo is null and cena is null and colacion is null"));
            // Clearing desayuno on modify stores null, and the new day-first date replaces the old
            // one.
            Assert.True(raciones.Modificar("801", "P2", "", "6", "7", "8", "9", "jaeb", "2", "20-03-2024", "S"));
            Assert.Equal(new DateTime(2024, 3, 20), Valor("select fecha_ingreso from raciones where codigo_lugar_trabajo=801 and programa='P2' and desayuno is null"));

            // The employee works at place 802, which later blocks deleting that place.
            Empleado(801, 801, 802);
            Assert.True((bool)Programa("InsertarDatos", "801", "801", "p1", "01-03-2024"));
            Assert.True((bool)Programa("InsertarDatos", "801", "801", "p2", "01-03-2024"));
            // The program match ignores case: 'P1' collides with the stored 'p1' for the same
            // employee.
            Assert.Contains(Dialogos.Cerrar(() => Assert.False((bool)Programa("InsertarDatos", "801", "801", "P1", "02-03-2024"))), m => m.Contains("ya tiene ese programa"));
            // P2 is detached from the employee first, so deleting the P2 rations succeeds.
            Assert.True((bool)Programa("EliminarDatos", "801", "801", "P2"));
            Assert.True(raciones.Eliminar("801", "P2"));

            // Ayuda windows left open are closed first, so the count of 2 below counts only
            // windows these refusals open.
            foreach (Ayuda a in Application.OpenForms.OfType<Ayuda>().ToList()) a.Dispose();
            // Answering Yes opens an Ayuda window titled for deleting personnel rations, and the
            // delete still returns false.
            var mensajes = Dialogos.Cerrar(() => Assert.False(raciones.Eliminar("801", "P1")), DialogResult.Yes);
            Assert.Contains(mensajes, m => m.Contains("Existen Raciones del Personal"));
            Assert.Contains(Application.OpenForms.OfType<Ayuda>(), a => a.Text == "Ayuda para eliminar las Raciones del personal");
            mensajes = Dialogos.Cerrar(() => Assert.False(lugar.EliminarDatos("801", "escuela uno", "calle 1", "1", "1", "S")), DialogResult.Yes);
            Assert.Contains(mensajes, m => m.Contains("Existen Raciones que dependen"));
            // This refusal is closed without Yes, so only the two earlier refusals add Ayuda
            // windows.
            mensajes = Dialogos.Cerrar(() => Assert.False(lugar.EliminarDatos("802", "oficina central", "calle 9", "2", "3", "N")));
            Assert.Contains(mensajes, m => m.Contains("Existe Personal con éste lugar"));
            Assert.Equal(2, Application.OpenForms.OfType<Ayuda>().Count());
            foreach (Ayuda a in Application.OpenForms.OfType<Ayuda>().ToList()) a.Dispose();

            // Raciones and programa_person are emptied completely, not just the 8xx rows, so place
            // 801 has no dependents left and can be deleted.
            Assert.True(new EliminarTODASlasRaciones_BD().EliminarRaciones());
            Assert.Equal(0, Valor("select count(*) from raciones"));
            Assert.Equal(0, Valor("select count(*) from programa_person"));
            Assert.True(lugar.EliminarDatos("801", "escuela uno", "calle 1", "1", "1", "S"));
            Assert.Equal(0, Valor("select count(*) from lugar_trabajo where codigo_lugar_trabajo=801"));
        }
    }
}
