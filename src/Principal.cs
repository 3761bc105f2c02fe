/*
 * Main login window: Conectar passes the typed name and password to BD_Conectar, then runs
 * BD_Usuario.SetVersion and Limpiar_registro.limpiarAutomaticamente. Desconectar and the two CSV
 * import buttons are enabled only after that. The import buttons open SG_Importar with the context
 * strings that SG_PreliminarImportacion later tests. Desconectar calls BD_Util.Desconectar and
 * returns the controls to their start state. setConectado is the single place that switches which
 * controls are enabled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GestionRemuneraciones
{
    public class Principal : Form
    {
        TextBox txt_usuario = new TextBox();
        TextBox txt_contrasena = new TextBox();
        Button button_conectar = new Button();
        Button button_desconectar = new Button();
        Button button_importarLugares = new Button();
        Button button_importarRaciones = new Button();
        Label label_estado = new Label();

        public Principal()
        {
            Text = "Gestión de Remuneraciones";
            ClientSize = new Size(365, 190);
            txt_contrasena.PasswordChar = '*';
            Agregar(new Label { Text = "Usuario:" }, 12, 15);
            Agregar(txt_usuario, 100, 12);
            Agregar(new Label { Text = "Contraseña:" }, 12, 45);
            Agregar(txt_contrasena, 100, 42);
            Agregar(button_conectar, 12, 75, "Conectar", button_conectar_Click);
            Agregar(button_desconectar, 188, 75, "Desconectar", button_desconectar_Click);
            Agregar(button_importarLugares, 12, 110, "Importar lugares de trabajo", button_importarLugares_Click);
            Agregar(button_importarRaciones, 188, 110, "Importar raciones", button_importarRaciones_Click);
            Agregar(label_estado, 12, 150);
            label_estado.Width = 340;
            // Pressing Enter in either text box triggers Conectar.
            AcceptButton = button_conectar;
            // Starts disconnected, so the import buttons cannot be used before a login succeeds.
            setConectado(false);
        }

        private void Agregar(Control control, int x, int y, string texto = null, EventHandler click = null)
        {
            control.Location = new Point(x, y);
            // Only buttons pass a caption, so only they get the fixed 165 by 28 size; labels and
            // text boxes keep their default size.
            if (texto != null)
            {
                control.Text = texto;
                control.Size = new Size(165, 28);
            }
            if (click != null)
                control.Click += click;
            Controls.Add(control);
        }

        private void setConectado(bool conectado)
        {
            button_conectar.Enabled = txt_usuario.Enabled = txt_contrasena.Enabled = !conectado;
            button_desconectar.Enabled = button_importarLugares.Enabled = button_importarRaciones.Enabled = conectado;
            label_estado.Text = conectado ? "Conectado como " + S_NivelAcceso.Nombre_Usuario : "Desconectado";
        }

        private void button_conectar_Click(object sender, EventArgs e)
        {
            // The three steps run in order, and the form switches to connected only if all of them
            // finish. Any exception stops the chain and shows its message, leaving the controls as
            // they were.
            try
            {
                new BD_Conectar().Conectar(new Obj_Conectar { Nombre_Usuario = txt_usuario.Text, Contrasena = txt_contrasena.Text });
                new BD_Usuario().SetVersion();
                new Limpiar_registro().limpiarAutomaticamente();
                setConectado(true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "No se puede conectar", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void button_importarLugares_Click(object sender, EventArgs e)
        {
            new SG_Importar("lugar_trabajo").Show(this);
        }

        private void button_importarRaciones_Click(object sender, EventArgs e)
        {
            new SG_Importar("raciones").Show(this);
        }

        private void button_desconectar_Click(object sender, EventArgs e)
        {
            new BD_Util().Desconectar();
            setConectado(false);
        }
    }
}
