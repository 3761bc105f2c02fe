/*
 * Searches job positions by passing the caller's values to ConsultaBD.BuscarCualquierColumna on
 * getCargos, keyed on Código Cargo, with no validity column and the column argument placed before
 * the value.
 */
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

using Util;

namespace GestionRemuneraciones
{
    public class BD_Cargo
    {
        internal DataTable GetCargos(string filtroValor, string columna, string filtroAdicional, string orderBy, bool primero200)
        {

            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, string.Empty, filtroAdicional, orderBy, "getCargos", "Código Cargo", primero200, S_ConexionBD.getConexion());



        }
    }
}
