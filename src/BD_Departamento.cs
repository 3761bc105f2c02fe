/*
 * Searches departments by passing the caller's values to ConsultaBD.BuscarCualquierColumna on
 * getDepartamentos, keyed on Código Departamento.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Windows.Forms;

using Util;

namespace GestionRemuneraciones
{
    public class BD_Departamento
    {
        internal DataTable GetDepartamentos(string filtroValor, string columna, Boolean vigente, string filtroAdicional, Boolean primeros200)
        {
 
            // The ternary names the Vigente column only when vigente is true, and an empty
            // ordering is always sent.
            return ConsultaBD.BuscarCualquierColumna(columna, filtroValor, vigente ? "Vigente" : string.Empty, filtroAdicional, string.Empty, "getDepartamentos", "Código Departamento", primeros200,S_ConexionBD.getConexion());
        }


    }
}
