/*
 * Runs the bulk code changes and institution changes against the test database, using codes
 * 800-899. Each test clears that range with the MantencionTests helpers and seeds a company and
 * its employees. It then calls the change class and checks three things: the boolean result, the
 * dialog text that Dialogos.Cerrar captures on failure, and the rows left in person.
 */
using Xunit;

namespace GestionRemuneraciones.Tests
{
    public class CambiosMasivosTests : PruebaBD
    {
        [Fact]
        public void CambioCodigo_CambiaYEliminaSalvoConDependencias()
        {
            MantencionTests.Limpiar();
            MantencionTests.Empresa(801);
            MantencionTests.Empleado(801, 801, null);
            MantencionTests.Empleado(802, 801, null);
            // An overtime row for 802 gives that employee a dependency. Renumbering or deleting
            // 802 must therefore fail with a dependency error, while 801 has none and can be
            // renumbered.
            Ejecutar("insert into hora_extra (cod_empleado, mes, agno, tipo_hora_extra, horas_extras) values (802, 3, 2024, '50%', 4)");
            Cambio_Codigo_BD bd = new Cambio_Codigo_BD();

            Assert.True(bd.CambiarCodigo("801", "811"));
            Assert.Equal("PRUEBA", Valor("select apellido_paterno from person where cod_empleado=811"));
            Assert.Contains(Dialogos.Cerrar(() => Assert.False(bd.CambiarCodigo("802", "812"))), m => m.StartsWith("Error de Dependencia"));
            Assert.Contains(Dialogos.Cerrar(() => Assert.False(bd.EliminarCodigo("802"))), m => m.StartsWith("Error de Dependencia"));
            // The target code 802 already exists, so renaming 811 to it fails with a different
            // message from the dependency check.
            Assert.Contains(Dialogos.Cerrar(() => Assert.False(bd.CambiarCodigo("811", "802"))), m => m.Contains("Error al cambiar el código"));
            Assert.True(bd.EliminarCodigo("811"));
            // Only 802 is left in the range: 811 was deleted, and 801 no longer exists after its
            // rename.
            Assert.Equal("802", string.Join(",", Util.Consultas_Genericas_BD.Consultas_1_Dimension("select cod_empleado from person where cod_empleado between 800 and 899").ToArray()));
        }

        [Fact]
        public void CambioAfpYSalud_PorNombreTambienAfc()
        {
            MantencionTests.Limpiar();
            Ejecutar("delete from afp where cod_afp between 800 and 899");
            Ejecutar("delete from salud where cod_salud between 800 and 899");
            Ejecutar("insert into afp (cod_afp, nombre) values (801, 'AFP PRUEBA UNO'), (802, 'AFP PRUEBA DOS')");
            Ejecutar("insert into salud (cod_salud, nombre) values (801, 'ISAPRE PRUEBA UNO'), (802, 'ISAPRE PRUEBA DOS')");
            MantencionTests.Empresa(801);
            MantencionTests.Empleado(801, 801, null, 801, 801);
            MantencionTests.Empleado(802, 801, null, 801, 802);
            MantencionTests.Empleado(803, 801, null, 802, 801);
            Cambio_AFP_Salud_BD bd = new Cambio_AFP_Salud_BD();
            // Estado shows each employee in the range as cod_afp/cod_afc/cod_salud, joined by
            // commas in employee order.
            string Estado() => string.Join(",", Util.Consultas_Genericas_BD.Consultas_1_Dimension("select convert(varchar,cod_afp)+'/'+convert(varchar,cod_afc)+'/'+convert(varchar,cod_salud) from person where cod_empleado between 800 and 899 order by cod_empleado").ToArray());

            // Names match regardless of case. With the flag false, only cod_afp moves: employees
            // 801 and 802 go from AFP 801 to 802, while their cod_afc stays 801.
            Assert.True(bd.cambiarAFP("afp prueba uno", "AFP PRUEBA DOS", false));
            Assert.Equal("802/801/801,802/801/802,802/802/801", Estado());
            // With the flag true, cod_afc moves too, so 803's 802/802 becomes 801/801, along with
            // every cod_afp of 802.
            Assert.True(bd.cambiarAFP("AFP PRUEBA DOS", "afp prueba uno", true));
            Assert.Equal("801/801/801,801/801/802,801/801/801", Estado());
            Assert.True(bd.cambiarSalud("isapre prueba uno", "ISAPRE PRUEBA DOS"));
            Assert.Equal("801/801/802,801/801/802,801/801/802", Estado());
            // An unknown source AFP, or a target health name that does not exist, returns false
            // with a message. The final Estado check shows that no row changed.
            Assert.Contains(Dialogos.Cerrar(() => Assert.False(bd.cambiarAFP("AFP QUE NO EXISTE", "AFP PRUEBA DOS", true))), m => m.Contains("No se puede cambiar de AFP"));
            Assert.Contains(Dialogos.Cerrar(() => Assert.False(bd.cambiarSalud("ISAPRE PRUEBA DOS", "NINGUNA"))), m => m.Contains("Institución de Salud"));
            Assert.Equal("801/801/802,801/801/802,801/801/802", Estado());
        }
    }
}
