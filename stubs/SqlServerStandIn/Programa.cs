// Stand-in for SQL Server for GestionRemuneraciones: listens for TDS on 127.0.0.1 and runs each connection on PostgreSQL.
// Also loads a T-SQL schema script into a database: --cargar archivo.sql
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServerStandIn
{
    static class Programa
    {
        public static readonly string PgHost = Ajuste("STANDIN_PGHOST", "127.0.0.1"), PgPuerto = Ajuste("STANDIN_PGPUERTO", "5432"),
            PgBin = Ajuste("STANDIN_PGBIN", "/usr/lib/postgresql/15/bin"), BaseDefecto = Ajuste("STANDIN_BASE", "GestionRemuneraciones");

        static string Ajuste(string nombre, string defecto) => Environment.GetEnvironmentVariable(nombre) is { Length: > 0 } v ? v : defecto;

        public static string Conexion(string usuario, string clave, string baseDatos) => new NpgsqlConnectionStringBuilder
        {
            Host = PgHost, Port = int.Parse(PgPuerto), Username = usuario, Password = clave, Database = baseDatos,
            Pooling = false, CommandTimeout = 0, IncludeErrorDetail = true,
        }.ConnectionString;

        static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "--cargar") return Cargar(args[1]);
            // The default port 14330 and the loopback-only listener below differ from SQL Server,
            // whose default instance uses 1433 and can take connections from other hosts.
            int puerto = int.Parse(Ajuste("STANDIN_PUERTO", "14330"));
            var escucha = new TcpListener(IPAddress.Loopback, puerto);
            escucha.Start();
            Console.WriteLine($"Stand-in de SQL Server escuchando en 127.0.0.1:{puerto}, PostgreSQL en {PgHost}:{PgPuerto}");
            while (true)
            {
                var cliente = escucha.AcceptTcpClient();
                cliente.NoDelay = true;
                new Thread(() =>
                {
                    using (cliente)
                        try { new Sesion(cliente.GetStream()).Atender(); }
                        catch (Exception e) { Console.Error.WriteLine(e); }
                }) { IsBackground = true }.Start();
            }
        }

        // Runs Traductor.Preludio, then each GO-separated batch of the script; the first error stops it.
        static int Cargar(string archivo)
        {
            var lotes = Regex.Split(File.ReadAllText(archivo), @"^[ \t]*GO[ \t]*;?[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            using var pg = new NpgsqlConnection(Conexion(Ajuste("STANDIN_USUARIO", "admin"), Ajuste("STANDIN_CLAVE", "Admin.2024"), BaseDefecto));
            pg.Open();
            // Ambiguous dates in the script are read day first, whereas SQL Server's reading
            // depends on the login's language and DATEFORMAT.
            new NpgsqlCommand("SET datestyle = 'ISO, DMY'", pg).ExecuteNonQuery();
            if (!string.IsNullOrWhiteSpace(Traductor.Preludio)) new NpgsqlCommand(Traductor.Preludio, pg).ExecuteNonQuery();
            for (int i = 0; i < lotes.Length; i++)
            {
                if (lotes[i].Trim() == "") continue;
                try
                {
                    foreach (var s in Traductor.Traducir(lotes[i], n => null))
                        using (var c = new NpgsqlCommand(s, pg))
                            c.ExecuteNonQuery();
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine($"Error en el lote {i + 1} de {archivo}: {e.Message}\n{lotes[i].Trim()}");
                    return 1;
                }
            }
            Console.WriteLine($"Cargado {archivo} en {BaseDefecto} ({lotes.Length} lotes)");
            return 0;
        }
    }
}
