/*
 * Looks up AFP rows by handing the caller's search values to ConsultaBD.BuscarCualquierColumna
 * against getAFP, with Código AFP as the key column.
 */
using Util;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

namespace GestionRemuneraciones
{
    public class BD_AFP
    {
        internal DataTable GetAFP(string filtroValor, string columna, string filtroAdicional, string orderBy, bool vigente, bool primero200)
        {
             string columnaVigente = string.Empty;

            // The Vigente column is named only when vigente is true; otherwise an empty string
            // goes in its place.
            if (vigente)
                columnaVigente = "Vigente";

            // The column is passed before the value here, which is the reverse of this method's
            // own parameter order.
            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, columnaVigente,filtroAdicional, orderBy, "getAFP", "Código AFP", primero200,S_ConexionBD.getConexion());

       }

       
    }
}
