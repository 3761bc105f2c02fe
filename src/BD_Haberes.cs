/*
 * Searches earnings items by passing the caller's values to ConsultaBD.BuscarCualquierColumna on
 * getHaberes, keyed on Código Haber, with no validity column and column placed before value.
 */
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

using Util;

namespace GestionRemuneraciones
{
    public class BD_Haberes
    {
        internal DataTable GetHaberes(string filtroValor, string columna, string filtroAdicional, string orderBy, bool primero200)
        {

            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, string.Empty,filtroAdicional, orderBy, "getHaberes", "Código Haber", primero200, S_ConexionBD.getConexion());

        }
    }
}
