// Stand-in for SQL Server for GestionRemuneraciones: turns the T-SQL that the program and its schema script send into PostgreSQL.
using System.Collections.Concurrent;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public static class Traductor
    {
        enum K { Id, QId, Str, Num, Var, Op }
        record Tok(K Tipo, string Txt);
        class Ctx { public Func<string, string> Par = _ => null; public bool Pl, Rutina, Funcion; public StringBuilder Decl = new(); }

        static readonly ConcurrentDictionary<string, string> Nombres = new();
        [ThreadStatic] static Dictionary<string, string> lote;
        static readonly HashSet<string> Inicio = new() { "select", "insert", "update", "delete", "if", "else", "begin", "end", "declare", "set", "return", "raiserror", "exec", "execute", "while", "print", "create", "alter", "drop", "use", "truncate", "break", "continue", "commit", "rollback" };
        static readonly HashSet<string> Claves = new() { "and", "or", "not", "on", "in", "exists", "values", "when", "then", "else", "as", "from", "where", "join", "is", "between", "case", "select", "set", "by", "having", "union", "all", "distinct", "into", "key", "references", "table", "with", "over", "like", "returns", "unique", "check", "using", "null", "end" };
        static readonly HashSet<string> Reservadas = new() { "limit", "offset", "analyze", "analyse", "both", "leading", "trailing", "placing", "returning", "symmetric", "variadic", "window", "array", "only", "verbose", "lateral", "ilike", "similar", "freeze", "do" };
        const string Usuario = "(cast(session_user as varchar) collate \"default\")";
        /// <summary>
        /// This replacement has only four columns, and its data_type holds PostgreSQL names such as
        /// character varying. SQL Server's view has more columns and uses its own type names, such
        /// as nvarchar.
        /// </summary>
        const string Columnas = "(select cast(column_name as varchar) collate tsql_ci as column_name, cast(table_name as varchar) collate tsql_ci as table_name, "
            + "cast(data_type as varchar) as data_type, ordinal_position from information_schema.columns where table_schema = 'public' order by table_name, ordinal_position) as columns";

        // Helper objects the translations rely on: case-insensitive text (as SQL Server's default collation), text + text,
        // bit compared with 1/0, and the text of any value for LIKE and convert(varchar, ..).
        public static readonly string Preludio = @"
create collation if not exists tsql_ci (provider = icu, locale = 'und-u-ks-level2', deterministic = false);
create or replace function tsql_mas(text, text) returns text language sql immutable strict as 'select $1 || $2';
create or replace function tsql_igual(boolean, integer) returns boolean language sql immutable as 'select $1 = ($2 <> 0)';
create or replace function tsql_igual(integer, boolean) returns boolean language sql immutable as 'select $2 = ($1 <> 0)';
create or replace function tsql_distinto(boolean, integer) returns boolean language sql immutable as 'select $1 <> ($2 <> 0)';
create or replace function tsql_texto(text) returns text language sql immutable as 'select $1';
create or replace function tsql_texto(numeric) returns text language sql immutable as 'select $1::text';
create or replace function tsql_texto(double precision) returns text language sql immutable as 'select $1::text';
create or replace function tsql_texto(boolean) returns text language sql immutable as 'select case when $1 then ''1'' when not $1 then ''0'' end';
create or replace function tsql_texto(timestamp) returns text language sql stable
  as 'select to_char($1, ''Mon '') || lpad(to_char($1, ''FMDD''), 2) || to_char($1, '' YYYY '') || lpad(to_char($1, ''FMHH12:MI''), 5) || to_char($1, ''AM'')';
do $$ begin
  begin create operator + (leftarg = text, rightarg = text, function = tsql_mas); exception when duplicate_function then null; end;
  begin create operator = (leftarg = boolean, rightarg = integer, function = tsql_igual, commutator = =, negator = <>); exception when duplicate_function then null; end;
  begin create operator = (leftarg = integer, rightarg = boolean, function = tsql_igual, commutator = =); exception when duplicate_function then null; end;
  begin create operator <> (leftarg = boolean, rightarg = integer, function = tsql_distinto, negator = =); exception when duplicate_function then null; end;
end $$;
";

        // The schema script ships beside the stand-in: reading it teaches NombreOriginal the spelling of its names.
        static Traductor()
        {
            try
            {
                foreach (var inicio in new[] { AppContext.BaseDirectory, Environment.CurrentDirectory })
                    for (var d = new DirectoryInfo(inicio); d != null; d = d.Parent)
                    {
                        var f = Path.Combine(d.FullName, "sql", "GestionRemuneraciones.sql");
                        if (!File.Exists(f)) continue;
                        foreach (var lote in Regex.Split(File.ReadAllText(f), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                            try { Traducir(lote, _ => null); } catch { }
                        return;
                    }
            }
            catch { }
        }

        public static List<string> Traducir(string tsql, Func<string, string> parametro)
        {
            lote = new();
            var t = Tokenizar(tsql); var r = new List<string>(); int b = t.Count, i = 0;
            var c = new Ctx { Par = parametro ?? (_ => null) };
            while (Es(t, i, b, ";")) i++;
            if (i >= b) return r;
            string w = Low(t[i]); int k = i + 1;
            if (w is "create" or "alter" && Low(t[Math.Min(k, b - 1)]) == "or") k += 2;
            string clase = k < b ? Low(t[k]) : "";
            if (w is "create" or "alter" && clase is "procedure" or "proc" or "function" or "view")
            {
                r.Add(clase == "view" ? Vista(t, k + 1, b, c, k > i + 1 || w == "alter") : Rutina(t, k, b));
                return r;
            }
            if (Procedural(t, i, b))
            {
                c.Pl = true; var o = new StringBuilder();
                while (i < b) { Bloque(t, ref i, b, c, o, false); i++; }
                r.Add("do $cuerpo$\ndeclare\n" + c.Decl + "begin\n" + o + "end\n$cuerpo$");
                return r;
            }
            while (i < b)
            {
                if (Es(t, i, b, ";")) { i++; continue; }
                int e = Fin(t, i, b); var s = Simple(t, i, e, c);
                if (s != "") r.Add(s);
                i = e;
            }
            return r;
        }

        public static string LlamarProcedimiento(string nombre, IList<KeyValuePair<string, string>> parametros)
        {
            var t = Tokenizar(nombre); int i = 0;
            return "call " + Objeto(t, ref i, t.Count) + "(" + string.Join(", ", parametros.Select(p =>
                Comillas((p.Key.StartsWith("@") ? p.Key : "@" + p.Key).ToLowerInvariant()) + " => " + (p.Value ?? "null"))) + ")";
        }

        public static string NombreOriginal(string nombre) =>
            nombre == null ? null : lote != null && lote.TryGetValue(nombre, out var o) || Nombres.TryGetValue(nombre, out o) ? o : nombre;

        static List<Tok> Tokenizar(string s)
        {
            var r = new List<Tok>(); int i = 0, n = s.Length;
            while (i < n)
            {
                char c = s[i], d = i + 1 < n ? s[i + 1] : '\0';
                if (char.IsWhiteSpace(c)) i++;
                else if (c == '-' && d == '-') while (i < n && s[i] != '\n') i++;
                else if (c == '/' && d == '*') { int j = s.IndexOf("*/", i + 2); i = j < 0 ? n : j + 2; }
                else if (c == '\'' || c is 'N' or 'n' && d == '\'') { if (c != '\'') i++; r.Add(new(K.Str, Cita(s, ref i, '\''))); }
                else if (c == '[') r.Add(new(K.QId, Cita(s, ref i, ']')));
                else if (c == '"') r.Add(new(K.QId, Cita(s, ref i, '"')));
                else if (char.IsDigit(c) || c == '.' && char.IsDigit(d))
                {
                    int j = i + 1;
                    if (c == '0' && d is 'x' or 'X') for (j++; j < n && Uri.IsHexDigit(s[j]); j++) { }
                    else while (j < n && (char.IsDigit(s[j]) || s[j] == '.' || s[j] is 'e' or 'E' && j + 1 < n && (char.IsDigit(s[j + 1]) || s[j + 1] is '-' or '+'))) j += s[j] is 'e' or 'E' ? 2 : 1;
                    r.Add(new(K.Num, s[i..j])); i = j;
                }
                else if (c == '@' || c == '#' || c == '_' || char.IsLetter(c))
                {
                    int j = i + 1;
                    while (j < n && (char.IsLetterOrDigit(s[j]) || s[j] is '_' or '@' or '#' or '$')) j++;
                    r.Add(new(c == '@' ? K.Var : K.Id, s[i..j])); i = j;
                }
                else
                {
                    string op = s.Substring(i, Math.Min(2, n - i));
                    if (op is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "+=" or "-=") { r.Add(new(K.Op, op == "!=" ? "<>" : op)); i += 2; }
                    else { r.Add(new(K.Op, c.ToString())); i++; }
                }
            }
            return r;
        }

        static string Cita(string s, ref int i, char cierre)
        {
            var sb = new StringBuilder();
            for (i++; i < s.Length; i++)
            {
                if (s[i] != cierre) sb.Append(s[i]);
                else if (i + 1 < s.Length && s[i + 1] == cierre) sb.Append(s[++i]);
                else { i++; break; }
            }
            return sb.ToString();
        }

        static string Low(Tok k) => k.Tipo == K.Id ? k.Txt.ToLowerInvariant() : "";
        static bool Es(List<Tok> t, int i, int b, string op) => i < b && i < t.Count && t[i].Tipo == K.Op && t[i].Txt == op;
        static bool Plano(string s) => Regex.IsMatch(s, "^[A-Za-z_][A-Za-z0-9_]*$");
        static string Comillas(string s) => "\"" + s.Replace("\"", "\"\"") + "\"";
        static string Literal(string s) => "'" + s.Replace("'", "''") + "'";
        static void Aprender(string s)
        {
            string l = s.ToLowerInvariant();
            if (lote != null) lote[l] = s;
            if (l != s) Nombres.TryAdd(l, s);
        }

        // Names fold to lower case (quoted when not plain), so any spelling finds them; NombreOriginal gives the spelling back.
        static string Nombre(Tok k)
        {
            string l = k.Txt.ToLowerInvariant();
            lote?.TryAdd(l, k.Txt);
            return k.Tipo == K.Id && Plano(l) && !Reservadas.Contains(l) ? l : Comillas(l);
        }

        static string Variable(string v, Ctx c) => !c.Rutina && c.Par(v) is string l ? l : Comillas(v.ToLowerInvariant());

        static int Cierre(List<Tok> t, int i)
        {
            int n = 0;
            for (int j = i; j < t.Count; j++)
                if (t[j].Tipo == K.Op && t[j].Txt == "(") n++;
                else if (t[j].Tipo == K.Op && t[j].Txt == ")" && --n == 0) return j;
            return t.Count;
        }

        static List<(int, int)> Argumentos(List<Tok> t, int a, int b)
        {
            var r = new List<(int, int)>();
            if (a >= b) return r;
            int s = a;
            for (int j = a; j < b; j++)
                if (Es(t, j, b, "(")) j = Cierre(t, j);
                else if (Es(t, j, b, ",")) { r.Add((s, j)); s = j + 1; }
            r.Add((s, Math.Min(b, t.Count)));
            return r;
        }

        // End of the statement that starts at i: a ';' or the keyword that starts the next statement.
        static int Fin(List<Tok> t, int i, int b)
        {
            string k0 = Low(t[i]); int casos = 0; bool valores = false, sel = false, set = false;
            for (int j = i + 1; j < b; j++)
            {
                if (t[j].Tipo == K.Op) { if (t[j].Txt == "(") j = Cierre(t, j); else if (t[j].Txt == ";") return j; continue; }
                string w = Low(t[j]), p = Low(t[j - 1]);
                if (w == "case") casos++;
                else if (w == "end" && casos > 0) casos--;
                else if (w == "values") valores = true;
                else if (casos == 0 && Inicio.Contains(w))
                {
                    if (w == "select" && (p is "union" or "all" or "except" or "intersect" || k0 == "insert" && !valores && !sel)) { sel = true; continue; }
                    if (w == "set" && k0 == "update" && !set) { set = true; continue; }
                    if (w == "if" && p is "table" or "view" or "procedure" or "proc" or "function") continue;
                    if (w is "exec" or "execute" && k0 == "insert") continue;
                    return j;
                }
            }
            return b;
        }

        static bool Procedural(List<Tok> t, int i, int b)
        {
            for (; i < b; i = Math.Max(Fin(t, i, b), i + 1))
            {
                if (Es(t, i, b, ";")) continue;
                string w = Low(t[i]);
                if (w is "if" or "while" or "declare" or "raiserror" or "return" or "print" or "break"
                    || w == "begin" && !(i + 1 < b && Low(t[i + 1]) is "tran" or "transaction")
                    || w == "set" && i + 1 < b && t[i + 1].Tipo == K.Var
                    || w == "select" && i + 2 < b && t[i + 1].Tipo == K.Var && Es(t, i + 2, b, "=")) return true;
            }
            return false;
        }

        // Statements of a procedure, function or DO block, written as PL/pgSQL.
        static void Bloque(List<Tok> t, ref int i, int b, Ctx c, StringBuilder o, bool uno)
        {
            while (i < b)
            {
                if (Es(t, i, b, ";")) { i++; continue; }
                string w = Low(t[i]);
                if (w is "end" or "else") return;
                if (w == "begin" && !(i + 1 < b && Low(t[i + 1]) is "tran" or "transaction")) { i++; Bloque(t, ref i, b, c, o, false); i++; }
                else if (w is "if" or "while")
                {
                    int f = Fin(t, i, b);
                    o.Append(w).Append(' ').Append(Expr(t, i + 1, f, c)).Append(w == "if" ? " then\n" : " loop\n");
                    i = f; Bloque(t, ref i, b, c, o, true);
                    while (Es(t, i, b, ";")) i++;
                    if (w == "if" && i < b && Low(t[i]) == "else") { i++; o.Append("else\n"); Bloque(t, ref i, b, c, o, true); }
                    o.Append(w == "if" ? "end if;\n" : "end loop;\n");
                }
                else
                {
                    int e = Fin(t, i, b); var s = Simple(t, i, e, c);
                    if (s != "") o.Append(s).Append(";\n");
                    i = e;
                }
                if (uno) return;
            }
        }

        static string Simple(List<Tok> t, int a, int e, Ctx c)
        {
            switch (Low(t[a]))
            {
                // USE, BEGIN TRAN, COMMIT and ROLLBACK in the T-SQL text are dropped, so a batch
                // can neither switch database nor open or end a transaction. Only the client's
                // transaction requests take effect, whereas SQL Server runs these statements.
                case "use": case "begin": case "commit": case "rollback": return "";
                case "set":
                    // SET options other than variable assignment, such as NOCOUNT, DATEFIRST and
                    // XACT_ABORT, are dropped. Their effect on later statements therefore never
                    // happens here; for example, row counts are still reported under NOCOUNT.
                    if (a + 2 >= e || t[a + 1].Tipo != K.Var) return "";
                    string v = Variable(t[a + 1].Txt, c), x = Valor(t, a + 3, e, c), op = t[a + 2].Txt;
                    return v + " := " + (op == "=" ? x : v + " " + op[0] + " " + x);
                case "declare":
                    var ini = new List<string>();
                    foreach (var (p, q) in Argumentos(t, a + 1, e))
                    {
                        string n = Comillas(t[p].Txt.ToLowerInvariant()); int k = p + 1, f = k;
                        if (Low(t[k]) == "as") f = ++k;
                        while (f < q && !Es(t, f, q, "=")) f++;
                        c.Decl.Append(n).Append(' ').Append(TipoPg(t, k, f)).Append(";\n");
                        if (f < q) ini.Add(n + " := " + Valor(t, f + 1, q, c));
                    }
                    return string.Join(";\n", ini);
                case "exec": case "execute": return Exec(t, a, e, c);
                case "raiserror":
                    var ar = Argumentos(t, a + 2, Math.Min(Cierre(t, a + 1), e));
                    bool aviso = ar.Count > 1 && int.TryParse(t[ar[1].Item1].Txt, out int sev) && sev <= 10;
                    // Only the message argument is used, and the printf-style arguments after the
                    // state are not substituted into it. A severity above 10 raises an exception
                    // that ends the batch or routine, while SQL Server, outside TRY, goes on with
                    // the batch after the error.
                    return (aviso ? "raise notice '%', " : "raise exception '%', ") + Expr(t, ar[0].Item1, ar[0].Item2, c);
                // The session does not forward notices to the client, so PRINT output never
                // reaches it as it does from SQL Server.
                case "print": return "raise notice '%', " + Expr(t, a + 1, e, c);
                // In a procedure the returned value is dropped, so callers never get the integer
                // status SQL Server returns.
                case "return": return a + 1 < e && c.Funcion ? "return " + Expr(t, a + 1, e, c) : "return";
                case "break": return "exit";
                case "continue": return "continue";
                case "create": if (a + 1 < e && Low(t[a + 1]) == "table") return Tabla(t, a + 2, e, c); break;
                case "select":
                    if (!c.Pl) { var s = Alias(t.GetRange(a, e - a)); return Expr(s, 0, s.Count, c); }
                    // A SELECT that assigns no variable inside a procedure or procedural batch
                    // runs as PERFORM and its rows are discarded, whereas SQL Server sends them to
                    // the client as a result set.
                    if (!(a + 2 < e && t[a + 1].Tipo == K.Var && Es(t, a + 2, e, "="))) return "perform" + Expr(t, a, e, c)[6..];
                    int g = a + 1;
                    while (g < e && !(Low(t[g]) is "from" or "where" or "group" or "order" or "union" or "having")) g = Es(t, g, e, "(") ? Cierre(t, g) + 1 : g + 1;
                    var its = Argumentos(t, a + 1, Math.Min(g, e));
                    // PL/pgSQL's SELECT INTO takes the first row and sets the variables to null
                    // when no row comes. SQL Server assigns from the last row and leaves the
                    // variables unchanged when there is none.
                    return "select " + string.Join(", ", its.Select(z => Expr(t, z.Item1 + 2, z.Item2, c))) + " into "
                        + string.Join(", ", its.Select(z => Variable(t[z.Item1].Txt, c))) + " " + Expr(t, Math.Min(g, e), e, c);
            }
            var d = Cotizar(t, a, e);
            return Expr(d, 0, d.Count, c);
        }

        // A bare number given to a column (insert values, update set) goes as an untyped literal, so that 1/0 also fit a bit column.
        static List<Tok> Cotizar(List<Tok> t, int a, int e)
        {
            var s = t.GetRange(a, e - a); string w = Low(s[0]); int n = s.Count;
            int i = s.FindIndex(k => Low(k) == (w == "insert" ? "values" : w == "update" ? "set" : "-"));
            if (i < 0) return s;
            if (w == "insert")
                for (int j = i + 1; Es(s, j, n, "(");)
                {
                    int f = Cierre(s, j);
                    foreach (var (x, y) in Argumentos(s, j + 1, Math.Min(f, n))) Numero(s, x, y);
                    j = f + 1; if (Es(s, j, n, ",")) j++;
                }
            else
            {
                int g = i + 1;
                while (g < n && !(Low(s[g]) is "where" or "from")) g = Es(s, g, n, "(") ? Cierre(s, g) + 1 : g + 1;
                foreach (var (x, y) in Argumentos(s, i + 1, Math.Min(g, n)))
                {
                    int q = x; while (q < y && !Es(s, q, y, "=")) q++;
                    if (q < y) Numero(s, q + 1, y);
                }
            }
            return s;
        }

        static void Numero(List<Tok> s, int a, int b)
        {
            if (b - a == 1 && s[a].Tipo == K.Num) s[a] = new(K.Str, s[a].Txt);
            else if (b - a == 2 && Es(s, a, b, "-") && s[a + 1].Tipo == K.Num) { s[a] = new(K.Str, "-" + s[a + 1].Txt); s[a + 1] = new(K.Op, ""); }
        }

        static string Valor(List<Tok> t, int a, int b, Ctx c)
        {
            int x = a, y = b;
            while (y - x > 2 && Es(t, x, y, "(") && Cierre(t, x) == y - 1) { x++; y--; }
            if (y - x == 1 && t[x].Tipo == K.Num) return Literal(t[x].Txt);
            if (y - x == 2 && Es(t, x, y, "-") && t[x + 1].Tipo == K.Num) return Literal("-" + t[x + 1].Txt);
            return Expr(t, a, b, c);
        }

        // exec [@r =] dbo.p @a, 'x', @b = 1  ->  call p(..., "@b" => '1')
        static string Exec(List<Tok> t, int a, int e, Ctx c)
        {
            int k = a + 1;
            if (k + 1 < e && t[k].Tipo == K.Var && Es(t, k + 1, e, "=")) k += 2;
            string n = Objeto(t, ref k, e); var r = new List<string>();
            foreach (var (x, y0) in Argumentos(t, k, e))
            {
                // OUTPUT is dropped, and Rutina declares every parameter as input, so output
                // parameters never give a value back as they do in SQL Server.
                int y = y0; if (y > x + 1 && Low(t[y - 1]) is "output" or "out") y--;
                if (y - x > 2 && t[x].Tipo == K.Var && Es(t, x + 1, y, "=")) r.Add(Comillas(t[x].Txt.ToLowerInvariant()) + " => " + Valor(t, x + 2, y, c));
                else r.Add(Valor(t, x, y, c));
            }
            return "call " + n + "(" + string.Join(", ", r) + ")";
        }

        // [server.][db.][dbo.]name -> name
        static string Objeto(List<Tok> t, ref int k, int e)
        {
            while (k + 1 < e && Es(t, k + 1, e, ".")) for (k += 2; Es(t, k, e, "."); k++) { }
            var n = t[k++]; Aprender(n.Txt);
            return Nombre(n);
        }

        static string Tabla(List<Tok> t, int i, int e, Ctx c)
        {
            // A #name becomes a quoted ordinary table, shared by every session and kept after this
            // one ends, unlike a SQL Server temporary table, which is private to its session and
            // dropped with it.
            string nombre = Objeto(t, ref i, e); var defs = new List<string>();
            foreach (var (x, y) in Argumentos(t, i + 1, Math.Min(Cierre(t, i), e)))
            {
                var otros = new List<Tok>(); string extra = "";
                if (Low(t[x]) is "constraint" or "primary" or "foreign" or "unique" or "check")
                {
                    for (int j = x; j < y; j++) if (!(Low(t[j]) is "clustered" or "nonclustered" or "asc" or "desc")) otros.Add(t[j]);
                    defs.Add(Expr(otros, 0, otros.Count, c)); continue;
                }
                Aprender(t[x].Txt);
                int f = x + 2; if (Es(t, f, y, "(")) f = Cierre(t, f) + 1;
                string tipo = TipoPg(t, x + 1, f);
                if (tipo.StartsWith("varchar") || tipo.StartsWith("char") || tipo == "text") tipo += " collate tsql_ci";
                for (int j = f; j < y; j++)
                {
                    string w = Low(t[j]);
                    // A seed and increment given to IDENTITY are skipped, so numbering always
                    // starts at 1 and steps by 1.
                    if (w == "identity") { extra += " generated by default as identity"; if (Es(t, j + 1, y, "(")) j = Cierre(t, j + 1); }
                    else if (w == "default") { int g = Es(t, j + 1, y, "(") ? Cierre(t, j + 1) + 1 : j + 2; extra += " default " + Valor(t, j + 1, g, c); j = g - 1; }
                    else if (w == "constraint" && j + 2 < y && Low(t[j + 2]) == "default") j++;
                    else otros.Add(t[j]);
                }
                defs.Add((Nombre(t[x]) + " " + tipo + extra + " " + Expr(otros, 0, otros.Count, c)).TrimEnd());
            }
            return "create table " + nombre + " (" + string.Join(", ", defs) + ")";
        }

        static string Vista(List<Tok> t, int i, int b, Ctx c, bool reemplazar)
        {
            string n = Objeto(t, ref i, b), cols = "";
            if (Es(t, i, b, "(")) { int f = Cierre(t, i); cols = " " + Expr(t, i, f + 1, c); i = f + 1; }
            while (i < b && Low(t[i]) != "as") i++;
            return (reemplazar ? "create or replace view " : "create view ") + n + cols + " as " + Expr(t, i + 1, b, c);
        }

        // CREATE PROCEDURE/FUNCTION -> PL/pgSQL. Parameters keep their @ in the name ("@cod"), so they never clash with columns,
        // take broad types (as SQL Server converts arguments) and all have a default, so named calls may leave some out.
        static string Rutina(List<Tok> t, int k, int b)
        {
            bool fn = Low(t[k]) == "function"; k++;
            string n = Objeto(t, ref k, b); var c = new Ctx { Pl = true, Rutina = true, Funcion = fn };
            bool par = Es(t, k, b, "("); int f = par ? Cierre(t, k) : k;
            if (par) k++;
            else while (f < b && !(Low(t[f]) is "as" or "with" && t[f - 1].Tipo != K.Var)) f = Es(t, f, b, "(") ? Cierre(t, f) + 1 : f + 1;
            var ps = new List<string>();
            foreach (var (x, y0) in Argumentos(t, k, Math.Min(f, b)))
            {
                int y = y0; while (y > x + 1 && Low(t[y - 1]) is "output" or "out" or "readonly") y--;
                int q = x + 1; if (Low(t[q]) == "as") q++;
                int d = q; while (d < y && !Es(t, d, y, "=")) d++;
                // Because of the broad types, an argument is never rounded or cut to the declared
                // scale or length, as SQL Server would do. A parameter with no default in the
                // T-SQL gets null instead of the error SQL Server raises for a missing argument.
                ps.Add(Comillas(t[x].Txt.ToLowerInvariant()) + " " + TipoPg(t, q, d, true) + " default " + (d < y ? Valor(t, d + 1, y, c) : "null"));
            }
            int i = par ? f + 1 : f; string ret = "";
            if (fn && i < b && Low(t[i]) == "returns") { int g = i + 2; if (Es(t, g, b, "(")) g = Cierre(t, g) + 1; ret = TipoPg(t, i + 1, g); i = g; }
            while (i < b && Low(t[i]) != "as") i++;
            var o = new StringBuilder();
            for (i++; i < b; i++) Bloque(t, ref i, b, c, o, false);
            string cuerpo = "$cuerpo$\ndeclare\n" + c.Decl + "begin\n" + o + "end\n$cuerpo$";
            return fn ? $"create or replace function {n}({string.Join(", ", ps)}) returns {ret} language plpgsql stable as {cuerpo}"
                      : $"create or replace procedure {n}({string.Join(", ", ps)}) language plpgsql as {cuerpo}";
        }

        static string TipoPg(List<Tok> t, int a, int b, bool amplio = false, int largo = 1)
        {
            string n = Low(t[a]); var ar = Es(t, a + 1, b, "(") ? Argumentos(t, a + 2, b - 1).Select(z => t[z.Item1].Txt.ToLowerInvariant()).ToList() : new();
            string p = ar.Count > 0 ? ar[0] : null, s = ar.Count > 1 ? ar[1] : "0";
            // A varchar or nvarchar with no length stays unbounded. SQL Server reads it as length
            // 1 in a declaration and 30 in CAST or CONVERT, cutting longer values.
            string r = n switch
            {
                "int" or "integer" => "integer", "smallint" or "tinyint" => "smallint", "bigint" => "bigint", "bit" => "boolean",
                "decimal" or "numeric" => $"numeric({p ?? "18"},{s})", "money" => "numeric(19,4)", "smallmoney" => "numeric(10,4)",
                "float" => "double precision", "real" => "real",
                "varchar" or "nvarchar" or "sysname" => p == null || p == "max" ? "varchar" : $"varchar({p})",
                "char" or "nchar" => $"char({p ?? largo.ToString()})", "text" or "ntext" => "text",
                "datetime" => "timestamp(3)", "smalldatetime" => "timestamp(0)", "datetime2" => "timestamp", "date" => "date", "time" => "time",
                "image" or "varbinary" or "binary" => "bytea", "uniqueidentifier" => "uuid", _ => n,
            };
            if (!amplio) return r;
            return r.StartsWith("numeric") || r is "integer" or "smallint" or "bigint" or "double precision" or "real" ? "numeric"
                : r.StartsWith("varchar") || r.StartsWith("char") || r == "text" ? "varchar" : r.StartsWith("timestamp") ? "timestamp" : r;
        }

        // The top-level select list: an expression without a name stays nameless, as SQL Server reports it.
        static List<Tok> Alias(List<Tok> s)
        {
            int i = 1, n = s.Count;
            while (i < n && Low(s[i]) is "distinct" or "all") i++;
            if (i + 1 < n && Low(s[i]) == "top") { i = Es(s, i + 1, n, "(") ? Cierre(s, i + 1) + 1 : i + 2; if (i < n && Low(s[i]) == "percent") i++; }
            int f = i;
            while (f < n && !(Low(s[f]) is "from" or "into" or "where" or "group" or "order" or "union" or "having")) f = Es(s, f, n, "(") ? Cierre(s, f) + 1 : f + 1;
            f = Math.Min(f, n);
            var r = s.GetRange(0, Math.Min(i, n)); bool primero = true;
            foreach (var (a, b) in Argumentos(s, i, f))
            {
                if (!primero) r.Add(new(K.Op, ","));
                primero = false;
                r.AddRange(s.GetRange(a, b - a));
                if (!ConNombre(s, a, b)) { r.Add(new(K.Id, "as")); r.Add(new(K.QId, "?column?")); }
            }
            r.AddRange(s.GetRange(f, n - f));
            return r;
        }

        static bool ConNombre(List<Tok> s, int a, int b)
        {
            bool cadena = true;
            for (int j = a; j < b; j++)
                if ((j - a) % 2 == 1 ? !Es(s, j, b, ".") : !(s[j].Tipo == K.QId || s[j].Tipo == K.Id && Low(s[j]) != "null" || s[j].Txt == "*")) cadena = false;
            if (cadena && (b - a) % 2 == 1) return true;
            if (b - a < 2) return false;
            Tok u = s[b - 1], v = s[b - 2];
            if (Low(v) == "as") return true;
            return (u.Tipo == K.QId || u.Tipo == K.Id && !Claves.Contains(Low(u))) && (v.Txt == ")" || v.Tipo == K.QId || v.Tipo == K.Id && !Claves.Contains(Low(v)));
        }

        static string Expr(List<Tok> t, int a, int b, Ctx c)
        {
            var p = new List<string>(); string limite = null;
            for (int i = a; i < b;)
            {
                var k = t[i]; string w = Low(k), ult = p.Count > 0 ? p[^1] : "";
                i++;
                if (k.Tipo == K.Op && k.Txt == "(") { int j = Math.Min(Cierre(t, i - 1), b); p.Add("(" + Expr(t, i, j, c) + ")"); i = j + 1; }
                else if (k.Tipo == K.Op) p.Add(k.Txt == "!<" ? ">=" : k.Txt == "!>" ? "<=" : k.Txt);
                else if (k.Tipo == K.Num) p.Add(k.Txt.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? $"'\\x{k.Txt[2..]}'::bytea" : k.Txt);
                else if (k.Tipo == K.Var) p.Add(Variable(k.Txt, c));
                else if (ult == "constraint") p.Add(Comillas(k.Txt));
                else if (ult == "as") { Aprender(k.Txt); p.Add(Nombre(k.Tipo == K.Str ? k with { Tipo = K.QId } : k)); }
                else if (k.Tipo == K.Str) p.Add(Literal(k.Txt));
                else if (k.Txt.Equals("dbo", StringComparison.OrdinalIgnoreCase) && Es(t, i, b, ".")) i++;
                else if (w is "clustered" or "nonclustered") { }
                else if (w == "top" && ult is "select" or "distinct" or "all" && i < b)
                {
                    int j = Es(t, i, b, "(") ? Math.Min(Cierre(t, i), b) : i;
                    limite = j > i ? Expr(t, i + 1, j, c) : Expr(t, i, i + 1, c);
                    i = j + 1;
                    // PERCENT is skipped, so TOP n PERCENT returns n rows rather than n percent of
                    // them.
                    if (i < b && Low(t[i]) == "percent") i++;
                }
                else if (w == "like")
                {
                    bool no = ult == "not"; if (no) p.RemoveAt(p.Count - 1);
                    int s = p.Count - 1; while (s >= 2 && p[s - 1] == ".") s -= 2;
                    s = Math.Max(s, 0);
                    string op = Unir(p.GetRange(s, p.Count - s)); p.RemoveRange(s, p.Count - s);
                    // ILIKE gives [..] and [^..] no meaning, while SQL Server's LIKE reads them as
                    // character sets, so such patterns here match only literal brackets.
                    p.Add($"tsql_texto({op}) collate \"default\" " + (no ? "not ilike" : "ilike"));
                }
                else if (w == "order" && i < b && Low(t[i]) == "by")
                {
                    // SQL Server sorts NULL below every value.
                    p.Add("order by " + string.Join(", ", Argumentos(t, i + 1, b).Select(z =>
                        Expr(t, z.Item1, z.Item2, c) + (Low(t[z.Item2 - 1]) == "desc" ? " nulls last" : " nulls first"))));
                    i = b;
                }
                else if (w == "information_schema" && Es(t, i, b, ".") && i + 1 < b && Low(t[i + 1]) == "columns") { p.Add(Columnas); i += 2; }
                else if (w == "current_timestamp") p.Add("localtimestamp(3)");
                else if (w == "system_user") p.Add(Usuario);
                else if (w != "" && Es(t, i, b, "(") && !Claves.Contains(w) && ult != "into")
                {
                    int j = Math.Min(Cierre(t, i), b); p.Add(Funcion(w, k, t, i + 1, j, c, Es(t, i - 2, b, "."))); i = j + 1;
                }
                else p.Add(Nombre(k));
            }
            if (limite != null) p.Add("limit " + limite);
            return Unir(p);
        }

        static string Unir(List<string> p)
        {
            var sb = new StringBuilder(); string ant = "";
            foreach (var x in p)
            {
                if (x == "") continue;
                if (sb.Length > 0 && x != "." && x != "," && ant != ".") sb.Append(' ');
                sb.Append(x); ant = x;
            }
            return sb.ToString();
        }

        static string Funcion(string w, Tok k, List<Tok> t, int a, int b, Ctx c, bool udf)
        {
            var ar = Argumentos(t, a, b);
            string A(int n) => n < ar.Count ? Expr(t, ar[n].Item1, ar[n].Item2, c) : "null";
            string U(int n) => n < ar.Count ? t[ar[n].Item1].Txt.ToLowerInvariant() : "";
            switch (w)
            {
                case "isnull": return $"coalesce({A(0)}, {Valor(t, ar[1].Item1, ar[1].Item2, c)})";
                case "getdate": case "sysdatetime": return "localtimestamp(3)";
                case "suser_sname": case "suser_name": case "user_name": return Usuario;
                case "len": return $"length(rtrim(cast({A(0)} as text)))";
                case "charindex": return $"strpos(cast({A(1)} as text) collate \"default\", {A(0)})";
                case "replace": return $"replace(cast({A(0)} as text) collate \"default\", {A(1)}, {A(2)})";
                case "replicate": return $"repeat({A(0)}, {A(1)})";
                case "space": return $"repeat(' ', {A(0)})";
                case "ceiling": return $"ceil({A(0)})";
                case "round": return $"round(cast({A(0)} as numeric), {A(1)})";
                case "char": return $"chr({A(0)})";
                case "iif": return $"case when {A(0)} then {A(1)} else {A(2)} end";
                // lastval() gives the session's last sequence value from any scope or table, and
                // it fails when the session has drawn none. SCOPE_IDENTITY keeps to the current
                // scope and gives NULL in that case.
                case "scope_identity": return "lastval()";
                case "year": case "month": case "day": return Parte(w, A(0));
                case "datepart": return Parte(U(0), A(1));
                case "dateadd":
                    string u = Unidad(U(0));
                    return $"(cast({A(2)} as timestamp) + ({A(1)}) * interval '{(u == "quarter" ? "3 month" : u == "week" ? "7 day" : "1 " + u)}')";
                case "convert": return Convertir(t, ar[0].Item1, ar[0].Item2, A(1), ar.Count > 2 ? t[ar[2].Item1].Txt : null);
                case "cast":
                    int s = ar[0].Item1, e = ar[0].Item2, j = s;
                    while (j < e && Low(t[j]) != "as") j = Es(t, j, e, "(") ? Cierre(t, j) + 1 : j + 1;
                    return Convertir(t, j + 1, e, Expr(t, s, j, c), null);
            }
            if (w == "count") return "cast(count(" + Expr(t, a, b, c) + ") as integer)";
            if (a < b && Low(t[a]) == "select") return Nombre(k) + "(" + Expr(t, a, b, c) + ")";
            return Nombre(k) + "(" + string.Join(", ", ar.Select(z => udf ? Valor(t, z.Item1, z.Item2, c) : Expr(t, z.Item1, z.Item2, c))) + ")";
        }

        static string Unidad(string u) => u switch
        {
            "year" or "yy" or "yyyy" => "year", "quarter" or "qq" or "q" => "quarter", "month" or "mm" or "m" => "month",
            "dayofyear" or "dy" or "y" => "doy", "day" or "dd" or "d" => "day", "week" or "wk" or "ww" => "week", "weekday" or "dw" => "dow",
            "hour" or "hh" => "hour", "minute" or "mi" or "n" => "minute", "second" or "ss" or "s" => "second", _ => u,
        };

        static string Parte(string u, string x)
        {
            string p = Unidad(u), r = $"cast(date_part('{p}', cast({x} as timestamp)) as integer)";
            return p == "dow" ? $"({r} + 1)" : r;
        }

        // convert(tipo, x[, estilo]) and cast(x as tipo) as SQL Server does them: int truncates, char(n) pads, dates take a style.
        static string Convertir(List<Tok> t, int a, int b, string x, string estilo)
        {
            string tipo = TipoPg(t, a, b, false, 30);
            // Going through numeric turns a string such as '1.5' into 1, where SQL Server rejects
            // converting that string to int.
            if (tipo is "integer" or "smallint" or "bigint") return $"cast(trunc(cast({x} as numeric)) as {tipo})";
            if (tipo == "boolean") return $"cast(cast({x} as text) as boolean)";
            if (!(tipo.StartsWith("varchar") || tipo.StartsWith("char") || tipo == "text")) return $"cast({x} as {tipo})";
            string f = estilo switch
            {
                "101" => "MM/DD/YYYY", "103" => "DD/MM/YYYY", "104" => "DD.MM.YYYY", "105" => "DD-MM-YYYY", "108" => "HH24:MI:SS",
                "112" => "YYYYMMDD", "120" => "YYYY-MM-DD HH24:MI:SS", "121" => "YYYY-MM-DD HH24:MI:SS.MS", "23" => "YYYY-MM-DD", _ => null,
            };
            return $"cast({(f == null ? $"tsql_texto({x})" : $"to_char(cast({x} as timestamp), '{f}')")} as {tipo})";
        }
    }
}
