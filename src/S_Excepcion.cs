/*
 * An exception type whose constructors show a Windows Forms message box while the exception is
 * being built, so the user sees the dialog whether or not the exception is ever thrown. A
 * one-letter type code picks the icon and the default title. Pregunta is separate: it asks a
 * yes/no question and hands the user's answer back.
 */
using System;
using System.Windows.Forms;

namespace GestionRemuneraciones
{
    public class S_Excepcion : Exception
    {
        public S_Excepcion(string tipo, string mensaje) { Mensaje(tipo, mensaje, ""); }
        public S_Excepcion(string tipo, string mensaje, string titulo) { Mensaje(tipo, mensaje, titulo); }
        public S_Excepcion(){}

        private void Mensaje(string tipo, string mensaje, string titulo)
        {
            if (tipo.Equals("E"))
            {
                if (titulo == null || titulo.Equals(""))
                    titulo = "Error";
                MessageBox.Show(mensaje, titulo, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if (tipo.Equals("I"))
            {
                if (titulo == null || titulo.Equals(""))
                    titulo = "Información";
                MessageBox.Show(mensaje, titulo, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }

            if (tipo.Equals("P"))
            {
            }
            if (tipo.Equals("A"))
            {
                if (titulo == null || titulo.Equals("")) titulo = "Advertencia";
                MessageBox.Show(mensaje, titulo, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

            /// <summary>
            /// Returns DialogResult.Yes or DialogResult.No. A null or empty title falls back to
            /// "Pregunta".
            /// </summary>
            public DialogResult Pregunta(string mensaje, string titulo)
            {
                if (titulo == null || titulo.Equals("")) titulo = "Pregunta";
                return MessageBox.Show(mensaje, titulo, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            }

    }
}
