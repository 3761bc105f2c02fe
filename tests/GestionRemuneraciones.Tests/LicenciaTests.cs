using Xunit;

namespace GestionRemuneraciones.Tests
{
    public class LicenciaTests : PruebaBD
    {
        private static string Filas(string sql)
        {
            return string.Join(" ", Util.Consultas_Genericas_BD.Consultas_1_Dimension(sql + " where cod_empleado=801 order by agno, mes").ToArray());
        }

        private static string Ausencias() => Filas("select convert(varchar,mes)+':'+convert(varchar,dias)+':'+convert(varchar,fecha_ingreso,105) from ausencia");
        private static string Movimientos() => Filas("select convert(varchar,mes)+':'+convert(varchar,fecha_inicio,105)+'/'+convert(varchar,fecha_fin,105) from movimiento");

        [Fact]
        public void Licencia_AusenciasYMovimientosMesAMes()
        {
            MantencionTests.Limpiar();
            MantencionTests.Empresa(801);
            MantencionTests.Empleado(801, 801, null);
            Licencia_BD bd = new Licencia_BD();

            // Dentro de junio: todo en el mes de inicio.
            Assert.Empty(Dialogos.Cerrar(() => Assert.True(bd.InsertarDatos("801", "1", "04-06-2024", "08-06-2024", "5", "10-06-2024"))));
            // Empieza en enero, ingresada en febrero: los 46 días se cargan desde el 1 de febrero (29 + 17).
            Assert.True(bd.InsertarDatos("801", "1", "25-01-2024", "10-03-2024", "46", "05-02-2024"));
            // Del 20 de julio al 15 de septiembre (58 días): meses de 30 días, el 31 no cuenta (11 + 30 + 15).
            Assert.True(bd.InsertarDatos("801", "3", "20-07-2024", "15-09-2024", "58", "20-07-2024"));
            Assert.Contains(Dialogos.Cerrar(() => Assert.False(bd.InsertarDatos("801", "1", "20-07-2024", "21-07-2024", "2", "22-07-2024"))), m => m.Contains("La licencia ya existe"));

            Assert.Equal("2:29:05-02-2024 3:17:05-02-2024 6:5:10-06-2024 7:11:20-07-2024 8:30:20-07-2024 9:15:20-07-2024", Ausencias());
            Assert.Equal("2:01-02-2024/29-02-2024 3:01-03-2024/17-03-2024 6:04-06-2024/08-06-2024 7:20-07-2024/30-07-2024 8:01-08-2024/30-08-2024 9:01-09-2024/15-09-2024", Movimientos());
            Assert.Equal(6, Valor("select count(*) from movimiento where cod_empleado=801 and codigo_movimiento=3"));

            Assert.True(bd.EliminarDatos("801", "3", "20-07-2024", "15-09-2024", "58", "20-07-2024"));
            Assert.True(bd.EliminarDatos("801", "1", "25-01-2024", "10-03-2024", "46", "05-02-2024"));
            Assert.Equal("6:5:10-06-2024", Ausencias());
            Assert.Equal("6:04-06-2024/08-06-2024", Movimientos());
            Assert.Equal(1, Valor("select count(*) from licencia where cod_empleado=801"));

            // Otra licencia y otro movimiento con la misma fecha de ingreso que la de junio quedan al borrar esta.
            Assert.True(bd.InsertarDatos("801", "1", "12-06-2024", "14-06-2024", "3", "10-06-2024"));
            Ejecutar("insert into movimiento values (801, 2024, 6, 1, '01-06-2024', null, '10-06-2024')");
            Assert.True(bd.EliminarDatos("801", "1", "12-06-2024", "14-06-2024", "3", "10-06-2024"));
            Assert.Equal(1, Valor("select count(*) from movimiento where cod_empleado=801 and codigo_movimiento=1"));
            Ejecutar("delete from movimiento where cod_empleado=801 and codigo_movimiento=1");
            Assert.Equal("6:5:10-06-2024", Ausencias());
            Assert.Equal("6:04-06-2024/08-06-2024", Movimientos());

            // Cruza el fin de año, ingresada en enero: los 22 días van en enero.
            Assert.True(bd.InsertarDatos("801", "1", "20-12-2023", "10-01-2024", "22", "05-01-2024"));
            // Pasa por febrero de 2025 y termina el 1 de marzo (11 + 30 + 28 + 1).
            Assert.True(bd.InsertarDatos("801", "1", "20-12-2024", "01-03-2025", "72", "20-12-2024"));
            Assert.Equal("1:22:05-01-2024 6:5:10-06-2024 12:11:20-12-2024 1:30:20-12-2024 2:28:20-12-2024 3:1:20-12-2024", Ausencias());
        }
    }
}
