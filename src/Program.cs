/*
 * Starts the Windows Forms application under the es-CL culture and shows the Principal form.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace GestionRemuneraciones
{
	static class Program
	{
		/// <summary>
		/// Punto de entrada principal de la aplicación.
		/// </summary>
		[STAThread]
		static void Main()
		{
            // Both cultures are set before any form exists, so later screens format and parse
            // numbers and dates the Chilean way.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("es-CL", false);
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("es-CL", false);
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.Run(new Principal());
		}
	}


}
