/*
 * Checks backup and restore of the whole database named in the app settings. The first test
 * changes a row after the backup and adds another, then checks that restoring brings back the
 * state at backup time. The second test checks the messages and the false result when a path
 * cannot be used, and that the database still answers queries afterwards.
 */
using System.Configuration;
using System.IO;
using Xunit;

namespace GestionRemuneraciones.Tests
{
    public class RespaldoTests : PruebaBD
    {
        private static readonly string BaseDatos = ConfigurationManager.AppSettings["base_datos"];

        [Fact]
        public void CopiaSeguridad_RestaurarDevuelveLosDatosRespaldados()
        {
            string archivo = Path.Combine(Path.GetTempPath(), "respaldo_5xx.bak");
            File.Delete(archivo);
            // Rows 501 and 502 are removed first so the insert below does not fail on a leftover
            // row from an earlier run.
            Ejecutar("delete from haber_descto where cod_haber in (501, 502)");
            Ejecutar("insert into haber_descto (cod_haber, descripcion, tipo) values (501, 'ORIGINAL', 'H')");
            backups_bd respaldo = new backups_bd();
            bool creado = false, restaurado = false;

            Assert.Empty(Dialogos.Cerrar(() => creado = respaldo.CrearCopiaSeguridad(archivo, BaseDatos)));
            Assert.True(creado);
            Assert.True(new FileInfo(archivo).Length > 0);
            Ejecutar("update haber_descto set descripcion='CAMBIADA' where cod_haber=501");
            Ejecutar("insert into haber_descto (cod_haber, descripcion, tipo) values (502, 'NUEVA', 'H')");

            Assert.Empty(Dialogos.Cerrar(() => restaurado = respaldo.restaurarCopiaSeguridad(archivo, BaseDatos)));
            Assert.True(restaurado);
            Assert.Equal("ORIGINAL", Valor("select descripcion from haber_descto where cod_haber=501"));
            // Row 502 was added after the backup, so the restore must remove it.
            Assert.Null(Valor("select descripcion from haber_descto where cod_haber=502"));
        }

        [Fact]
        public void CopiaSeguridad_RutaInaccesibleAvisaYLaBaseSigueDisponible()
        {
            backups_bd respaldo = new backups_bd();
            bool creado = true, restaurado = true;

            var mensajes = Dialogos.Cerrar(() => creado = respaldo.CrearCopiaSeguridad("/no_existe_5xx/respaldo.bak", BaseDatos));
            Assert.False(creado);
            Assert.Equal(new[] { "No utilice carpetas de Sistema: El sistema operativo no permite que haga respaldos en esta ubicación\nEscoja otra ubicación para continuar" }, mensajes);

            mensajes = Dialogos.Cerrar(() => restaurado = respaldo.restaurarCopiaSeguridad("/no_existe_5xx/respaldo.bak", BaseDatos));
            Assert.False(restaurado);
            // A failed restore shows two messages: first one that begins with the number 3201,
            // then the general restore error.
            Assert.Equal(2, mensajes.Count);
            Assert.StartsWith("3201: ", mensajes[0]);
            Assert.Equal("Error al restaurar: Ocurrió un error al restaurar la base de datos", mensajes[1]);
            // The restore failed, but the database must still answer a query.
            Assert.NotNull(Valor("select count(*) from haber_descto"));

            new BD_Util().Desconectar();
            // Once disconnected, even a usable path fails with the general backup message instead
            // of the path message.
            mensajes = Dialogos.Cerrar(() => creado = respaldo.CrearCopiaSeguridad("/tmp/respaldo_5xx.bak", BaseDatos));
            Assert.False(creado);
            Assert.Equal(new[] { "Error al respaldar: Ocurró un error al respaldar la base de datos" }, mensajes);
        }
    }
}
