/*
 * Lets tests run code that opens modal dialogs without blocking. The assembly attribute runs tests
 * one at a time, because the timer inspects every open form in the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GestionRemuneraciones.Tests
{
    // Cierra los diálogos modales que abre una acción y guarda sus títulos y textos.
    public static class Dialogos
    {
        public static List<string> Cerrar(Action accion, DialogResult respuesta = DialogResult.No)
        {
            List<string> vistos = new List<string>();
            // This Windows Forms timer ticks only while this thread pumps messages, as a modal
            // dialog's loop does. An action that shows no dialog produces no ticks.
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    vistos.Add(f.Text + ": " + Texto(f));
                    // Setting DialogResult closes the modal form. Message boxes get the chosen
                    // answer (No by default), and any other modal form is cancelled.
                    f.DialogResult = f.GetType().Name.Contains("MessageBox") ? respuesta : DialogResult.Cancel;
                }
            };
            timer.Start();
            try { accion(); }
            finally { timer.Stop(); timer.Dispose(); }
            return vistos;
        }

        private static string Texto(Form f)
        {
            // Reads the private msgbox_text field through reflection. Forms without that field
            // yield an empty text.
            var campo = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return campo == null ? "" : campo.GetValue(f) as string;
        }
    }
}
