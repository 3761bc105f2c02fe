-- GestionRemuneraciones: esquema de la base de datos (T-SQL, SQL Server)

-- Tablas
CREATE TABLE dbo.rol (
    rol varchar(50) NOT NULL,
    nombre varchar(100) NULL,
    acceso_reservado char(1) NOT NULL DEFAULT ('N'),
    version varchar(20) NULL,
    CONSTRAINT PK_rol PRIMARY KEY (rol)
)
GO
CREATE TABLE dbo.registro (
    responsable varchar(50) NOT NULL,
    fecha datetime NOT NULL,
    seccion varchar(50) NOT NULL,
    accion varchar(20) NOT NULL,
    codigo varchar(50) NULL,
    valor_antiguo varchar(500) NULL,
    valor_nuevo varchar(500) NULL
)
GO
CREATE TABLE dbo.parametros (
    cod_parametro int NOT NULL,
    descripcion varchar(100) NOT NULL,
    valor_numerico decimal(18,4) NULL,
    valor_texto varchar(200) NULL,
    valor_fecha datetime NULL,
    valor_logico bit NULL,
    observacion varchar(200) NULL,
    CONSTRAINT PK_parametros PRIMARY KEY (cod_parametro)
)
GO
CREATE TABLE dbo.region (
    cod_region smallint NOT NULL,
    region varchar(60) NOT NULL,
    CONSTRAINT PK_region PRIMARY KEY (cod_region)
)
GO
CREATE TABLE dbo.comuna (
    cod_comuna smallint NOT NULL,
    comuna varchar(50) NOT NULL,
    codigo_region smallint NULL,
    CONSTRAINT PK_comuna PRIMARY KEY (cod_comuna)
)
GO
CREATE TABLE dbo.ciudad (
    cod_ciudad smallint NOT NULL,
    ciudad varchar(50) NOT NULL,
    CONSTRAINT PK_ciudad PRIMARY KEY (cod_ciudad)
)
GO
CREATE TABLE dbo.afp (
    cod_afp smallint NOT NULL,
    nombre varchar(50) NOT NULL,
    base decimal(5,2) NULL,
    comision decimal(5,2) NULL,
    seguro decimal(5,2) NULL,
    base_jubilado decimal(5,2) NULL,
    comision_jubilado decimal(5,2) NULL,
    seguro_jubilado decimal(5,2) NULL,
    vigente bit NULL,
    CONSTRAINT PK_afp PRIMARY KEY (cod_afp)
)
GO
CREATE TABLE dbo.salud (
    cod_salud smallint NOT NULL,
    nombre varchar(50) NOT NULL,
    abreviacion varchar(20) NULL,
    vigente bit NULL,
    CONSTRAINT PK_salud PRIMARY KEY (cod_salud)
)
GO
CREATE TABLE dbo.apv (
    codigo_apv smallint NOT NULL,
    cod_previred varchar(10) NULL,
    nombre varchar(50) NOT NULL,
    tipo varchar(30) NULL,
    vigente bit NULL,
    CONSTRAINT PK_apv PRIMARY KEY (codigo_apv)
)
GO
CREATE TABLE dbo.banco (
    cod_banco smallint NOT NULL,
    descripcion varchar(50) NOT NULL,
    vigente bit NULL,
    CONSTRAINT PK_banco PRIMARY KEY (cod_banco)
)
GO
CREATE TABLE dbo.cargo (
    cod_cargo smallint NOT NULL,
    cargo varchar(50) NOT NULL,
    CONSTRAINT PK_cargo PRIMARY KEY (cod_cargo)
)
GO
CREATE TABLE dbo.departamento (
    cod_departamento smallint NOT NULL,
    departamento varchar(50) NOT NULL,
    vigente bit NULL,
    CONSTRAINT PK_departamento PRIMARY KEY (cod_departamento)
)
GO
CREATE TABLE dbo.jornada (
    cod_jornada smallint NOT NULL,
    descripcion varchar(50) NOT NULL,
    CONSTRAINT PK_jornada PRIMARY KEY (cod_jornada)
)
GO
CREATE TABLE dbo.horario (
    cod_horario smallint NOT NULL,
    cod_jornada smallint NULL,
    descripcion varchar(50) NOT NULL,
    horario varchar(100) NULL,
    CONSTRAINT PK_horario PRIMARY KEY (cod_horario)
)
GO
CREATE TABLE dbo.asignacion_familiar (
    tramo smallint NOT NULL,
    desde int NOT NULL,
    hasta int NOT NULL,
    monto int NOT NULL,
    CONSTRAINT PK_asignacion_familiar PRIMARY KEY (tramo)
)
GO
CREATE TABLE dbo.estado_civil (
    cod_estado char(1) NOT NULL,
    descripcion varchar(20) NOT NULL,
    CONSTRAINT PK_estado_civil PRIMARY KEY (cod_estado)
)
GO
CREATE TABLE dbo.unidad_medida (
    unidad_medida varchar(20) NOT NULL,
    CONSTRAINT PK_unidad_medida PRIMARY KEY (unidad_medida)
)
GO
CREATE TABLE dbo.moneda (
    agno smallint NOT NULL,
    mes smallint NOT NULL,
    moneda varchar(10) NOT NULL,
    valor decimal(12,2) NOT NULL,
    CONSTRAINT PK_moneda PRIMARY KEY (agno, mes, moneda)
)
GO
CREATE TABLE dbo.impuesto (
    desde decimal(12,4) NOT NULL,
    hasta decimal(12,4) NOT NULL,
    tasa decimal(8,4) NOT NULL,
    rebaja decimal(12,4) NOT NULL,
    CONSTRAINT PK_impuesto PRIMARY KEY (desde, hasta)
)
GO
CREATE TABLE dbo.haber_descto (
    cod_haber smallint NOT NULL,
    descripcion varchar(50) NOT NULL,
    vigencia char(1) NULL,
    tipo char(1) NOT NULL,
    imponible char(1) NULL,
    tributable char(1) NULL,
    interno char(1) NULL,
    proporcional char(1) NULL,
    CONSTRAINT PK_haber_descto PRIMARY KEY (cod_haber)
)
GO
CREATE TABLE dbo.empresa (
    cod_empresa smallint NOT NULL,
    razon_social varchar(100) NOT NULL,
    nombre_fantasia varchar(100) NOT NULL,
    rut_empresa numeric(10,0) NOT NULL,
    dv_empresa varchar(1) NOT NULL,
    direccion varchar(100) NULL,
    rut_representante_legal numeric(10,0) NULL,
    dv_representante_legal varchar(1) NULL,
    nombre_representante_leg varchar(100) NULL,
    giro varchar(100) NULL,
    telefono1_emp varchar(20) NULL,
    telefono2_emp varchar(20) NULL,
    fax_empresa varchar(20) NULL,
    casilla varchar(20) NULL,
    cod_actividad_economica int NULL,
    logo image NULL,
    gratificacion_garantizada varchar(10) NULL,
    CONSTRAINT PK_empresa PRIMARY KEY (cod_empresa)
)
GO
CREATE TABLE dbo.lugar_trabajo (
    codigo_lugar_trabajo int NOT NULL,
    cod_empresa smallint NULL,
    descripcion varchar(50) NOT NULL,
    direccion varchar(50) NOT NULL,
    cod_comuna smallint NOT NULL,
    cod_ciudad smallint NOT NULL,
    dv_rbd varchar(1) NULL,
    escuela varchar(1) NULL,
    unidad_territorial int NULL,
    dependencia varchar(25) NULL,
    sector varchar(20) NULL,
    acceso varchar(10) NULL,
    codigo_rbd varchar(15) NULL,
    nivel_educacion varchar(35) NULL,
    CONSTRAINT PK_lugar_trabajo PRIMARY KEY (codigo_lugar_trabajo)
)
GO
CREATE TABLE dbo.raciones (
    codigo_lugar_trabajo int NOT NULL,
    programa varchar(6) NOT NULL,
    desayuno smallint NULL,
    almuerzo smallint NULL,
    la_once smallint NULL,
    cena smallint NULL,
    colacion smallint NULL,
    institucion varchar(20) NULL,
    estrato smallint NULL,
    fecha_ingreso smalldatetime NULL,
    bono_produccion varchar(1) NULL,
    CONSTRAINT PK_raciones PRIMARY KEY (codigo_lugar_trabajo, programa),
    CONSTRAINT FK_raciones_Lugar_trabajo FOREIGN KEY (codigo_lugar_trabajo) REFERENCES dbo.lugar_trabajo (codigo_lugar_trabajo)
)
GO
CREATE TABLE dbo.person (
    cod_empleado int NOT NULL,
    cod_empresa smallint NOT NULL,
    rut numeric(10,0) NOT NULL,
    dv varchar(1) NOT NULL,
    apellido_paterno varchar(30) NOT NULL,
    apellido_materno varchar(30) NULL,
    nombre1 varchar(30) NOT NULL,
    nombre2 varchar(30) NULL,
    sexo char(1) NULL,
    fecha_nacimiento datetime NULL,
    fecha_ingreso datetime NULL,
    fecha_termino datetime NULL,
    cod_departamento smallint NULL,
    estado_civil char(1) NULL,
    direccion varchar(100) NULL,
    codigo_comuna smallint NULL,
    codigo_ciudad smallint NULL,
    fono1 varchar(20) NULL,
    fono2 varchar(20) NULL,
    fono3 varchar(20) NULL,
    nacionalidad varchar(30) NULL,
    tipo_contrato char(1) NULL,
    cod_cargo smallint NULL,
    codigo_lugar_trabajo int NULL,
    sueldo_base int NULL,
    cod_afp smallint NULL,
    ahorro_afp decimal(12,4) NULL,
    moneda_ahorro_afp varchar(10) NULL,
    cod_salud smallint NULL,
    pactado_salud decimal(12,4) NULL,
    moneda_pactado_salud varchar(10) NULL,
    cod_jornada smallint NULL,
    seguro_de_cesantia char(1) NULL,
    forma_pago varchar(20) NULL,
    tarjeta_bancaria numeric(20,0) NULL,
    cod_banco smallint NULL,
    reservado char(1) NULL,
    supervisor int NULL,
    cod_apv smallint NULL,
    monto_apv decimal(12,4) NULL,
    moneda_apv varchar(10) NULL,
    forma_pago_apv smallint NULL,
    jubilado char(1) NULL,
    jubilado_impone char(1) NULL,
    asig_familiar char(1) NULL,
    cargas_familiares smallint NULL,
    tramo_asig_familiar smallint NULL,
    corr_liquidacion int NULL,
    fecha_contrato datetime NULL,
    cod_afc smallint NULL,
    fecha_afiliacion datetime NULL,
    cod_horario smallint NULL,
    numero_licitacion varchar(30) NULL,
    bloqueado bit NULL,
    observacion varchar(500) NULL,
    gratificacion_garantizada varchar(10) NULL,
    seguro_sobrevivencia char(1) NULL,
    CONSTRAINT PK_person PRIMARY KEY (cod_empleado),
    CONSTRAINT FK_person_empresa FOREIGN KEY (cod_empresa) REFERENCES dbo.empresa (cod_empresa),
    CONSTRAINT FK_Sueldos_Lugar_trabajo FOREIGN KEY (codigo_lugar_trabajo) REFERENCES dbo.lugar_trabajo (codigo_lugar_trabajo),
    CONSTRAINT FK_person_horario FOREIGN KEY (cod_horario) REFERENCES dbo.horario (cod_horario)
)
GO
CREATE TABLE dbo.programa_person (
    cod_empleado int NOT NULL,
    programa varchar(6) NOT NULL,
    cod_lugar_trabajo int NOT NULL,
    fecha_ingreso smalldatetime NULL,
    CONSTRAINT PK_programa_person PRIMARY KEY (cod_empleado, cod_lugar_trabajo, programa),
    CONSTRAINT FK_programa_person_person FOREIGN KEY (cod_empleado) REFERENCES dbo.person (cod_empleado),
    CONSTRAINT FK_programa_person_raciones FOREIGN KEY (cod_lugar_trabajo, programa) REFERENCES dbo.raciones (codigo_lugar_trabajo, programa)
)
GO
CREATE TABLE dbo.atributos (
    cod_empleado int NOT NULL,
    cod_haber smallint NOT NULL,
    valor decimal(12,2) NULL,
    CONSTRAINT PK_atributos PRIMARY KEY (cod_empleado, cod_haber),
    CONSTRAINT FK_atributos_person FOREIGN KEY (cod_empleado) REFERENCES dbo.person (cod_empleado)
)
GO
CREATE TABLE dbo.liquidacion (
    cod_empleado int NOT NULL,
    corr_liquidacion int NOT NULL,
    mes smallint NOT NULL,
    agno smallint NOT NULL,
    sueldo_base int NULL,
    dias_trabajados smallint NULL,
    renta_imponible int NULL,
    renta_tributaria int NULL,
    liquido int NULL,
    gratificacion char(1) NULL,
    cargas_familiares smallint NULL,
    CONSTRAINT PK_liquidacion PRIMARY KEY (cod_empleado, corr_liquidacion),
    CONSTRAINT FK_liquidacion_person FOREIGN KEY (cod_empleado) REFERENCES dbo.person (cod_empleado)
)
GO
CREATE TABLE dbo.detalle_liquidacion (
    cod_empleado int NOT NULL,
    corr_liquidacion int NOT NULL,
    cod_haber smallint NOT NULL,
    valor int NOT NULL,
    CONSTRAINT PK_detalle_liquidacion PRIMARY KEY (cod_empleado, corr_liquidacion, cod_haber),
    CONSTRAINT FK_detalle_liquidacion_liquidacion FOREIGN KEY (cod_empleado, corr_liquidacion) REFERENCES dbo.liquidacion (cod_empleado, corr_liquidacion)
)
GO
CREATE TABLE dbo.finiquito (
    cod_empleado int NOT NULL,
    corr_liquidacion int NOT NULL,
    mes smallint NOT NULL,
    agno smallint NOT NULL,
    recontratacion char(1) NULL,
    dias_trabajados smallint NULL,
    liquido int NULL,
    CONSTRAINT PK_finiquito PRIMARY KEY (cod_empleado, corr_liquidacion),
    CONSTRAINT FK_finiquito_person FOREIGN KEY (cod_empleado) REFERENCES dbo.person (cod_empleado)
)
GO
CREATE TABLE dbo.detalle_finiquito (
    cod_empleado int NOT NULL,
    corr_liquidacion int NOT NULL,
    cod_haber smallint NOT NULL,
    valor int NOT NULL,
    CONSTRAINT PK_detalle_finiquito PRIMARY KEY (cod_empleado, corr_liquidacion, cod_haber),
    CONSTRAINT FK_detalle_finiquito_finiquito FOREIGN KEY (cod_empleado, corr_liquidacion) REFERENCES dbo.finiquito (cod_empleado, corr_liquidacion)
)
GO
CREATE TABLE dbo.movimiento (
    cod_empleado int NOT NULL,
    agno smallint NOT NULL,
    mes smallint NOT NULL,
    codigo_movimiento smallint NOT NULL,
    fecha_inicio datetime NOT NULL,
    fecha_fin datetime NULL,
    fecha_ingreso datetime NULL,
    CONSTRAINT PK_movimiento PRIMARY KEY (cod_empleado, agno, mes, codigo_movimiento, fecha_inicio),
    CONSTRAINT FK_movimiento_person FOREIGN KEY (cod_empleado) REFERENCES dbo.person (cod_empleado)
)
GO
CREATE TABLE dbo.ausencia (
    cod_empleado int NOT NULL,
    dias smallint NOT NULL,
    agno smallint NOT NULL,
    mes smallint NOT NULL,
    tipo char(1) NOT NULL,
    fecha_ingreso datetime NULL,
    CONSTRAINT FK_ausencia_person FOREIGN KEY (cod_empleado) REFERENCES dbo.person (cod_empleado)
)
GO
CREATE TABLE dbo.licencia (
    cod_empleado int NOT NULL,
    tipo_licencia varchar(20) NOT NULL,
    fecha_inicio datetime NOT NULL,
    fecha_termino datetime NOT NULL,
    dias smallint NOT NULL,
    fecha_ingreso datetime NULL,
    CONSTRAINT PK_licencia PRIMARY KEY (cod_empleado, fecha_inicio),
    CONSTRAINT FK_licencia_person FOREIGN KEY (cod_empleado) REFERENCES dbo.person (cod_empleado)
)
GO
CREATE TABLE dbo.vacaciones (
    cod_empleado int NOT NULL,
    fecha_inicio datetime NOT NULL,
    fecha_fin datetime NOT NULL,
    dias smallint NOT NULL,
    periodo_agno smallint NULL,
    CONSTRAINT PK_vacaciones PRIMARY KEY (cod_empleado, fecha_inicio),
    CONSTRAINT FK_vacaciones_person FOREIGN KEY (cod_empleado) REFERENCES dbo.person (cod_empleado)
)
GO
CREATE TABLE dbo.hora_extra (
    cod_empleado int NOT NULL,
    mes smallint NOT NULL,
    agno smallint NOT NULL,
    tipo_hora_extra varchar(10) NOT NULL,
    horas_extras decimal(6,2) NOT NULL,
    CONSTRAINT PK_hora_extra PRIMARY KEY (cod_empleado, agno, mes, tipo_hora_extra),
    CONSTRAINT FK_hora_extra_person FOREIGN KEY (cod_empleado) REFERENCES dbo.person (cod_empleado)
)
GO
CREATE TABLE dbo.notas (
    cod_empleado int NOT NULL,
    agno smallint NOT NULL,
    mes smallint NOT NULL,
    nota varchar(500) NULL,
    CONSTRAINT PK_notas PRIMARY KEY (cod_empleado, agno, mes),
    CONSTRAINT FK_notas_person FOREIGN KEY (cod_empleado) REFERENCES dbo.person (cod_empleado)
)
GO
CREATE TABLE dbo.temp_afp (
    rut varchar(12) NULL,
    nombre varchar(130) NULL,
    imponible int NULL,
    monto_afp int NULL,
    ahorro_afp int NULL,
    imponible_cesantia int NULL,
    seg_ces int NULL,
    seg_ces_emp int NULL,
    cod_movimiento smallint NULL,
    fecha_inicio datetime NULL,
    fecha_fin datetime NULL
)
GO

-- Funciones
CREATE FUNCTION dbo.getValorDL (@cod_haber int, @corr_liquidacion int, @cod_empleado int) RETURNS int
AS
BEGIN
    RETURN (SELECT convert(int, isnull(sum(valor), 0)) FROM detalle_liquidacion
            WHERE cod_haber = @cod_haber AND corr_liquidacion = @corr_liquidacion AND cod_empleado = @cod_empleado)
END
GO
CREATE FUNCTION dbo.getValorDF (@cod_haber int, @corr_liquidacion int, @cod_empleado int) RETURNS int
AS
BEGIN
    RETURN (SELECT convert(int, isnull(sum(valor), 0)) FROM detalle_finiquito
            WHERE cod_haber = @cod_haber AND corr_liquidacion = @corr_liquidacion AND cod_empleado = @cod_empleado)
END
GO
CREATE FUNCTION dbo.getTotalHaberes (@cod_empleado int, @corr_liquidacion int, @tipo char(1)) RETURNS int
AS
BEGIN
    RETURN (SELECT convert(int, CASE WHEN @tipo = 'F'
        THEN (SELECT isnull(sum(d.valor), 0) FROM detalle_finiquito d, haber_descto h WHERE d.cod_haber = h.cod_haber
              AND h.tipo = 'H' AND d.cod_empleado = @cod_empleado AND d.corr_liquidacion = @corr_liquidacion)
        ELSE (SELECT isnull(sum(d.valor), 0) FROM detalle_liquidacion d, haber_descto h WHERE d.cod_haber = h.cod_haber
              AND h.tipo = 'H' AND d.cod_empleado = @cod_empleado AND d.corr_liquidacion = @corr_liquidacion) END))
END
GO
CREATE FUNCTION dbo.getBonificacion (@corr_liquidacion int, @cod_empleado int, @tipo char(1)) RETURNS int
AS
BEGIN
    RETURN (SELECT convert(int, CASE WHEN @tipo = 'F'
        THEN (SELECT isnull(sum(d.valor), 0) FROM detalle_finiquito d, haber_descto h WHERE d.cod_haber = h.cod_haber
              AND h.tipo = 'H' AND h.imponible = 'S' AND d.cod_haber NOT IN (1000, 1300, 1400, 4400, 4500, 5000, 5001)
              AND d.cod_empleado = @cod_empleado AND d.corr_liquidacion = @corr_liquidacion)
        ELSE (SELECT isnull(sum(d.valor), 0) FROM detalle_liquidacion d, haber_descto h WHERE d.cod_haber = h.cod_haber
              AND h.tipo = 'H' AND h.imponible = 'S' AND d.cod_haber NOT IN (1000, 1300, 1400, 4400, 4500, 5000, 5001)
              AND d.cod_empleado = @cod_empleado AND d.corr_liquidacion = @corr_liquidacion) END))
END
GO
CREATE FUNCTION dbo.getOtrosNoImponible (@corr_liquidacion int, @cod_empleado int, @tipo char(1)) RETURNS int
AS
BEGIN
    RETURN (SELECT convert(int, CASE WHEN @tipo = 'F'
        THEN (SELECT isnull(sum(d.valor), 0) FROM detalle_finiquito d, haber_descto h WHERE d.cod_haber = h.cod_haber
              AND h.tipo = 'H' AND h.imponible = 'N' AND d.cod_haber NOT IN (1200, 3500, 3550, 4400, 4500)
              AND d.cod_empleado = @cod_empleado AND d.corr_liquidacion = @corr_liquidacion)
        ELSE (SELECT isnull(sum(d.valor), 0) FROM detalle_liquidacion d, haber_descto h WHERE d.cod_haber = h.cod_haber
              AND h.tipo = 'H' AND h.imponible = 'N' AND d.cod_haber NOT IN (1200, 3500, 3550, 4400, 4500)
              AND d.cod_empleado = @cod_empleado AND d.corr_liquidacion = @corr_liquidacion) END))
END
GO
CREATE FUNCTION dbo.getOtrosDesctos (@corr_liquidacion int, @cod_empleado int, @tipo char(1)) RETURNS int
AS
BEGIN
    RETURN (SELECT convert(int, CASE WHEN @tipo = 'F'
        THEN (SELECT isnull(-sum(d.valor), 0) FROM detalle_finiquito d, haber_descto h WHERE d.cod_haber = h.cod_haber
              AND h.tipo = 'D' AND d.cod_haber NOT IN (2000, 3000, 3100, 3125, 3150, 3200, 3400, 6000, 6002, 7000)
              AND d.cod_empleado = @cod_empleado AND d.corr_liquidacion = @corr_liquidacion)
        ELSE (SELECT isnull(-sum(d.valor), 0) FROM detalle_liquidacion d, haber_descto h WHERE d.cod_haber = h.cod_haber
              AND h.tipo = 'D' AND d.cod_haber NOT IN (2000, 3000, 3100, 3125, 3150, 3200, 3400, 6000, 6002, 7000)
              AND d.cod_empleado = @cod_empleado AND d.corr_liquidacion = @corr_liquidacion) END))
END
GO
CREATE FUNCTION dbo.getDatosColilla (@cod_empleado int, @corr_liquidacion int, @agno int, @mes int, @dato int) RETURNS int
AS
BEGIN
    RETURN (SELECT convert(int, CASE
        WHEN @dato = 4 THEN (SELECT isnull(sum(valor), 0) FROM detalle_liquidacion
              WHERE cod_haber IN (6000, 6002, 7000) AND cod_empleado = @cod_empleado AND corr_liquidacion = @corr_liquidacion)
        WHEN @dato = 44 THEN (SELECT isnull(sum(valor), 0) FROM detalle_finiquito
              WHERE cod_haber IN (6000, 6002, 7000) AND cod_empleado = @cod_empleado AND corr_liquidacion = @corr_liquidacion)
        WHEN @dato = 5 THEN (SELECT isnull(-sum(d.valor), 0) FROM detalle_liquidacion d, haber_descto h WHERE d.cod_haber = h.cod_haber
              AND h.tipo = 'D' AND d.cod_haber <> 3400 AND d.cod_empleado = @cod_empleado AND d.corr_liquidacion = @corr_liquidacion)
        WHEN @dato = 55 THEN (SELECT isnull(-sum(d.valor), 0) FROM detalle_finiquito d, haber_descto h WHERE d.cod_haber = h.cod_haber
              AND h.tipo = 'D' AND d.cod_haber <> 3400 AND d.cod_empleado = @cod_empleado AND d.corr_liquidacion = @corr_liquidacion)
        ELSE 0 END))
END
GO
CREATE FUNCTION dbo.getDatos (@dato int, @cod_empleado int, @a int, @b int) RETURNS int
AS
BEGIN
    RETURN (SELECT convert(int, CASE
        WHEN @dato = 7 THEN (SELECT isnull(sum(d.valor), 0) FROM detalle_liquidacion d, haber_descto h WHERE d.cod_haber = h.cod_haber
              AND h.imponible = 'S' AND d.cod_empleado = @cod_empleado AND d.corr_liquidacion = @a)
        WHEN @dato = 1 THEN (SELECT isnull(sum(cargas_familiares), 0) FROM liquidacion
              WHERE cod_empleado = @cod_empleado AND agno = @a AND mes = @b)
        ELSE 0 END))
END
GO
CREATE FUNCTION dbo.getMovimientoCaja (@cod_empleado int, @agno int, @mes int, @dato int) RETURNS varchar(10)
AS
BEGIN
    RETURN (SELECT convert(varchar(10), CASE WHEN @dato = 2 THEN min(fecha_inicio) ELSE max(fecha_fin) END, 105)
            FROM movimiento WHERE cod_empleado = @cod_empleado AND agno = @agno AND mes = @mes)
END
GO
CREATE FUNCTION dbo.getCodigoSaludAFP (@cod_empleado int, @agno int, @mes int, @tipo int) RETURNS int
AS
BEGIN
    RETURN (SELECT convert(int, isnull(min(codigo_movimiento), 0)) FROM movimiento
            WHERE cod_empleado = @cod_empleado AND agno = @agno AND mes = @mes)
END
GO
CREATE FUNCTION dbo.getCodBanco_Exporta (@cod_banco int) RETURNS varchar(3)
AS
BEGIN
    RETURN (SELECT right('000' + convert(varchar(5), cod_banco), 3) FROM banco WHERE cod_banco = @cod_banco)
END
GO

-- Vistas
CREATE VIEW dbo.getAFP AS
SELECT cod_afp AS [Código AFP], nombre AS [Nombre], base AS [Base], comision AS [Comisión], seguro AS [Seguro],
       base_jubilado AS [Base Jubilado], comision_jubilado AS [Comisión Jubilado], seguro_jubilado AS [Seguro Jubilado],
       vigente AS [Vigente]
FROM afp
GO
CREATE VIEW dbo.getAPV AS
SELECT codigo_apv AS [Código APV], cod_previred AS [Código Previred], nombre AS [Nombre], tipo AS [Tipo], vigente AS [Vigente]
FROM apv
GO
CREATE VIEW dbo.getAsignacionFamiliar AS
SELECT tramo AS [Tramo], desde AS [Desde], hasta AS [Hasta], monto AS [Monto]
FROM asignacion_familiar
GO
CREATE VIEW dbo.getBancos AS
SELECT cod_banco AS [Código Banco], descripcion AS [Banco], vigente AS [Vigente]
FROM banco
GO
CREATE VIEW dbo.getCargos AS
SELECT cod_cargo AS [Código Cargo], cargo AS [Cargo]
FROM cargo
GO
CREATE VIEW dbo.getDepartamentos AS
SELECT cod_departamento AS [Código Departamento], departamento AS [Departamento], vigente AS [Vigente]
FROM departamento
GO
CREATE VIEW dbo.getEmpresa AS
SELECT cod_empresa AS [Código Empresa], razon_social AS [Razón Social], nombre_fantasia AS [Nombre Fantasía],
       rut_empresa AS [Rut Empresa], dv_empresa AS [DV Empresa], direccion AS [Dirección],
       rut_representante_legal AS [Rut Representante Legal], dv_representante_legal AS [DV Representante Legal],
       nombre_representante_leg AS [Nombre Representante Legal], giro AS [Giro], telefono1_emp AS [Teléfono 1],
       telefono2_emp AS [Teléfono 2], fax_empresa AS [Fax], casilla AS [Casilla],
       cod_actividad_economica AS [Código Actividad Económica], gratificacion_garantizada AS [Gratificación Garantizada]
FROM empresa
GO
CREATE VIEW dbo.getHaberes AS
SELECT cod_haber AS [Código Haber], descripcion AS [Descripción], vigencia AS [Vigencia], tipo AS [Tipo],
       imponible AS [Imponible], tributable AS [Tributable], interno AS [Interno], proporcional AS [Proporcional]
FROM haber_descto
GO
CREATE VIEW dbo.getJornada AS
SELECT cod_jornada AS [Código Jornada], descripcion AS [Jornada]
FROM jornada
GO
CREATE VIEW dbo.getHorario AS
SELECT h.cod_horario AS [Código Horario], h.cod_jornada AS [Código Jornada], j.descripcion AS [Jornada],
       h.descripcion AS [Descripción], h.horario AS [Horario]
FROM horario h LEFT OUTER JOIN jornada j ON j.cod_jornada = h.cod_jornada
GO
CREATE VIEW dbo.getPersonal AS
SELECT cod_empleado AS [Código Empleado], cod_empresa AS [Código Empresa], rut AS [Rut], dv AS [DV],
       apellido_paterno AS [Apellido Paterno], apellido_materno AS [Apellido Materno], nombre1 AS [Nombre 1], nombre2 AS [Nombre 2],
       sexo AS [Sexo], fecha_nacimiento AS [Fecha Nacimiento], fecha_ingreso AS [Fecha Ingreso], fecha_termino AS [Fecha Término],
       cod_departamento AS [Código Departamento], estado_civil AS [Estado Civil], direccion AS [Dirección],
       codigo_comuna AS [Código Comuna], codigo_ciudad AS [Código Ciudad], fono1 AS [Teléfono 1], fono2 AS [Teléfono 2],
       fono3 AS [Teléfono 3], nacionalidad AS [Nacionalidad], tipo_contrato AS [Tipo Contrato], cod_cargo AS [Código Cargo],
       codigo_lugar_trabajo AS [Código Lugar de Trabajo], sueldo_base AS [Sueldo Base], cod_afp AS [Código AFP],
       ahorro_afp AS [Ahorro AFP], moneda_ahorro_afp AS [Moneda Ahorro AFP], cod_salud AS [Código Salud],
       pactado_salud AS [Pactado Salud], moneda_pactado_salud AS [Moneda Pactado Salud], cod_jornada AS [Código Jornada],
       seguro_de_cesantia AS [Seguro de Cesantía], forma_pago AS [Forma Pago], tarjeta_bancaria AS [Tarjeta Bancaria],
       cod_banco AS [Código Banco], reservado AS [Reservado], supervisor AS [Supervisor], cod_apv AS [Código APV],
       monto_apv AS [Monto APV], moneda_apv AS [Moneda APV], forma_pago_apv AS [Forma Pago APV], jubilado AS [Jubilado],
       jubilado_impone AS [Jubilado Impone], asig_familiar AS [Asignación Familiar], cargas_familiares AS [Cargas Familiares],
       tramo_asig_familiar AS [Tramo Asignación Familiar], fecha_contrato AS [Fecha Contrato], cod_afc AS [Código AFC],
       fecha_afiliacion AS [Fecha Afiliación], cod_horario AS [Código Horario], numero_licitacion AS [Número Licitación],
       bloqueado AS [Bloqueado], observacion AS [Observación], gratificacion_garantizada AS [Gratificación Garantizada],
       seguro_sobrevivencia AS [Seguro Sobrevivencia]
FROM person
GO
CREATE VIEW dbo.getAtributos AS
SELECT a.cod_empleado AS [Código Empleado], a.cod_haber AS [Código Haber], h.descripcion AS [Haber o Descuento], a.valor AS [Valor]
FROM atributos a LEFT OUTER JOIN haber_descto h ON h.cod_haber = a.cod_haber
GO
CREATE VIEW dbo.getSalud AS
SELECT cod_salud AS [Código Salud], nombre AS [Nombre], abreviacion AS [Abreviación], vigente AS [Vigente]
FROM salud
GO
CREATE VIEW dbo.getRegiones AS
SELECT cod_region AS [Código Region], region AS [Región]
FROM region
GO
CREATE VIEW dbo.getComunas AS
SELECT cod_comuna AS [Código Comuna], comuna AS [Comuna], codigo_region AS [Código Region]
FROM comuna
GO
CREATE VIEW dbo.getCiudades AS
SELECT cod_ciudad AS [Código Ciudad], ciudad AS [Ciudad]
FROM ciudad
GO
CREATE VIEW dbo.getParametros AS
SELECT cod_parametro AS [Código], cod_parametro AS [Código Parámetro], descripcion AS [Descripción], descripcion AS [Parámetro],
       valor_numerico AS [Valor Numérico], valor_texto AS [Valor Texto], valor_fecha AS [Valor Fecha],
       valor_logico AS [Valor Lógico], observacion AS [Observación]
FROM parametros
GO
CREATE VIEW dbo.getRegistro AS
SELECT r.responsable AS [Nombre Usuario], rol.nombre AS [Nombre Completo], r.fecha AS [Fecha Registro],
       r.seccion AS [Sección Afectada], r.accion AS [Acción Realizada], r.codigo AS [Código],
       r.valor_antiguo AS [Valor Antiguo], r.valor_nuevo AS [Valor Nuevo]
FROM registro r LEFT OUTER JOIN rol ON rol.rol = r.responsable
GO
CREATE VIEW dbo.getNominaBCICSV AS
SELECT p.cod_empleado AS [Código Empleado], convert(varchar(10), p.rut) + '-' + p.dv AS [Rut],
       p.apellido_paterno + isnull(' ' + p.apellido_materno, '') + ' ' + p.nombre1 AS [Nombre],
       dbo.getCodBanco_Exporta(p.cod_banco) AS [Código Banco], convert(varchar(22), p.tarjeta_bancaria) AS [Cuenta],
       l.liquido AS [Monto], e.nombre_fantasia AS [Empresa], l.mes AS [Mes], l.agno AS [Año], p.forma_pago AS [Forma Pago],
       p.reservado AS [Reservado], p.fecha_termino AS [Fecha Término]
FROM person p, empresa e, liquidacion l
WHERE e.cod_empresa = p.cod_empresa AND l.cod_empleado = p.cod_empleado
GO
CREATE VIEW dbo.getNominaBCITXT AS
SELECT p.cod_empleado AS [Código Empleado], p.rut AS [Rut], p.dv AS [DV],
       p.apellido_paterno + isnull(' ' + p.apellido_materno, '') + ' ' + p.nombre1 AS [Nombre],
       dbo.getCodBanco_Exporta(p.cod_banco) AS [Código Banco], convert(varchar(22), p.tarjeta_bancaria) AS [Cuenta],
       l.liquido AS [Monto], e.nombre_fantasia AS [Empresa], l.mes AS [Mes], l.agno AS [Año], p.forma_pago AS [Forma Pago],
       p.reservado AS [Reservado]
FROM person p, empresa e, liquidacion l
WHERE e.cod_empresa = p.cod_empresa AND l.cod_empleado = p.cod_empleado
GO

-- Procedimientos
CREATE PROCEDURE dbo.setBanco @cod_banco decimal(10,0), @descripcion_banco varchar(50) = NULL, @vigente bit
AS
BEGIN
    DECLARE @antiguo varchar(500)
    IF isnull(@descripcion_banco, '') = ''
    BEGIN
        RAISERROR('Debe ingresar el nombre del banco', 16, 1)
        RETURN
    END
    SELECT @antiguo = descripcion FROM banco WHERE cod_banco = @cod_banco
    IF EXISTS (SELECT cod_banco FROM banco WHERE cod_banco = @cod_banco)
    BEGIN
        UPDATE banco SET descripcion = @descripcion_banco, vigente = @vigente WHERE cod_banco = @cod_banco
        INSERT INTO registro (responsable, fecha, seccion, accion, codigo, valor_antiguo, valor_nuevo)
        VALUES (SUSER_SNAME(), getdate(), 'Bancos', 'Modifica', convert(varchar(20), @cod_banco), @antiguo, @descripcion_banco)
    END
    ELSE
    BEGIN
        INSERT INTO banco (cod_banco, descripcion, vigente) VALUES (@cod_banco, @descripcion_banco, @vigente)
        INSERT INTO registro (responsable, fecha, seccion, accion, codigo, valor_antiguo, valor_nuevo)
        VALUES (SUSER_SNAME(), getdate(), 'Bancos', 'Inserta', convert(varchar(20), @cod_banco), NULL, @descripcion_banco)
    END
END
GO
CREATE PROCEDURE dbo.setSalud @cod_salud decimal(10,0), @nombre varchar(50) = NULL, @abrev varchar(20) = NULL, @vigente bit
AS
BEGIN
    DECLARE @antiguo varchar(500)
    IF isnull(@nombre, '') = ''
    BEGIN
        RAISERROR('Debe ingresar el nombre de la institución de salud', 16, 1)
        RETURN
    END
    SELECT @antiguo = nombre FROM salud WHERE cod_salud = @cod_salud
    IF EXISTS (SELECT cod_salud FROM salud WHERE cod_salud = @cod_salud)
    BEGIN
        UPDATE salud SET nombre = @nombre, abreviacion = @abrev, vigente = @vigente WHERE cod_salud = @cod_salud
        INSERT INTO registro (responsable, fecha, seccion, accion, codigo, valor_antiguo, valor_nuevo)
        VALUES (SUSER_SNAME(), getdate(), 'Salud', 'Modifica', convert(varchar(20), @cod_salud), @antiguo, @nombre)
    END
    ELSE
    BEGIN
        INSERT INTO salud (cod_salud, nombre, abreviacion, vigente) VALUES (@cod_salud, @nombre, @abrev, @vigente)
        INSERT INTO registro (responsable, fecha, seccion, accion, codigo, valor_antiguo, valor_nuevo)
        VALUES (SUSER_SNAME(), getdate(), 'Salud', 'Inserta', convert(varchar(20), @cod_salud), NULL, @nombre)
    END
END
GO
CREATE PROCEDURE dbo.setAPV @cod_apv decimal(10,0), @cod_previred varchar(10) = NULL, @nombre_apv varchar(50) = NULL, @tipo varchar(30) = NULL, @vigente bit
AS
BEGIN
    DECLARE @antiguo varchar(500)
    IF isnull(@nombre_apv, '') = ''
    BEGIN
        RAISERROR('Debe ingresar el nombre de la institución de APV', 16, 1)
        RETURN
    END
    SELECT @antiguo = nombre FROM apv WHERE codigo_apv = @cod_apv
    IF EXISTS (SELECT codigo_apv FROM apv WHERE codigo_apv = @cod_apv)
    BEGIN
        UPDATE apv SET cod_previred = @cod_previred, nombre = @nombre_apv, tipo = @tipo, vigente = @vigente WHERE codigo_apv = @cod_apv
        INSERT INTO registro (responsable, fecha, seccion, accion, codigo, valor_antiguo, valor_nuevo)
        VALUES (SUSER_SNAME(), getdate(), 'APV', 'Modifica', convert(varchar(20), @cod_apv), @antiguo, @nombre_apv)
    END
    ELSE
    BEGIN
        INSERT INTO apv (codigo_apv, cod_previred, nombre, tipo, vigente) VALUES (@cod_apv, @cod_previred, @nombre_apv, @tipo, @vigente)
        INSERT INTO registro (responsable, fecha, seccion, accion, codigo, valor_antiguo, valor_nuevo)
        VALUES (SUSER_SNAME(), getdate(), 'APV', 'Inserta', convert(varchar(20), @cod_apv), NULL, @nombre_apv)
    END
END
GO
CREATE PROCEDURE dbo.setParametros @cod int, @des varchar(100), @num decimal(18,4), @txt varchar(200), @date datetime, @bit bit, @obs varchar(200)
AS
BEGIN
    DECLARE @antiguo varchar(500)
    SELECT @antiguo = descripcion FROM parametros WHERE cod_parametro = @cod
    IF EXISTS (SELECT cod_parametro FROM parametros WHERE cod_parametro = @cod)
    BEGIN
        UPDATE parametros SET descripcion = @des, valor_numerico = @num, valor_texto = @txt, valor_fecha = @date,
               valor_logico = @bit, observacion = @obs WHERE cod_parametro = @cod
        INSERT INTO registro (responsable, fecha, seccion, accion, codigo, valor_antiguo, valor_nuevo)
        VALUES (SUSER_SNAME(), getdate(), 'Parámetros', 'Modifica', convert(varchar(20), @cod), @antiguo, @des)
    END
    ELSE
    BEGIN
        INSERT INTO parametros (cod_parametro, descripcion, valor_numerico, valor_texto, valor_fecha, valor_logico, observacion)
        VALUES (@cod, @des, @num, @txt, @date, @bit, @obs)
        INSERT INTO registro (responsable, fecha, seccion, accion, codigo, valor_antiguo, valor_nuevo)
        VALUES (SUSER_SNAME(), getdate(), 'Parámetros', 'Inserta', convert(varchar(20), @cod), NULL, @des)
    END
END
GO
CREATE PROCEDURE dbo.setAtributos @cod_empleado decimal(10,0), @cod_haber smallint, @valor decimal(18,2)
AS
BEGIN
    INSERT INTO atributos (cod_empleado, cod_haber, valor) VALUES (@cod_empleado, @cod_haber, @valor)
    INSERT INTO registro (responsable, fecha, seccion, accion, codigo, valor_antiguo, valor_nuevo)
    VALUES (SUSER_SNAME(), getdate(), 'Atributos', 'Inserta', convert(varchar(20), @cod_empleado), NULL,
            convert(varchar(10), @cod_haber) + ': ' + convert(varchar(30), @valor))
END
GO
CREATE PROCEDURE dbo.setPersonal @cod_empleado decimal(10,0), @cod_empresa smallint = NULL, @rut decimal(10,0) = NULL, @dv varchar(1) = NULL,
    @apellido_paterno varchar(30) = NULL, @apellido_materno varchar(30) = NULL, @nombre1 varchar(30) = NULL, @nombre2 varchar(30) = NULL, @sexo varchar(1) = NULL,
    @fecha_nacimiento datetime = NULL, @fecha_ingreso datetime = NULL, @fecha_termino datetime = NULL, @cod_departamento smallint = NULL,
    @estado_civil varchar(1) = NULL, @direccion varchar(100) = NULL, @codigo_comuna smallint = NULL, @codigo_ciudad smallint = NULL,
    @fono1 varchar(20) = NULL, @fono2 varchar(20) = NULL, @fono3 varchar(20) = NULL, @nacionalidad varchar(30) = NULL, @tipo_contrato varchar(1) = NULL,
    @cod_cargo smallint = NULL, @codigo_lugar_trabajo decimal(10,0) = NULL, @sueldo_base decimal(18,2) = NULL, @cod_afp smallint = NULL,
    @ahorro_afp decimal(18,4) = NULL, @moneda_ahorro_afp varchar(10) = NULL, @cod_salud smallint = NULL, @pactado_salud decimal(18,4) = NULL,
    @moneda_pactado_salud varchar(10) = NULL, @cod_jornada smallint = NULL, @seguro_de_cesantia varchar(1) = NULL, @forma_pago varchar(20) = NULL,
    @tarjeta_bancaria decimal(20,0) = NULL, @cod_banco smallint = NULL, @reservado varchar(1) = NULL, @supervisor decimal(10,0) = NULL,
    @cod_apv decimal(10,0) = NULL, @monto_apv decimal(18,4) = NULL, @moneda_apv varchar(10) = NULL, @formapagoapv smallint = NULL,
    @jubilado varchar(1) = NULL, @jubilado_impone varchar(1) = NULL, @asig_familiar varchar(1) = NULL, @cargas_familiares smallint = NULL,
    @tramo_asig_familiar smallint = NULL, @corr_liquidacion smallint = NULL, @fecha_contrato datetime = NULL, @cod_afc smallint = NULL,
    @fecha_afiliacion datetime = NULL, @cod_horario smallint = NULL, @numero_licitacion varchar(30) = NULL, @bloqueado bit = NULL,
    @observacion varchar(500) = NULL, @gratificacion_garantizada varchar(10) = NULL, @seguro_sobrevivencia varchar(1) = NULL
AS
BEGIN
    DECLARE @antiguo varchar(500)
    IF isnull(@apellido_paterno, '') = '' OR isnull(@nombre1, '') = ''
    BEGIN
        RAISERROR('Debe ingresar el nombre y el apellido paterno del empleado', 16, 1)
        RETURN
    END
    SELECT @antiguo = nombre1 + ' ' + apellido_paterno FROM person WHERE cod_empleado = @cod_empleado
    IF EXISTS (SELECT cod_empleado FROM person WHERE cod_empleado = @cod_empleado)
    BEGIN
        UPDATE person SET cod_empresa = @cod_empresa, rut = @rut, dv = @dv, apellido_paterno = @apellido_paterno,
            apellido_materno = @apellido_materno, nombre1 = @nombre1, nombre2 = @nombre2, sexo = @sexo,
            fecha_nacimiento = @fecha_nacimiento, fecha_ingreso = @fecha_ingreso, fecha_termino = @fecha_termino,
            cod_departamento = @cod_departamento, estado_civil = @estado_civil, direccion = @direccion,
            codigo_comuna = @codigo_comuna, codigo_ciudad = @codigo_ciudad, fono1 = @fono1, fono2 = @fono2, fono3 = @fono3,
            nacionalidad = @nacionalidad, tipo_contrato = @tipo_contrato, cod_cargo = @cod_cargo,
            codigo_lugar_trabajo = @codigo_lugar_trabajo, sueldo_base = @sueldo_base, cod_afp = @cod_afp,
            ahorro_afp = @ahorro_afp, moneda_ahorro_afp = @moneda_ahorro_afp, cod_salud = @cod_salud,
            pactado_salud = @pactado_salud, moneda_pactado_salud = @moneda_pactado_salud, cod_jornada = @cod_jornada,
            seguro_de_cesantia = @seguro_de_cesantia, forma_pago = @forma_pago, tarjeta_bancaria = @tarjeta_bancaria,
            cod_banco = @cod_banco, reservado = @reservado, supervisor = @supervisor, cod_apv = @cod_apv,
            monto_apv = @monto_apv, moneda_apv = @moneda_apv, forma_pago_apv = @formapagoapv, jubilado = @jubilado,
            jubilado_impone = @jubilado_impone, asig_familiar = @asig_familiar, cargas_familiares = @cargas_familiares,
            tramo_asig_familiar = @tramo_asig_familiar, corr_liquidacion = @corr_liquidacion, fecha_contrato = @fecha_contrato,
            cod_afc = @cod_afc, fecha_afiliacion = @fecha_afiliacion, cod_horario = @cod_horario,
            numero_licitacion = @numero_licitacion, bloqueado = @bloqueado, observacion = @observacion,
            gratificacion_garantizada = @gratificacion_garantizada, seguro_sobrevivencia = @seguro_sobrevivencia
        WHERE cod_empleado = @cod_empleado
        INSERT INTO registro (responsable, fecha, seccion, accion, codigo, valor_antiguo, valor_nuevo)
        VALUES (SUSER_SNAME(), getdate(), 'Personal', 'Modifica', convert(varchar(20), @cod_empleado), @antiguo,
                @nombre1 + ' ' + @apellido_paterno)
    END
    ELSE
    BEGIN
        INSERT INTO person (cod_empleado, cod_empresa, rut, dv, apellido_paterno, apellido_materno, nombre1, nombre2, sexo,
            fecha_nacimiento, fecha_ingreso, fecha_termino, cod_departamento, estado_civil, direccion, codigo_comuna,
            codigo_ciudad, fono1, fono2, fono3, nacionalidad, tipo_contrato, cod_cargo, codigo_lugar_trabajo, sueldo_base,
            cod_afp, ahorro_afp, moneda_ahorro_afp, cod_salud, pactado_salud, moneda_pactado_salud, cod_jornada,
            seguro_de_cesantia, forma_pago, tarjeta_bancaria, cod_banco, reservado, supervisor, cod_apv, monto_apv,
            moneda_apv, forma_pago_apv, jubilado, jubilado_impone, asig_familiar, cargas_familiares, tramo_asig_familiar,
            corr_liquidacion, fecha_contrato, cod_afc, fecha_afiliacion, cod_horario, numero_licitacion, bloqueado,
            observacion, gratificacion_garantizada, seguro_sobrevivencia)
        VALUES (@cod_empleado, @cod_empresa, @rut, @dv, @apellido_paterno, @apellido_materno, @nombre1, @nombre2, @sexo,
            @fecha_nacimiento, @fecha_ingreso, @fecha_termino, @cod_departamento, @estado_civil, @direccion, @codigo_comuna,
            @codigo_ciudad, @fono1, @fono2, @fono3, @nacionalidad, @tipo_contrato, @cod_cargo, @codigo_lugar_trabajo, @sueldo_base,
            @cod_afp, @ahorro_afp, @moneda_ahorro_afp, @cod_salud, @pactado_salud, @moneda_pactado_salud, @cod_jornada,
            @seguro_de_cesantia, @forma_pago, @tarjeta_bancaria, @cod_banco, @reservado, @supervisor, @cod_apv, @monto_apv,
            @moneda_apv, @formapagoapv, @jubilado, @jubilado_impone, @asig_familiar, @cargas_familiares, @tramo_asig_familiar,
            @corr_liquidacion, @fecha_contrato, @cod_afc, @fecha_afiliacion, @cod_horario, @numero_licitacion, @bloqueado,
            @observacion, @gratificacion_garantizada, @seguro_sobrevivencia)
        INSERT INTO registro (responsable, fecha, seccion, accion, codigo, valor_antiguo, valor_nuevo)
        VALUES (SUSER_SNAME(), getdate(), 'Personal', 'Inserta', convert(varchar(20), @cod_empleado), NULL,
                @nombre1 + ' ' + @apellido_paterno)
    END
END
GO
CREATE PROCEDURE dbo.getAfpDetalle @cod_afp smallint, @mes smallint, @anio smallint, @cod_empresa smallint, @reservado varchar(1)
AS
BEGIN
    DELETE FROM temp_afp
    INSERT INTO temp_afp (rut, nombre, imponible, monto_afp, ahorro_afp, imponible_cesantia, seg_ces, seg_ces_emp,
                          cod_movimiento, fecha_inicio, fecha_fin)
    SELECT convert(varchar(10), p.rut) + '-' + p.dv,
           p.apellido_paterno + isnull(' ' + p.apellido_materno, '') + ' ' + p.nombre1 + isnull(' ' + p.nombre2, ''),
           isnull(l.renta_imponible, 0),
           -dbo.getValorDL(3000, l.corr_liquidacion, p.cod_empleado) - dbo.getValorDL(3100, l.corr_liquidacion, p.cod_empleado)
               - dbo.getValorDL(3125, l.corr_liquidacion, p.cod_empleado),
           -dbo.getValorDL(3150, l.corr_liquidacion, p.cod_empleado),
           CASE WHEN p.seguro_de_cesantia = 'S' THEN isnull(l.renta_imponible, 0) ELSE 0 END,
           -dbo.getValorDL(3400, l.corr_liquidacion, p.cod_empleado),
           CASE WHEN p.seguro_de_cesantia = 'S' THEN convert(int, round(isnull(l.renta_imponible, 0)
               * CASE WHEN p.tipo_contrato = 'I' THEN 0.024 ELSE 0.03 END, 0)) ELSE 0 END,
           dbo.getCodigoSaludAFP(p.cod_empleado, l.agno, l.mes, 2),
           (SELECT min(m.fecha_inicio) FROM movimiento m WHERE m.cod_empleado = p.cod_empleado AND m.agno = l.agno AND m.mes = l.mes
               AND m.codigo_movimiento = dbo.getCodigoSaludAFP(p.cod_empleado, l.agno, l.mes, 2)),
           (SELECT max(m.fecha_fin) FROM movimiento m WHERE m.cod_empleado = p.cod_empleado AND m.agno = l.agno AND m.mes = l.mes
               AND m.codigo_movimiento = dbo.getCodigoSaludAFP(p.cod_empleado, l.agno, l.mes, 2))
    FROM person p, liquidacion l
    WHERE l.cod_empleado = p.cod_empleado AND p.cod_afp = @cod_afp AND l.mes = @mes AND l.agno = @anio
      AND p.cod_empresa = @cod_empresa AND p.reservado = @reservado
    ORDER BY p.apellido_paterno, p.apellido_materno, p.nombre1, p.nombre2
END
GO

-- Datos iniciales
INSERT INTO rol (rol, nombre, acceso_reservado) VALUES ('admin', 'Administrador', 'S')
INSERT INTO estado_civil (cod_estado, descripcion) VALUES ('C', 'CASADO')
INSERT INTO estado_civil (cod_estado, descripcion) VALUES ('D', 'DIVORCIADO')
INSERT INTO estado_civil (cod_estado, descripcion) VALUES ('S', 'SOLTERO')
INSERT INTO estado_civil (cod_estado, descripcion) VALUES ('V', 'VIUDO')
GO
