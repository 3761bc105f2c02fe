/*
 * Small centred tool window holding a progress bar that advances one step per call; callers set
 * the maximum first, then call aumentarBarra after each stage of their work.
 */
using System.Drawing;
using System.Windows.Forms;

namespace GestionRemuneraciones
{
    public class Barra_progreso : Form
    {
        ProgressBar barra = new ProgressBar();

        public Barra_progreso(string mensaje)
        {
            Text = mensaje;
            ClientSize = new Size(300, 40);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            StartPosition = FormStartPosition.CenterScreen;
            barra.SetBounds(10, 10, 280, 20);
            barra.Step = 1;
            Controls.Add(barra);
        }

        public void setMaximo(int maximo)
        {
            barra.Maximum = maximo;
        }

        public void aumentarBarra()
        {
            barra.PerformStep();
            // Repaints at once, so the bar visibly moves even while the caller keeps the UI thread
            // busy with synchronous work.
            Refresh();
        }
    }
}
