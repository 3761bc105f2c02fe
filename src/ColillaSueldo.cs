/*
 * A form that only sets its window title and adds no controls.
 */
using System.Windows.Forms;

namespace GestionRemuneraciones
{
    public class ColillaSueldo : Form
    {
        public ColillaSueldo()
        {
            Text = "Colilla de Sueldo";
        }
    }
}
