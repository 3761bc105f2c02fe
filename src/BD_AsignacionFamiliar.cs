/*
 * Searches family-allowance tramos by passing the caller's values to
 * ConsultaBD.BuscarCualquierColumna on getAsignacionFamiliar, with Tramo as the key column and no
 * validity column.
 */
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

using Util;

namespace GestionRemuneraciones
{
    public class BD_AsignacionFamiliar
    {
         internal DataTable GetAsignacionFamiliar(string filtroValor, string columna, string filtroAdicional, string orderBy, bool primero200)
        {
            // The column argument comes before the value, opposite to this method's signature.
            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, string.Empty,filtroAdicional, orderBy, "getAsignacionFamiliar", "Tramo", primero200, S_ConexionBD.getConexion());

        }
    }
}
