// Stand-in for SQL Server for GestionRemuneraciones: TDS 7.4 packets, tokens and parameter values.
using System.Buffers.Binary;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    // Packets: a request is the payload of its packets up to the one marked end of message.
    class CanalTds
    {
        readonly Stream flujo;
        public int TamanoPaquete = 4096;

        public CanalTds(Stream flujo) { this.flujo = flujo; }

        public (byte tipo, byte estado, byte[] datos)? Leer()
        {
            var datos = new MemoryStream();
            var cabecera = new byte[8];
            byte tipo = 0, estado = 0;
            for (bool primero = true; ; primero = false)
            {
                if (!LeerExacto(cabecera)) return null;
                var cuerpo = new byte[(cabecera[2] << 8 | cabecera[3]) - 8];
                if (!LeerExacto(cuerpo)) return null;
                if (primero) { tipo = cabecera[0]; estado = cabecera[1]; }
                datos.Write(cuerpo);
                if ((cabecera[1] & 1) != 0) return (tipo, estado, datos.ToArray());
            }
        }

        bool LeerExacto(byte[] b)
        {
            try { flujo.ReadExactly(b); return true; }
            catch (EndOfStreamException) { return false; }
        }

        public void Enviar(byte[] datos, byte tipo = 4)
        {
            int pos = 0, max = TamanoPaquete - 8;
            byte id = 1;
            do
            {
                int n = Math.Min(max, datos.Length - pos);
                var p = new byte[n + 8];
                p[0] = tipo;
                p[1] = (byte)(pos + n >= datos.Length ? 1 : 0);
                p[2] = (byte)((n + 8) >> 8);
                p[3] = (byte)(n + 8);
                p[6] = id++;
                Array.Copy(datos, pos, p, 8, n);
                flujo.Write(p);
                pos += n;
            } while (pos < datos.Length);
            flujo.Flush();
        }
    }

    class Lector
    {
        readonly byte[] b;
        public int Pos;
        public static readonly Encoding Ansi;

        static Lector()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            Ansi = Encoding.GetEncoding(1252);
        }

        public Lector(byte[] b, int pos = 0) { this.b = b; Pos = pos; }
        public bool Fin => Pos >= b.Length;
        public byte U8() => b[Pos++];
        public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(Pos)); Pos += 2; return v; }
        public int I32() { var v = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(Pos)); Pos += 4; return v; }
        public ulong U64() { var v = BinaryPrimitives.ReadUInt64LittleEndian(b.AsSpan(Pos)); Pos += 8; return v; }
        public byte[] Bytes(int n) { var v = b.AsSpan(Pos, n).ToArray(); Pos += n; return v; }
        public string Ucs2(int caracteres) => Encoding.Unicode.GetString(Bytes(caracteres * 2));
        public string BVarchar() => Ucs2(U8());
        public void SaltarCabeceras() => Pos += BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(Pos));

        // A string field of LOGIN7: offset and length (in characters) at 'donde'.
        public string Campo(int donde) =>
            Encoding.Unicode.GetString(b, BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(donde)), 2 * BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(donde + 2)));

        public static string Clave(byte[] b)
        {
            var c = b.Select(x => (byte)(((x ^ 0xA5) << 4 | (x ^ 0xA5) >> 4) & 0xFF)).ToArray();
            return Encoding.Unicode.GetString(c);
        }

        byte[] Plp()
        {
            ulong total = U64();
            if (total == ulong.MaxValue) return null;
            var m = new MemoryStream();
            for (int n; (n = I32()) != 0;) m.Write(Bytes(n));
            return m.ToArray();
        }

        // TYPE_INFO and value of an RPC parameter: null, string, decimal (as text), number, bool, DateTime, byte[], Guid.
        public object Valor()
        {
            byte t = U8();
            int n;
            switch (t)
            {
                case 0x1F: return null;
                case 0x30: return Fijo(t, 1);
                case 0x32: return Fijo(t, 1);
                case 0x34: return Fijo(t, 2);
                case 0x38: case 0x3A: case 0x3B: case 0x7A: return Fijo(t, 4);
                case 0x7F: case 0x3C: case 0x3D: case 0x3E: return Fijo(t, 8);
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                    U8();
                    n = U8();
                    return n == 0 ? null : Fijo(t, n);
                case 0x6A: case 0x6C:
                    {
                        U8(); U8();
                        int escala = U8();
                        n = U8();
                        if (n == 0) return null;
                        bool positivo = U8() == 1;
                        var digitos = new BigInteger(Bytes(n - 1), true).ToString().PadLeft(escala + 1, '0');
                        var texto = escala == 0 ? digitos : digitos[..^escala] + "." + digitos[^escala..];
                        return (positivo ? "" : "-") + texto;
                    }
                case 0x28:
                    return U8() == 0 ? null : Fecha();
                case 0x29: case 0x2A: case 0x2B:
                    {
                        int escala = U8();
                        n = U8();
                        if (n == 0) return null;
                        int largoHora = escala <= 2 ? 3 : escala <= 4 ? 4 : 5;
                        var h = Bytes(largoHora);
                        long unidades = 0;
                        for (int i = largoHora - 1; i >= 0; i--) unidades = unidades << 8 | h[i];
                        var hora = TimeSpan.FromTicks(unidades * (long)Math.Pow(10, 7 - escala));
                        if (t == 0x29) return hora;
                        // Literal writes a DateTime with milliseconds only, so a datetime2
                        // parameter loses the finer fraction read here, which SQL Server keeps.
                        var f = Fecha() + hora;
                        // The offset is added to the UTC time and then dropped, so a
                        // datetimeoffset parameter arrives as a plain DateTime, while SQL Server
                        // keeps the offset with the value.
                        if (t == 0x2B) f = f.AddMinutes((short)U16());
                        return f;
                    }
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                    {
                        int max = U16();
                        bool texto = t != 0xA5 && t != 0xAD;
                        if (texto) Pos += 5;
                        byte[] v;
                        if (max == 0xFFFF) v = Plp();
                        else { n = U16(); v = n == 0xFFFF ? null : Bytes(n); }
                        return v == null || !texto ? v : (t == 0xE7 || t == 0xEF ? Encoding.Unicode : Ansi).GetString(v);
                    }
                case 0x23: case 0x63: case 0x22:
                    {
                        I32();
                        if (t != 0x22) Pos += 5;
                        n = I32();
                        if (n == -1) return null;
                        var v = Bytes(n);
                        return t == 0x22 ? v : (t == 0x63 ? Encoding.Unicode : Ansi).GetString(v);
                    }
                default: throw new NotSupportedException("Tipo de parámetro TDS no soportado: 0x" + t.ToString("X2"));
            }
        }

        DateTime Fecha()
        {
            var d = Bytes(3);
            return DateTime.MinValue.AddDays(d[0] | d[1] << 8 | d[2] << 16);
        }

        object Fijo(byte t, int n)
        {
            var d = Bytes(n);
            var s = d.AsSpan();
            switch (t)
            {
                case 0x24: return new Guid(d);
                case 0x32: case 0x68: return d[0] != 0;
                case 0x3B: return (double)BinaryPrimitives.ReadSingleLittleEndian(s);
                case 0x3E: return BinaryPrimitives.ReadDoubleLittleEndian(s);
                case 0x6D: return n == 4 ? BinaryPrimitives.ReadSingleLittleEndian(s) : BinaryPrimitives.ReadDoubleLittleEndian(s);
                case 0x7A: return BinaryPrimitives.ReadInt32LittleEndian(s) / 10000m;
                case 0x3C: case 0x6E:
                    if (n == 4) return BinaryPrimitives.ReadInt32LittleEndian(s) / 10000m;
                    return ((long)BinaryPrimitives.ReadInt32LittleEndian(s) << 32 | BinaryPrimitives.ReadUInt32LittleEndian(s[4..])) / 10000m;
                case 0x3A: case 0x3D: case 0x6F:
                    var base1900 = new DateTime(1900, 1, 1);
                    if (n == 4) return base1900.AddDays(BinaryPrimitives.ReadUInt16LittleEndian(s)).AddMinutes(BinaryPrimitives.ReadUInt16LittleEndian(s[2..]));
                    return base1900.AddDays(BinaryPrimitives.ReadInt32LittleEndian(s)).AddMilliseconds(Math.Round(BinaryPrimitives.ReadUInt32LittleEndian(s[4..]) * 10 / 3.0));
                default:
                    return n switch { 1 => (long)d[0], 2 => BinaryPrimitives.ReadInt16LittleEndian(s), 4 => BinaryPrimitives.ReadInt32LittleEndian(s), _ => BinaryPrimitives.ReadInt64LittleEndian(s) };
            }
        }

        // The PostgreSQL literal for a parameter value, as the contract with the translator says.
        public static string Literal(object v) => v switch
        {
            null => "NULL",
            bool x => x ? "'1'" : "'0'",
            DateTime x => "'" + x.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'",
            byte[] x => "'\\x" + Convert.ToHexString(x) + "'",
            IFormattable x => "'" + x.ToString(null, CultureInfo.InvariantCulture) + "'",
            _ => "'" + v.ToString().Replace("'", "''") + "'",
        };
    }

    // Reply tokens, written in a buffer that CanalTds sends as packets.
    class Respuesta
    {
        public readonly MemoryStream M = new MemoryStream();
        readonly BinaryWriter w;
        int ultimoDone = -1;
        public static readonly byte[] Intercalacion = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public Respuesta() { w = new BinaryWriter(M, Encoding.Unicode); }

        public void U8(int v) => w.Write((byte)v);
        public void U16(int v) => w.Write((ushort)v);
        public void I32(int v) => w.Write(v);
        public void Bytes(byte[] v) => w.Write(v);
        public void BVarchar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsVarchar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        public void Done(byte token, int estado, int comando, long filas)
        {
            ultimoDone = (int)M.Position;
            U8(token); U16(estado); U16(comando); w.Write(filas);
        }

        // The last DONE of a reply does not announce more results.
        public byte[] Terminar()
        {
            if (ultimoDone < 0) Done(0xFD, 0, 0, 0);
            var b = M.ToArray();
            b[ultimoDone + 1] &= 0xFE;
            return b;
        }

        public bool ConError;

        public void Error(int numero, string mensaje, int clase = 16, int estado = 1)
        {
            ConError = true;
            var cuerpo = new Respuesta();
            cuerpo.I32(numero); cuerpo.U8(estado); cuerpo.U8(clase);
            cuerpo.UsVarchar(mensaje); cuerpo.BVarchar("SqlServerStandIn"); cuerpo.BVarchar(""); cuerpo.I32(1);
            U8(0xAA); U16((int)cuerpo.M.Length); Bytes(cuerpo.M.ToArray());
        }

        public void EnvChange(int tipo, byte[] nuevo, byte[] viejo)
        {
            U8(0xE3); U16(3 + nuevo.Length + viejo.Length);
            U8(tipo); U8(nuevo.Length); Bytes(nuevo); U8(viejo.Length); Bytes(viejo);
        }

        public void EnvChange(int tipo, string nuevo, string viejo)
        {
            U8(0xE3); U16(3 + 2 * (nuevo.Length + viejo.Length));
            U8(tipo); BVarchar(nuevo); BVarchar(viejo);
        }

        public void LoginAck()
        {
            const string programa = "SqlServerStandIn";
            U8(0xAD); U16(1 + 4 + 1 + 2 * programa.Length + 4);
            U8(1); Bytes(new byte[] { 0x74, 0, 0, 4 }); BVarchar(programa); Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        }
    }
}
