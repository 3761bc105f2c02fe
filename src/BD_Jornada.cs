/*
 * Offers two lookups that differ only in their target: getJornada keyed on Código Jornada, and
 * getHorario keyed on Código Horario. Both forward the caller's filter, extra filter, ordering and
 * 200-row flag to ConsultaBD.BuscarCualquierColumna without a validity column.
 */
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

using Util;

namespace GestionRemuneraciones
{
    public class BD_Jornada
    {
        internal DataTable GetJornadas(string filtroValor, string columna, string filtroAdicional, string orderBy, bool primero200)
        {

            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, string.Empty,filtroAdicional, orderBy, "getJornada", "Código Jornada", primero200, S_ConexionBD.getConexion());

        }

        /// <summary>
        /// Same call shape as GetJornadas, pointed at getHorario instead.
        /// </summary>
        internal DataTable GetHorarios(string filtroValor, string columna, string filtroAdicional, string orderBy, bool primero200)
        {

            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, string.Empty,filtroAdicional, orderBy, "getHorario", "Código Horario", primero200, S_ConexionBD.getConexion());

        }
    }
}
