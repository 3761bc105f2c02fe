/*
 * Holds the one connection string for the session. setConnectionStringBuilder builds it from the
 * configured server and database plus the login, and stores it only after a test open succeeds.
 * getConexion hands out new connections from it, and Desconectar forgets it.
 */
using System.Configuration;
using System.Data.SqlClient;
using GestionRemuneraciones;

namespace Util
{
    public static class S_ConexionBD
    {
        private static string cadena = null;

        public static void setConnectionStringBuilder(Obj_Conectar con)
        {
            SqlConnectionStringBuilder constructor = new SqlConnectionStringBuilder();
            constructor.DataSource = ConfigurationManager.AppSettings["servidor"];
            constructor.InitialCatalog = ConfigurationManager.AppSettings["base_datos"];
            constructor.UserID = con.Nombre_Usuario;
            constructor.Password = con.Contrasena;
            // Se abre una vez para que un usuario o contraseña incorrectos fallen aquí.
            using (SqlConnection prueba = new SqlConnection(constructor.ConnectionString))
                prueba.Open();
            cadena = constructor.ConnectionString;
        }

        public static SqlConnection getConexion()
        {
            // Each call gives a new, unopened connection; the result is null before a successful
            // login or after Desconectar.
            return cadena == null ? null : new SqlConnection(cadena);
        }

        public static void Desconectar()
        {
            cadena = null;
            // Empties the connection pools, so idle connections opened with the old login are
            // closed.
            SqlConnection.ClearAllPools();
        }
    }
}
