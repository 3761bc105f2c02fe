// Stand-in for SQL Server for GestionRemuneraciones: one TDS connection, run on its own PostgreSQL connection.
using System.Globalization;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace SqlServerStandIn
{
    class Sesion
    {
        readonly CanalTds canal;
        NpgsqlConnection pg;
        NpgsqlTransaction transaccion;
        string usuario, clave, baseDatos, sentenciaActual;
        long numeroTransaccion;

        public Sesion(Stream flujo) { canal = new CanalTds(flujo); }

        public void Atender()
        {
            try
            {
                while (canal.Leer() is { } p)
                {
                    if ((p.estado & 0x08) != 0 && transaccion != null) { transaccion.Rollback(); transaccion = null; }
                    switch (p.tipo)
                    {
                        case 0x12: canal.Enviar(Prelogin()); break;
                        case 0x10: if (!Login(p.datos)) return; break;
                        case 0x01: Lote(p.datos); break;
                        case 0x03: Rpc(p.datos); break;
                        case 0x0E: Transaccion(p.datos); break;
                        case 0x06: var r = new Respuesta(); r.Done(0xFD, 0x20, 0, 0); canal.Enviar(r.Terminar()); break;
                        default: return;
                    }
                }
            }
            catch (IOException) { }
            finally { pg?.Dispose(); }
        }

        static byte[] Prelogin() => new byte[] {
            0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF,
            15, 0, 0x07, 0xD0, 0, 0, 2, 0, 0 };

        bool Login(byte[] d)
        {
            var l = new Lector(d);
            byte[] Oculto(int donde) => d.AsSpan(BitConverter.ToUInt16(d, donde), 2 * BitConverter.ToUInt16(d, donde + 2)).ToArray();
            int paquete = Math.Clamp(BitConverter.ToInt32(d, 8), 512, 32767);
            usuario = l.Campo(40);
            clave = Lector.Clave(Oculto(44));
            baseDatos = l.Campo(68);
            if (baseDatos == "") baseDatos = Programa.BaseDefecto;
            var r = new Respuesta();
            try
            {
                pg = new NpgsqlConnection(Programa.Conexion(usuario, clave, baseDatos));
                pg.Open();
            }
            catch (Exception)
            {
                r.Error(18456, $"Login failed for user '{usuario}'.", 14);
                r.Done(0xFD, 2, 0, 0);
                canal.Enviar(r.Terminar());
                return false;
            }
            if ((d[27] & 1) != 0)
                Ejecutar($"ALTER ROLE \"{usuario.Replace("\"", "\"\"")}\" PASSWORD '{Lector.Clave(Oculto(86)).Replace("'", "''")}'");
            Ejecutar("SET datestyle = 'ISO, DMY'");
            r.EnvChange(1, baseDatos, "master");
            r.EnvChange(7, Respuesta.Intercalacion, Array.Empty<byte>());
            r.LoginAck();
            r.EnvChange(4, paquete.ToString(), "4096");
            r.Done(0xFD, 0, 0, 0);
            canal.Enviar(r.Terminar());
            canal.TamanoPaquete = paquete;
            return true;
        }

        void Ejecutar(string sql)
        {
            using var c = new NpgsqlCommand(sql, pg);
            c.ExecuteNonQuery();
        }

        void Lote(byte[] d)
        {
            var l = new Lector(d);
            l.SaltarCabeceras();
            var sql = l.Ucs2((d.Length - l.Pos) / 2);
            var r = new Respuesta();
            if (!Respaldo.Especial(sql, r, usuario, clave))
                Ejecutar(() => Traductor.Traducir(sql, n => null), r, 0xFD);
            canal.Enviar(r.Terminar());
        }

        void Rpc(byte[] d)
        {
            var l = new Lector(d);
            l.SaltarCabeceras();
            int largo = l.U16();
            string proc = largo == 0xFFFF ? (l.U16() == 10 ? "sp_executesql" : "?") : l.Ucs2(largo);
            l.U16();
            var pars = new List<KeyValuePair<string, object>>();
            var r = new Respuesta();
            bool bien;
            try
            {
                bool sql = proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase);
                string omitido = null;
                while (!l.Fin)
                {
                    var nombre = l.BVarchar();
                    bool defecto = (l.U8() & 2) != 0;
                    var valor = l.Valor();
                    // A parameter sent as DEFAULT (a null Value in SqlClient) takes the procedure's default; sp_executesql has none.
                    if (!defecto) pars.Add(new(nombre, valor));
                    else omitido ??= nombre;
                }
                var literales = pars.Select(p => new KeyValuePair<string, string>(p.Key, Lector.Literal(p.Value))).ToList();
                if (sql && omitido != null)
                {
                    r.Error(8178, $"The parameterized query '({pars[1].Value}){pars[0].Value}' expects the parameter '{omitido}', which was not supplied.");
                    bien = false;
                }
                else if (sql)
                {
                    var valores = new Dictionary<string, string>(literales.Skip(2), StringComparer.OrdinalIgnoreCase);
                    bien = Ejecutar(() => Traductor.Traducir((string)pars[0].Value, n => valores.GetValueOrDefault(n)), r, 0xFF);
                }
                else bien = Ejecutar(() => new List<string> { Traductor.LlamarProcedimiento(proc, literales) }, r, 0xFF);
            }
            catch (Exception e) when (e is not IOException)
            {
                r.Error(8114, e.Message);
                bien = false;
            }
            if (bien) { r.U8(0x79); r.I32(0); }
            r.Done(0xFE, bien ? 0 : 2, 0xE0, 0);
            canal.Enviar(r.Terminar());
        }

        void Transaccion(byte[] d)
        {
            var l = new Lector(d);
            l.SaltarCabeceras();
            int tipo = l.U16();
            var r = new Respuesta();
            var anterior = BitConverter.GetBytes(numeroTransaccion);
            try
            {
                if (tipo == 5)
                {
                    transaccion?.Rollback();
                    transaccion = pg.BeginTransaction();
                    r.EnvChange(8, BitConverter.GetBytes(++numeroTransaccion), Array.Empty<byte>());
                }
                else if ((tipo == 7 || tipo == 8) && transaccion != null)
                {
                    var t = transaccion;
                    transaccion = null;
                    try { if (tipo == 7) t.Commit(); else t.Rollback(); }
                    finally { r.EnvChange(tipo == 7 ? 9 : 10, Array.Empty<byte>(), anterior); }
                }
                else r.Error(tipo == 7 ? 3902 : 3903, "The transaction request has no corresponding BEGIN TRANSACTION.");
            }
            catch (PostgresException e) { Error(e, r); }
            r.Done(0xFD, r.ConError ? 2 : 0, 0, 0);
            canal.Enviar(r.Terminar());
        }

        // Runs the statements in order; the first error stops them. Inside a client transaction a failed
        // batch is undone back to its start and the transaction stays usable, as SQL Server keeps it.
        bool Ejecutar(Func<List<string>> sentencias, Respuesta r, byte token)
        {
            if (transaccion != null) transaccion.Save("tds");
            try
            {
                foreach (var s in sentencias()) Sentencia(s, r, token);
                transaccion?.Release("tds");
                return true;
            }
            catch (Exception e) when (e is not IOException)
            {
                // Rolling back to the savepoint undoes this batch's statements that had already
                // succeeded, and the first error also skips the rest of the batch. SQL Server
                // instead ends only the failing statement for errors such as a key or constraint
                // violation, keeps the earlier statements and runs on.
                if (transaccion != null) { transaccion.Rollback("tds"); transaccion.Release("tds"); }
                if (e is PostgresException pe) Error(pe, r);
                else r.Error(8114, e.Message);
                r.Done(token, 2, 0, 0);
                return false;
            }
        }

        // One translated statement (Npgsql splits it if it holds several): result sets, then the counts of its DML.
        void Sentencia(string sql, Respuesta r, byte token)
        {
            sentenciaActual = sql;
            using var c = new NpgsqlCommand(sql, pg);
            using (var rd = c.ExecuteReader())
                do
                    if (rd.FieldCount > 0 && !(rd.FieldCount == 1 && rd.GetDataTypeName(0) == "void")) r.Done(token, 0x11, 0xC1, Resultado(rd, r));
                while (rd.NextResult());
#pragma warning disable CS0618 // per-statement counts of a command that Npgsql split
            foreach (var e in c.Statements)
            {
                int comando = e.StatementType switch { StatementType.Insert => 0xC3, StatementType.Delete => 0xC4, StatementType.Update or StatementType.Merge => 0xC5, _ => 0 };
                if (comando != 0) r.Done(token, 0x11, comando, (long)e.Rows);
            }
        }

        // Column metadata and rows of one result set; returns the row count.
        static long Resultado(NpgsqlDataReader rd, Respuesta r)
        {
            int n = rd.FieldCount;
            var filas = new List<object[]>();
            while (rd.Read())
            {
                var f = new object[n];
                for (int i = 0; i < n; i++) f[i] = rd.IsDBNull(i) ? null : rd.GetValue(i);
                filas.Add(f);
            }
            var tipos = new (byte tipo, int largo, int precision, int escala)[n];
            r.U8(0x81); r.U16(n);
            for (int i = 0; i < n; i++)
            {
                var facetas = Regex.Matches(rd.GetDataTypeName(i), @"\d+").Select(m => int.Parse(m.Value)).ToArray();
                // Some columns come back differently from SQL Server. A real column is sent as an
                // 8-byte float and reads as a double, where SQL Server sends 4 bytes. A tinyint,
                // which TipoPg creates as smallint, reads as a 16-bit integer rather than a byte.
                // A uniqueidentifier, stored as uuid, reads as text rather than a Guid. A numeric
                // with no declared scale takes its scale from this result's rows, so it can differ
                // from one query to the next.
                tipos[i] = rd.GetPostgresType(i).InternalName switch
                {
                    "int2" => (0x26, 2, 0, 0),
                    "int4" => (0x26, 4, 0, 0),
                    "int8" => (0x26, 8, 0, 0),
                    "float4" or "float8" => (0x6D, 8, 0, 0),
                    "bool" => (0x68, 1, 0, 0),
                    "timestamp" or "timestamptz" or "date" => (0x6F, 8, 0, 0),
                    "bytea" => (0xA5, 0xFFFF, 0, 0),
                    "numeric" when facetas.Length > 0 => (0x6A, 17, facetas[0], facetas.Length > 1 ? facetas[1] : 0),
                    "numeric" => (0x6A, 17, 38, EscalaNecesaria(filas, i)),
                    "varchar" or "bpchar" when facetas.Length == 1 && facetas[0] <= 4000 => (0xE7, 2 * facetas[0], 0, 0),
                    _ => (0xE7, 0xFFFF, 0, 0),
                };
                var t = tipos[i];
                r.I32(0); r.U16(0x09); r.U8(t.tipo);
                if (t.tipo == 0xE7 || t.tipo == 0xA5) r.U16(t.largo); else r.U8(t.largo);
                if (t.tipo == 0x6A) { r.U8(t.precision); r.U8(t.escala); }
                if (t.tipo == 0xE7) r.Bytes(Respuesta.Intercalacion);
                var nombre = rd.GetName(i);
                r.BVarchar(nombre == "?column?" ? "" : Traductor.NombreOriginal(nombre));
            }
            foreach (var f in filas)
            {
                r.U8(0xD1);
                for (int i = 0; i < n; i++) Valor(r, tipos[i], f[i]);
            }
            return filas.Count;
        }

        static int EscalaNecesaria(List<object[]> filas, int i)
        {
            var valores = filas.Select(f => f[i]).OfType<decimal>().ToList();
            if (valores.Count == 0) return 0;
            int enteros = valores.Max(v => Math.Truncate(Math.Abs(v)).ToString(CultureInfo.InvariantCulture).Length);
            return Math.Min(valores.Max(v => (int)v.Scale), 38 - enteros);
        }

        static void Valor(Respuesta r, (byte tipo, int largo, int precision, int escala) t, object v)
        {
            if (v == null)
            {
                if (t.largo == 0xFFFF) r.Bytes(BitConverter.GetBytes(ulong.MaxValue));
                else if (t.tipo == 0xE7) r.U16(0xFFFF);
                else r.U8(0);
                return;
            }
            switch (t.tipo)
            {
                case 0x26:
                    r.U8(t.largo);
                    r.Bytes(BitConverter.GetBytes(Convert.ToInt64(v)).AsSpan(0, t.largo).ToArray());
                    break;
                case 0x6D: r.U8(8); r.Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); break;
                case 0x68: r.U8(1); r.U8((bool)v ? 1 : 0); break;
                case 0x6F:
                    var f = v switch { DateOnly x => x.ToDateTime(TimeOnly.MinValue), DateTime { Kind: DateTimeKind.Utc } x => x.ToLocalTime(), _ => (DateTime)v };
                    int dias = (f.Date - new DateTime(1900, 1, 1)).Days;
                    long tics = (long)Math.Round(f.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                    if (tics >= 300L * 86400) { dias++; tics = 0; }
                    r.U8(8); r.I32(dias); r.I32((int)tics);
                    break;
                case 0x6A:
                    var d = (decimal)v;
                    var bits = decimal.GetBits(d);
                    var m = new BigInteger((uint)bits[0]) | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[2]) << 64;
                    int sobra = d.Scale - t.escala;
                    if (sobra <= 0) m *= BigInteger.Pow(10, -sobra);
                    else m = (m + 5 * BigInteger.Pow(10, sobra - 1)) / BigInteger.Pow(10, sobra);
                    var mantisa = new byte[16];
                    m.TryWriteBytes(mantisa, out _, true);
                    r.U8(17); r.U8(d < 0 ? 0 : 1); r.Bytes(mantisa);
                    break;
                default:
                    var b = v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                    if (t.largo != 0xFFFF) { r.U16(b.Length); r.Bytes(b); break; }
                    r.Bytes(BitConverter.GetBytes((ulong)b.Length));
                    if (b.Length > 0) { r.I32(b.Length); r.Bytes(b); }
                    r.I32(0);
                    break;
            }
        }

        void Error(PostgresException e, Respuesta r)
        {
            string N(string nombre) => Traductor.NombreOriginal(nombre ?? "");
            string Detalle(string patron) => Regex.Match(e.Detail ?? "", patron).Groups[1].Value;
            var verbo = Regex.Match(sentenciaActual ?? "", @"^\s*(\w+)").Groups[1].Value.ToUpperInvariant();
            switch (e.SqlState)
            {
                case "23505":
                    var clase = N(e.ConstraintName).StartsWith("PK", StringComparison.OrdinalIgnoreCase) ? "PRIMARY KEY" : "UNIQUE KEY";
                    r.Error(2627, $"Violation of {clase} constraint '{N(e.ConstraintName)}'. Cannot insert duplicate key in object 'dbo.{N(e.TableName)}'. The duplicate key value is {Detalle(@"=(\(.*\)) already")}.", 14);
                    break;
                case "23503":
                    bool hijo = e.MessageText.StartsWith("insert or update");
                    verbo = verbo == "UPDATE" || verbo == "DELETE" || verbo == "INSERT" ? verbo : hijo ? "INSERT" : "DELETE";
                    r.Error(547, $"The {verbo} statement conflicted with the {(hijo ? "FOREIGN KEY" : "REFERENCE")} constraint \"{N(e.ConstraintName)}\". " +
                        $"The conflict occurred in database \"{baseDatos}\", table \"dbo.{N(Detalle("table \"(.*)\""))}\", column '{Detalle(@"^Key \((.*?)\)")}'.");
                    break;
                case "P0001": r.Error(50000, e.MessageText); break;
                default:
                    // Apart from the cases above, the message is PostgreSQL's own text under a SQL
                    // Server error number, so its wording differs from SQL Server's message for
                    // that number, such as the one for error 102.
                    r.Error(e.SqlState switch { "42601" => 102, "42P01" => 208, "42703" => 207, _ => 8114 }, e.MessageText);
                    break;
            }
        }
    }
}
