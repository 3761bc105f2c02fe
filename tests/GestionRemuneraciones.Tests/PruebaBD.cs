/*
 * Base for the database tests: it sets the culture, logs in before each test and logs out in
 * Dispose. It also gives the tests raw SQL helpers and reflection helpers for reaching non-public
 * members. Ejecutar and Valor each open a short-lived connection from S_ConexionBD, so they work
 * only after the constructor has connected.
 */
using System;
using System.Data.SqlClient;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Util;

namespace GestionRemuneraciones.Tests
{
    // Conecta con el usuario del README a través de BD_Conectar, como lo hace Principal, con la cultura de Program.
    public abstract class PruebaBD : IDisposable
    {
        public const string Usuario = "admin", Contrasena = "Admin.2024";

        protected PruebaBD()
        {
            // Both cultures are set so that dates like "25-01-2023" and number formats are read
            // the same way the application reads them.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new CultureInfo("es-CL", false);
            new BD_Conectar().Conectar(new Obj_Conectar { Nombre_Usuario = Usuario, Contrasena = Contrasena });
        }

        public void Dispose()
        {
            new BD_Util().Desconectar();
        }

        public static int Ejecutar(string sql, params object[] valores)
        {
            using (SqlConnection con = S_ConexionBD.getConexion())
            {
                con.Open();
                return Comando(sql, con, valores).ExecuteNonQuery();
            }
        }

        public static object Valor(string sql, params object[] valores)
        {
            using (SqlConnection con = S_ConexionBD.getConexion())
            {
                con.Open();
                return Comando(sql, con, valores).ExecuteScalar();
            }
        }

        private static SqlCommand Comando(string sql, SqlConnection con, object[] valores)
        {
            SqlCommand cmd = new SqlCommand(sql, con);
            for (int i = 0; i < valores.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, valores[i] ?? DBNull.Value);
            return cmd;
        }

        /// <summary>
        /// Reads a private instance field; it throws if no field has that exact name.
        /// </summary>
        public static T Campo<T>(object objeto, string nombre)
        {
            return (T)objeto.GetType().GetField(nombre, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(objeto);
        }

        public static void Invocar(object objeto, string metodo)
        {
            // The target method must take two parameters; the object itself is passed as the first
            // and null as the second, as an event handler would receive them.
            objeto.GetType().GetMethod(metodo, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(objeto, new object[] { objeto, null });
        }
    }
}
