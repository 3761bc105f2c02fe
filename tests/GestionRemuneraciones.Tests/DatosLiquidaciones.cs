/*
 * Seeds a static set of finished payroll data for the reporting tests. Insertar first deletes
 * everything in the 601-699 range, plus the listed haber codes and the June 2023 UF value, so it
 * can run again without duplicating rows. It then inserts the catalogs, two companies with three
 * workplaces and six employees. It also inserts the liquidaciones parsed from compact text lines,
 * one finiquito, a movement, a note and an attribute. All writes go through PruebaBD.Ejecutar.
 */
using System.Linq;

namespace GestionRemuneraciones.Tests
{
    // Liquidaciones de junio 2023 (y una de mayo) como las deja un proceso de remuneraciones ajeno al programa:
    // empresas 601 ('SIETE A UNO') y 602 ('SIETE A DOS'), empleados 601-606 (602 y 606 reservados).
    public static class DatosLiquidaciones
    {
        // cod_empleado corr mes agno sueldo_base dias cargas gratificacion renta_imponible renta_tributaria liquido | cod_haber=valor ...
        static readonly string[] liquidaciones = {
            "601 1 5 2023 500000 30 2 N 500000 407800 407800 | 1000=500000 3000=-57200 3200=-35000",
            "601 2 6 2023 500000 28 2 N 700000 556290 488290 | 1000=500000 1300=40000 5000=135000 1500=25000 1200=30000 3500=20000 1600=15000 4400=10000"
                + " 3000=-80080 3100=-10430 3150=-10000 3200=-49000 3400=-4200 2000=-8000 3600=-5000 6000=-100000 7000=-20000",
            "602 1 6 2023 1234567 30 0 N 1234567 941529 891529 | 1000=1234567 3000=-141234 3100=-18395 3200=-126002 3400=-7407 2000=-50000",
            "603 1 6 2023 400000 15 0 N 400000 326240 326240 | 1000=400000 3000=-45760 3200=-28000",
            "604 1 6 2023 300000 30 0 N 300000 244680 244680 | 1000=300000 3000=-34320 3200=-21000",
            "604 2 6 2023 300000 30 0 S 100000 81560 81560 | 5000=100000 3000=-11440 3200=-7000",
            "605 1 6 2023 350000 30 0 N 350000 285460 285460 | 1000=350000 3000=-40040 3200=-24500",
            "606 1 6 2023 450000 30 0 N 450000 367020 367020 | 1000=450000 3000=-51480 3200=-31500" };

        /// <summary>
        /// Each entry is code, type (H or D), imponible flag and name at fixed offsets. For
        /// example, "1200 H N MOVILIZACION" gives 1200, H, N and MOVILIZACION. Codes must stay four
        /// digits for the substrings to line up.
        /// </summary>
        static readonly string[] haberes = { "1000 H S SUELDO BASE", "1200 H N MOVILIZACION", "1300 H S HORAS EXTRAS", "1500 H S BONO PRODUCCION",
            "1600 H N COLACION", "3500 H N ASIGNACION FAMILIAR", "4400 H N AGUINALDO", "5000 H S GRATIFICACION", "2000 D N IMPUESTO UNICO",
            "3000 D N COTIZACION AFP", "3100 D N SEGURO INVALIDEZ", "3150 D N CUENTA AHORRO AFP", "3200 D N SALUD", "3400 D N SEGURO CESANTIA",
            "3600 D N CUOTA SINDICAL", "6000 D N ANTICIPO", "7000 D N PRESTAMO" };

        public static void Insertar()
        {
            // Detail and dependent tables are cleared before liquidacion and person, and
            // lugar_trabajo before empresa.
            foreach (string t in new[] { "detalle_liquidacion", "detalle_finiquito", "finiquito", "liquidacion", "movimiento", "notas", "atributos", "person" })
                PruebaBD.Ejecutar("delete from " + t + " where cod_empleado between 601 and 699");
            PruebaBD.Ejecutar("delete from lugar_trabajo where codigo_lugar_trabajo between 601 and 699");
            PruebaBD.Ejecutar("delete from empresa where cod_empresa between 601 and 699");
            foreach (string t in new[] { "comuna", "region", "ciudad", "afp", "salud", "banco", "cargo", "jornada" })
                PruebaBD.Ejecutar("delete from " + t + " where cod_" + t + " between 601 and 699");
            // The haber codes lie outside 601-699, so they are deleted by explicit list instead of
            // by range.
            PruebaBD.Ejecutar("delete from haber_descto where cod_haber in (" + string.Join(",", haberes.Select(h => h.Substring(0, 4))) + ")");
            PruebaBD.Ejecutar("delete from moneda where agno=2023 and mes=6 and moneda='UF'");

            foreach (string h in haberes)
                PruebaBD.Ejecutar("insert into haber_descto (cod_haber, descripcion, vigencia, tipo, imponible, tributable, interno) values (@p0, @p1, 'S', @p2, @p3, @p3, 'N')",
                    int.Parse(h.Substring(0, 4)), h.Substring(9), h.Substring(5, 1), h.Substring(7, 1));
            PruebaBD.Ejecutar("insert into moneda (agno, mes, moneda, valor) values (2023, 6, 'UF', 36000.50)");
            PruebaBD.Ejecutar("insert into region (cod_region, region) values (601, 'REGION SIETE'), (602, 'REGION OCHO')");
            PruebaBD.Ejecutar("insert into comuna (cod_comuna, comuna, codigo_region) values (601, 'COMUNA UNO', 601), (602, 'COMUNA DOS', 601), (603, 'COMUNA TRES', 602)");
            PruebaBD.Ejecutar("insert into ciudad (cod_ciudad, ciudad) values (601, 'CIUDAD SIETE')");
            PruebaBD.Ejecutar("insert into afp (cod_afp, nombre, base, comision, seguro, base_jubilado, comision_jubilado, seguro_jubilado, vigente) values (601, 'AFP SIETE', 10, 1.44, 1.49, 0, 1.44, 0, 1)");
            PruebaBD.Ejecutar("insert into salud (cod_salud, nombre, vigente) values (601, 'FONASA', 1), (602, 'ISAPRE SIETE', 1)");
            PruebaBD.Ejecutar("insert into banco (cod_banco, descripcion, vigente) values (601, 'BANCO SIETE', 1)");
            PruebaBD.Ejecutar("insert into cargo (cod_cargo, cargo) values (601, 'CAJERO')");
            PruebaBD.Ejecutar("insert into jornada (cod_jornada, descripcion) values (601, 'COMPLETA')");
            PruebaBD.Ejecutar("insert into empresa (cod_empresa, razon_social, nombre_fantasia, rut_empresa, dv_empresa) values (601, 'SIETE A UNO LTDA', 'SIETE A UNO', 76123456, '7'), (602, 'SIETE A DOS SA', 'SIETE A DOS', 77654321, 'K')");
            // Only workplace 601 has RBD values; 602 and 603 leave them null.
            PruebaBD.Ejecutar("insert into lugar_trabajo (codigo_lugar_trabajo, cod_empresa, descripcion, direccion, cod_comuna, cod_ciudad, dv_rbd, codigo_rbd) values "
                + "(601, 601, 'CASA MATRIZ', 'AVENIDA UNO 100', 601, 601, '5', '12345'), (602, 601, 'SUCURSAL', 'CALLE DOS 200', 602, 601, null, null), (603, 602, 'PLANTA', 'CAMINO TRES 300', 603, 601, null, null)");

            // The arguments after the names are workplace, health code, agreed health amount,
            // reservado, termination date, supervisor, family allowance flag and number of
            // dependents. Employee 602 has a UF agreement with the ISAPRE, and 603 ends mid-month
            // with 15 days worked. Employee 604 has a far-future end date, 605 alone is paid by
            // cheque and has no second surname, and 601 and 604 are supervisors' subordinates of
            // none.
            Persona(601, 601, 12345678, "5", "PEREZ", "SOTO", "JUAN", "ANDRES", 601, 601, 0, "N", null, null, "S", 2);
            Persona(602, 601, 9876543, "2", "ALVAREZ", "DIAZ", "MARIA", null, 601, 602, 3.5m, "S", null, 601, "N", 0);
            Persona(603, 601, 11111111, "1", "GOMEZ", "ROJAS", "PEDRO", null, 602, 601, 0, "N", "15-06-2023", null, "N", 0);
            Persona(604, 601, 22222222, "2", "SILVA", "MORA", "ANA", "LUISA", 602, 601, 0, "N", "31-12-2099", 601, "N", 0);
            Persona(605, 602, 33333333, "3", "TAPIA", null, "LUIS", null, 603, 601, 0, "N", null, null, "N", 0, "CHEQUE");
            Persona(606, 602, 44444444, "4", "ROJAS", "VERA", "ELENA", null, 603, 601, 0, "S", null, null, "N", 0);

            // For 601 corr 2, the haberes add up to 775000 and the discounts to 286710, giving
            // 488290 as liquido. The imponible codes 1000, 1300, 1500 and 5000 sum to the 700000
            // renta_imponible.
            foreach (string l in liquidaciones)
            {
                // Empty entries are removed so that extra spaces between header fields cannot
                // shift the columns.
                string[] c = l.Split('|')[0].Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                PruebaBD.Ejecutar("insert into liquidacion (cod_empleado, corr_liquidacion, mes, agno, sueldo_base, dias_trabajados, cargas_familiares, gratificacion, renta_imponible, renta_tributaria, liquido) "
                    + "values (" + string.Join(",", c.Select((v, i) => i == 7 ? "'" + v + "'" : v)) + ")");
                Detalle("detalle_liquidacion", c[0], c[1], l.Split('|')[1]);
            }
            // The finiquito takes corr 3, after 601's May (1) and June (2) liquidaciones. The
            // haberes are 40333 and the discounts 18068, which gives 22265.
            PruebaBD.Ejecutar("insert into finiquito (cod_empleado, corr_liquidacion, mes, agno, recontratacion, dias_trabajados, liquido) values (601, 3, 6, 2023, 'S', 2, 22265)");
            Detalle("detalle_finiquito", "601", "3", "1000=33333 1500=5000 1600=2000 3000=-4385 3200=-2683 3600=-1000 6000=-10000");
            // Two days of movement, matching the note about a two-day leave.
            PruebaBD.Ejecutar("insert into movimiento (cod_empleado, agno, mes, codigo_movimiento, fecha_inicio, fecha_fin) values (601, 2023, 6, 3, '13-06-2023', '14-06-2023')");
            PruebaBD.Ejecutar("insert into notas (cod_empleado, agno, mes, nota) values (601, 2023, 6, 'LICENCIA DE DOS DIAS')");
            PruebaBD.Ejecutar("insert into atributos (cod_empleado, cod_haber, valor) values (601, 1200, 30000)");
        }

        static void Persona(int cod, int empresa, int rut, string dv, string paterno, string materno, string nombre1, string nombre2, int lugar, int salud,
            decimal pactado, string reservado, string termino, int? supervisor, string asignacion, int cargas, string formaPago = "TARJETA")
        {
            // The address is built as CALLE plus surname plus code. The card number is 10000000000
            // plus the code, a long beyond int range; employee 601 gets 10000000601. Everything
            // else is fixed and shared by all six employees.
            PruebaBD.Ejecutar("insert into person (cod_empleado, cod_empresa, rut, dv, apellido_paterno, apellido_materno, nombre1, nombre2, fecha_nacimiento, fecha_ingreso, "
                + "fecha_termino, estado_civil, direccion, codigo_comuna, codigo_ciudad, fono1, nacionalidad, tipo_contrato, cod_cargo, codigo_lugar_trabajo, sueldo_base, "
                + "cod_afp, ahorro_afp, cod_salud, pactado_salud, moneda_pactado_salud, cod_jornada, seguro_de_cesantia, forma_pago, tarjeta_bancaria, cod_banco, reservado, "
                + "supervisor, jubilado, jubilado_impone, asig_familiar, cargas_familiares, numero_licitacion) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, '20-01-1980', "
                + "'01-03-2015', @p8, 'C', @p9, 601, 601, '221234567', 'CHILENA', 'I', 601, @p10, 500000, 601, 10000, @p11, @p12, 'UF', 601, 'S', @p13, @p14, 601, @p15, "
                + "@p16, 'N', 'N', @p17, @p18, 'LIC-1')",
                cod, empresa, rut, dv, paterno, materno, nombre1, nombre2, termino, "CALLE " + paterno + " " + cod, lugar, salud, pactado, formaPago,
                10000000000L + cod, reservado, supervisor, asignacion, cargas);
        }

        static void Detalle(string tabla, string empleado, string corr, string lineas)
        {
            // Each "code=value" pair becomes a row by swapping '=' for ','. For example,
            // "3000=-4385" for 601 corr 3 becomes (601,3,3000,-4385). All pairs go in one
            // multi-row insert, and they must be separated by single spaces.
            PruebaBD.Ejecutar("insert into " + tabla + " (cod_empleado, corr_liquidacion, cod_haber, valor) values "
                + string.Join(", ", lineas.Trim().Split(' ').Select(p => "(" + empleado + "," + corr + "," + p.Replace('=', ',') + ")")));
        }
    }
}
