/*
 * Exercises the login window Principal against the test database. Conectar fills the user and
 * password boxes, invokes the connect handler and returns the dialog messages. Each test first
 * disconnects through BD_Util so that the statics S_ConexionBD and S_NivelAcceso start empty. It
 * then checks those statics and the button states after a login succeeds or fails.
 */
using System.Linq;
using System.Windows.Forms;
using Util;
using Xunit;

namespace GestionRemuneraciones.Tests
{
    public class InicioTests : PruebaBD
    {
        private static System.Collections.Generic.List<string> Conectar(Principal principal, string usuario, string contrasena)
        {
            Campo<TextBox>(principal, "txt_usuario").Text = usuario;
            Campo<TextBox>(principal, "txt_contrasena").Text = contrasena;
            return Dialogos.Cerrar(() => Invocar(principal, "button_conectar_Click"));
        }

        [Fact]
        public void Principal_ConectaRegistraVersionYDesconecta()
        {
            // version is reset to '0', so matching the assembly version afterwards proves the
            // login wrote it.
            Ejecutar("update rol set version='0' where rol=@p0", Usuario);
            new BD_Util().Desconectar();
            Principal principal = new Principal();

            // A successful login shows no dialog.
            Assert.Empty(Conectar(principal, Usuario, Contrasena));

            Assert.Equal(Usuario, S_NivelAcceso.Nombre_Usuario);
            Assert.True(Acceso_Reservado.getAcceso());
            Assert.Equal(typeof(Principal).Assembly.GetName().Version.ToString(), Valor("select version from rol where rol=@p0", Usuario));
            Assert.True(Campo<Button>(principal, "button_importarLugares").Enabled);

            Invocar(principal, "button_desconectar_Click");
            // Disconnecting clears both the static connection and the user name, and enables the
            // connect button again.
            Assert.Null(S_ConexionBD.getConexion());
            Assert.Null(S_NivelAcceso.Nombre_Usuario);
            Assert.True(Campo<Button>(principal, "button_conectar").Enabled);
        }

        [Fact]
        public void Principal_RechazaContrasenaIncorrectaYUsuarioVacio()
        {
            new BD_Util().Desconectar();
            Principal principal = new Principal();

            // A wrong password surfaces the server's "Login failed" text and leaves no connection.
            Assert.Contains(Conectar(principal, Usuario, "mala"), m => m.Contains("Login failed"));
            Assert.Null(S_ConexionBD.getConexion());
            // An empty user name gives exactly one message, and again no connection is kept.
            Assert.Single(Conectar(principal, "", Contrasena));
            Assert.Null(S_ConexionBD.getConexion());
            Assert.True(Campo<Button>(principal, "button_conectar").Enabled);
        }

        [Fact]
        public void Principal_LimpiaRegistroSobre100000Filas()
        {
            Ejecutar("delete from registro");
            Ejecutar("insert into registro (responsable, fecha, seccion, accion) values ('prueba', getdate(), 'Pruebas', 'Inserta')");
            // One seed row doubled 17 times gives 2^17 = 131072 rows, above the 100000 in the test
            // name.
            for (int i = 0; i < 17; i++)
                Ejecutar("insert into registro (responsable, fecha, seccion, accion) select responsable, fecha, seccion, accion from registro");
            new BD_Util().Desconectar();

            var mensajes = Conectar(new Principal(), Usuario, Contrasena);

            Assert.Contains(mensajes, m => m.Contains("limpiado automáticamente"));
            // The automatic cleanup empties the table completely rather than trimming it to the
            // limit.
            Assert.Equal(0, Valor("select count(*) from registro"));
        }
    }
}
