/*
 * Plain data holder for one staff record of a company: RUT with its DV, names, personal and
 * contact data, contract type and dates, pay, pension and health settings, payment details, family
 * allowance and several flags. Links to other records such as CodDepartamento, CodComuna, CodAFP,
 * CodSalud, CodBanco or CodAPV are nullable, so an absent code stays null. Amounts such as
 * SueldoBase, AhorroAFP or MontoAPV are plain decimals and default to 0.
 */
using System;

namespace GestionRemuneraciones
{
    public class Obj_Personal
    {
        public decimal CodPersonal { get; set; }
        public short CodEmpresa { get; set; }
        public decimal RUT { get; set; }
        public string DV { get; set; }
        public string ApellidoPaterno { get; set; }
        public string ApellidoMaterno { get; set; }
        public string Nombre1 { get; set; }
        public string Nombre2 { get; set; }
        public string Sexo { get; set; }
        public DateTime? FechaNacimiento { get; set; }
        public DateTime? FechaIngreso { get; set; }
        public DateTime? FechaTermino { get; set; }
        public short? CodDepartamento { get; set; }
        public string EstadoCivil { get; set; }
        public string Direccion { get; set; }
        public short? CodComuna { get; set; }
        public short? CodCiudad { get; set; }
        public string Telefono1 { get; set; }
        public string Telefono2 { get; set; }
        /// <summary>
        /// Spelled with an accented é, unlike Telefono1 and Telefono2, so any code or mapping that
        /// names this property must use that exact spelling.
        /// </summary>
        public string Teléfono3 { get; set; }
        public string Nacionalidad { get; set; }
        public string TipoContrato { get; set; }
        public short? CodCargo { get; set; }
        public decimal? CodLugarTrabajo { get; set; }
        public decimal SueldoBase { get; set; }
        public short? CodAFP { get; set; }
        /// <summary>
        /// AhorroAFP, PactadoSalud and MontoAPV each sit next to a Moneda string; nothing in this
        /// class ties an amount to its Moneda, so the two must be set together.
        /// </summary>
        public decimal AhorroAFP { get; set; }
        public string MonedaAhorroAFP { get; set; }
        public short? CodSalud { get; set; }
        public decimal PactadoSalud { get; set; }
        public string MonedaPactadoSalud { get; set; }
        public short? CodJornada { get; set; }
        public string SeguroCesantia { get; set; }
        public string FormaPago { get; set; }
        public decimal? TarjetaBancaria { get; set; }
        public short? CodBanco { get; set; }
        public string Reservado { get; set; }
        public decimal? CodSupervisor { get; set; }
        public decimal? CodAPV { get; set; }
        public decimal MontoAPV { get; set; }
        public string MonedaAPV { get; set; }
        public short? FormaPagoAPV { get; set; }
        /// <summary>
        /// Several flags such as Jubilado and SeguroCesantia are strings, while Bloqueado is a
        /// bool; the strings carry no checks of their own.
        /// </summary>
        public string Jubilado { get; set; }
        public string JubiladoImpone { get; set; }
        public string AsignacionFamiliar { get; set; }
        public short CargasFamiliares { get; set; }
        public short? TramoAsignacionFamiliar { get; set; }
        public DateTime? FechaContrato { get; set; }
        public short? CodAFC { get; set; }
        public DateTime? FechaAfilicacion { get; set; }
        public short? CodHorario { get; set; }
        public string NumeroLicitacion { get; set; }
        public bool Bloqueado { get; set; }
        public string Observacion { get; set; }
        public string GratificacionGarantizada { get; set; }
        public string SeguroSobrevivencia { get; set; }
        public short CodHaber { get; set; }
        public decimal ValorHaberDescuento { get; set; }
    }
}
