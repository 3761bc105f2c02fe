// Stand-in for SQL Server for GestionRemuneraciones: the backup and restore batches, done with pg_dump and pg_restore.
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    static class Respaldo
    {
        const string Nombre = @"(\[(?:[^\]]|\]\])*\]|\w+)", Archivo = @"DISK\s*=\s*N?'((?:[^']|'')*)'";
        static readonly Regex respaldar = new(@"\bBACKUP\s+DATABASE\s+" + Nombre + @"\s*TO\s+" + Archivo, RegexOptions.IgnoreCase);
        static readonly Regex restaurar = new(@"\bRESTORE\s+DATABASE\s+" + Nombre + @"\s*FROM\s+" + Archivo, RegexOptions.IgnoreCase);
        static readonly Regex verificar = new(@"\bRESTORE\s+VERIFYONLY\s+FROM\s+" + Archivo, RegexOptions.IgnoreCase);
        static readonly Regex otro = new(@"^\s*(ALTER\s+DATABASE|USE)\b", RegexOptions.IgnoreCase);

        // True when the batch was one of these (and the reply is written).
        public static bool Especial(string sql, Respuesta r, string usuario, string clave)
        {
            Match m;
            if ((m = respaldar.Match(sql)).Success)
            {
                var (nombre, archivo) = Partes(m);
                try { File.Open(archivo, FileMode.Create, FileAccess.Write).Dispose(); }
                catch (Exception) { NoSeAbre(r, archivo, "BACKUP"); return true; }
                // BACKUP writes a pg_dump archive here, not a SQL Server backup file, and a
                // VERIFYONLY in the same batch only checks that the file exists.
                if (Herramienta(r, "BACKUP", usuario, clave, "pg_dump", "-Fc", "-f", archivo, nombre)
                    && (m = verificar.Match(sql)).Success && !File.Exists(Partes(m, 1)))
                    NoSeAbre(r, Partes(m, 1), "RESTORE");
            }
            else if ((m = restaurar.Match(sql)).Success)
            {
                var (nombre, archivo) = Partes(m);
                if (!File.Exists(archivo)) NoSeAbre(r, archivo, "RESTORE");
                else Herramienta(r, "RESTORE", usuario, clave, "pg_restore", "--clean", "--if-exists", "--no-owner", "--single-transaction", "-d", nombre, archivo);
            }
            else if (!otro.IsMatch(sql)) return false;
            r.Done(0xFD, r.ConError ? 2 : 0, 0, 0);
            return true;
        }

        static (string, string) Partes(Match m) => (m.Groups[1].Value.Trim('[', ']').Replace("]]", "]"), Partes(m, 2));
        static string Partes(Match m, int grupo) => m.Groups[grupo].Value.Replace("''", "'");

        static void NoSeAbre(Respuesta r, string archivo, string orden)
        {
            // Always reports operating system error 3, whatever the real cause, unlike SQL Server.
            r.Error(3201, $"Cannot open backup device '{archivo}'. Operating system error 3(The system cannot find the path specified.).");
            r.Error(3013, $"{orden} DATABASE is terminating abnormally.");
        }

        static bool Herramienta(Respuesta r, string orden, string usuario, string clave, string programa, params string[] argumentos)
        {
            var i = new ProcessStartInfo(Path.Combine(Programa.PgBin, programa)) { RedirectStandardError = true };
            foreach (var a in new[] { "-h", Programa.PgHost, "-p", Programa.PgPuerto, "-U", usuario, "-w" }.Concat(argumentos)) i.ArgumentList.Add(a);
            i.Environment["PGPASSWORD"] = clave;
            using var p = Process.Start(i);
            var errores = p.StandardError.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode == 0) return true;
            r.Error(3013, $"{orden} DATABASE is terminating abnormally. {errores.Trim()}");
            return false;
        }
    }
}
