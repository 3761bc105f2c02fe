/*
 * Configures the shared connection from login data and, when one is obtained, records the user
 * name used by later role-based statements.
 */
using System;
using System.Data.SqlClient;
using Util;

namespace GestionRemuneraciones
{
    public class BD_Conectar
    {
        public void Conectar(Obj_Conectar con)
        {
            try
            {
                S_ConexionBD.setConnectionStringBuilder(con);
                if(S_ConexionBD.getConexion()!=null)
                {
                    Acceso_Reservado.setAcceso(con.Nombre_Usuario);
                    S_NivelAcceso.Nombre_Usuario = con.Nombre_Usuario;
                }
            }
            catch (Exception e)
            {
                // Failures reset the shared connection before rethrowing to the caller.
                S_ConexionBD.Desconectar();
                throw (e);
            }
        }
    }
}
