/*
 * Searches companies by passing the caller's values to ConsultaBD.BuscarCualquierColumna on
 * getEmpresa, keyed on Código Empresa, with no validity column and column placed before value.
 */
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

using Util;

namespace GestionRemuneraciones
{
    public class BD_Empresa
    {
        internal DataTable GetEmpresa(string filtroValor, string columna, string filtroAdicional, string orderBy, bool primero200)
        {

            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, string.Empty, filtroAdicional, orderBy, "getEmpresa", "Código Empresa", primero200, S_ConexionBD.getConexion());



        }
    }
}
