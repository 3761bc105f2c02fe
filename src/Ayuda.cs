/*
 * Builds a small help window owned by the calling form, whose whole client area is one padded
 * label showing the given text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GestionRemuneraciones
{
    public class Ayuda : Form
    {
        public Ayuda(string titulo, string texto, Form padre)
        {
            Text = titulo;
            Owner = padre;
            ClientSize = new Size(420, 160);
            Controls.Add(new Label { Text = texto, Dock = DockStyle.Fill, Padding = new Padding(10) });
        }
    }
}
