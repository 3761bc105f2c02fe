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
             string filtroAdic = string.Empty;

            if (vigente)
                filtroAdic = "Vigente";

            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, filtroAdic,filtroAdicional, orderBy, "getAFP", "Código AFP", primero200,S_ConexionBD.getConexion());

       }

       
    }
}
