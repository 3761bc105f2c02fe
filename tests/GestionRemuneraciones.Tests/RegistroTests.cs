/*
 * Tests for the audit log (registro), its filters and free-text search, clearing it, and changing
 * the login password. Registrar gives each test a known set of rows: it deletes and reinserts four
 * entries whose codes start with 7, plus a role for usuario7. Codigos keeps only codes that start
 * with 7, so other rows in the table do not change the results. The password test connects with
 * the new password and, in finally, always tries to put the original back so the next tests can
 * still log in.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

namespace GestionRemuneraciones.Tests
{
    public class RegistroTests : PruebaBD
    {
        private static string[] Codigos(DataTable dt)
        {
            return dt.Rows.Cast<DataRow>().Select(r => r["Código"].ToString()).Where(c => c.StartsWith("7")).ToArray();
        }

        private static void Registrar()
        {
            // Rows from earlier runs are removed by code and by section, so the inserts below
            // never duplicate rows.
            Ejecutar("delete from registro where codigo like '7%' or seccion like 'Sección 7%'");
            Ejecutar("delete from rol where rol='usuario7'");
            Ejecutar("insert into rol (rol, nombre) values ('usuario7', 'Usuario Siete')");
            // Each row holds user, date-time, section, action, code, old value and new value; the
            // nulls become DBNull through Ejecutar.
            object[][] filas = {
                new object[] { "usuario7", "10-01-2023 08:00:00", "Sección 7A", "Inserta", "701", null, "Uno" },
                new object[] { "usuario7", "20-01-2023 09:30:00", "Sección 7A", "Modifica", "702", "Uno", "Dos" },
                new object[] { "admin", "25-01-2023 10:00:00", "Sección 7B", "Elimina", "703", "Antiguo 7", null },
                new object[] { "usuario7", "05-02-2023 11:00:00", "Sección 7B", "Modifica", "704", "Dos", "Tres" } };
            foreach (object[] f in filas)
                Ejecutar("insert into registro values (@p0, @p1, @p2, @p3, @p4, @p5, @p6)", f);
        }

        [Fact]
        public void GetRegistro_FiltrosYBusqueda()
        {
            Registrar();
            BD_Util u = new BD_Util();

            // Results come back newest first: 05-02 (704), then 20-01 (702), then 10-01 (701).
            Assert.Equal(new[] { "704", "702", "701" }, Codigos(u.getRegistro("Nombre Usuario", "usuario7", "", "", "", "", "Cualquier Sección", "", "", "")));
            // The full name is matched by part and without regard to case: "siete" finds "Usuario
            // Siete", and "Modif" finds "Modifica".
            Assert.Equal(new[] { "702" }, Codigos(u.getRegistro("Nombre Completo", "siete", "Acción Realizada", "Modif", "", "", "Sección 7A", "", "", "")));
            // From 15-01 to 31-01 23:59:59, only 702 (20-01) and 703 (25-01) fall in range. The
            // section filter "7" matches part of the name, so both 7A and 7B count.
            Assert.Equal(new[] { "703", "702" }, Codigos(u.getRegistro("", "", "", "", "Sección Afectada", "7", "Cualquier Sección", "Fecha Registro", "15-01-2023", "31-01-2023 23:59:59")));
            DataRow fila = u.getRegistro("Código", "703", "", "", "", "", "Cualquier Sección", "", "", "").Rows[0];
            // The null new value turns into an empty string, which is why the joined text ends
            // with a space.
            Assert.Equal("admin Administrador 25-01-2023 10:00:00 Sección 7B Elimina 703 Antiguo 7 ", string.Join(" ", fila.ItemArray));

            Assert.Equal(new[] { "703" }, Codigos(u.getRegistro("antiguo 7")));
            Assert.Equal(new[] { "704" }, Codigos(u.getRegistro("05-02-2023")));
            Assert.Equal(new[] { "704", "703", "702", "701" }, Codigos(u.getRegistro("")));
            // An apostrophe in the search text must not break the query; it simply matches
            // nothing.
            Assert.Empty(Codigos(u.getRegistro("l'x")));
        }

        [Fact]
        public void Secciones_YLimpiarRegistro()
        {
            Registrar();
            var secciones = new BD_Util().getRegistroSecciones();
            // The list starts with the "Cualquier Sección" choice, followed by the sections found,
            // each listed once.
            Assert.Equal("Cualquier Sección", secciones[0]);
            Assert.Contains("Sección 7A", secciones);
            Assert.Single(secciones, "Sección 7B");

            Assert.True(new Limpiar_registro().limpiarRegistro(false, "where seccion='Sección 7A'"));
            Assert.Equal(new[] { "704", "703" }, Codigos(new BD_Util().getRegistro("")));
            bool estado = true;
            // An invalid WHERE clause shows a message and returns false, and the count check below
            // confirms that no rows were deleted.
            Assert.Contains(Dialogos.Cerrar(() => estado = new Limpiar_registro().limpiarRegistro(false, "where columna_que_no_existe=1")), m => m.Contains("error al limpiar"));
            Assert.False(estado);
            Assert.Equal(2, Valor("select count(*) from registro where codigo like '7%'"));
            // Passing true with a null clause deletes every row, not only the test rows.
            Assert.True(new Limpiar_registro().limpiarRegistro(true, null));
            Assert.Equal(0, Valor("select count(*) from registro"));
            Assert.Equal(new[] { "Cualquier Sección" }, new BD_Util().getRegistroSecciones());
        }

        private static string Cadena(string contrasena)
        {
            // Builds a connection string for the test user with the given password, so a wrong or
            // changed password can be tried.
            return new SqlConnectionStringBuilder { DataSource = ConfigurationManager.AppSettings["servidor"], InitialCatalog = ConfigurationManager.AppSettings["base_datos"],
                UserID = Usuario, Password = contrasena }.ConnectionString;
        }

        [Fact]
        public void SetCambiaContrasena_LaNuevaEntraYLaAntiguaNo()
        {
            const string nueva = "Nueva.7013";
            Assert.Contains(Dialogos.Cerrar(() => Assert.Throws<S_Excepcion>(() => new BD_Usuario().SetCambiaContrasena(Cadena("mala"), new Obj_Usuario { Contrasena = nueva }))),
                m => m.Contains("No se puede guardar el nombre de usuario"));
            try
            {
                new BD_Usuario().SetCambiaContrasena(Cadena(Contrasena), new Obj_Usuario { Contrasena = nueva });
                new BD_Conectar().Conectar(new Obj_Conectar { Nombre_Usuario = Usuario, Contrasena = nueva });
                Assert.Equal(Usuario, S_NivelAcceso.Nombre_Usuario);
                // 18456 is the SQL Server login-failed error, which proves the old password no
                // longer works.
                Assert.Equal(18456, Assert.Throws<SqlException>(() => new BD_Conectar().Conectar(new Obj_Conectar { Nombre_Usuario = Usuario, Contrasena = Contrasena })).Number);
            }
            finally
            {
                // Restores the original password while logged in with the new one. S_Excepcion is
                // swallowed so that a failed restore does not hide the test's own result.
                Dialogos.Cerrar(() => { try { new BD_Usuario().SetCambiaContrasena(Cadena(nueva), new Obj_Usuario { Contrasena = Contrasena }); } catch (S_Excepcion) { } });
            }
            // Logs in again with the original password so that Dispose and later tests have a
            // valid session.
            new BD_Conectar().Conectar(new Obj_Conectar { Nombre_Usuario = Usuario, Contrasena = Contrasena });
        }
    }
}
