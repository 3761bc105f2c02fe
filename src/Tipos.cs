/*
 * Holds enums for payroll choices, and many members carry a DescriptionAttribute holding a short
 * code or label. The two helpers use reflection to convert between an enum value and that
 * description, in both directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace GestionRemuneraciones
{
    public static class Tipos
    {
        /// <summary>
        /// Explicit numbers from 0 to 11, so each option keeps its integer even if members are
        /// reordered.
        /// </summary>
        public enum Opciones { Insertar=0, Actualizar=1, Eliminar=2, Anular=3, Imprimir=4, Ver=5, Admin=6, Rango=7, FinesSemana=8, Trazabilidad=9, Guardar=10, XmlUpdate = 11 }
        public enum Monedas { [Description("Peso")]
        PESO = 0, [Description("UF")] UF = 1, [Description("UTM")] UTM = 2 }
        public enum TipoContrato { [Description("P")]
        Parcial = 0, [Description("I")] Indefinido = 1 }
        /// <summary>
        /// No explicit numbers, so the values run 0 to 3 in declaration order. The descriptions are
        /// the one-letter codes C, D, S and V.
        /// </summary>
        public enum EstadoCivil { [Description("C")]
        CASADO, [Description("D")] DIVORCIADO, [Description("S")] SOLTERO, [Description("V")] VIUDO }
        public enum Sexo { [Description("F")]
        Femenino, [Description("M")] Masculino }
        public enum Sino { [Description("S")]
        Si, [Description("N")] No }
        public enum SueldoBase { [Description("Sueldo Minimo")]
        SueldoMinimo }
        public enum FormaPago { [Description("Cheque")]
        Cheque=0, [Description("Servipag")]Servipag = 1, [Description("Tarjeta")]Tarjeta = 2, [Description("Vale Vista")]ValeVista = 3 }
        /// <summary>
        /// Starts at 1, so default(FormaPagoAPV), which is 0, matches no named member.
        /// </summary>
        public enum FormaPagoAPV { [Description("Directa")]
        Directa=1, [Description("Indirecta")]Indirecta = 2 }
        public enum TiposAPV
        {
            [Description("AFP")]
            AFP, [Description("Cias Seguros de Vida")]
            Seguros, [Description("Fondos Mutuos")]
            FondoMutuo, [Description("Corredores de Bolsa")]
            CorredoresBolsa, [Description("Bancos")]
            Bancos
        };
        public enum TipoBusqueda { [Description("Personal")]
        Personal }
    /// <summary>
    /// Extension method. It returns null when the value is not a named member, for example
    /// (FormaPagoAPV)0, or when the member has no Description. Example: Sexo.Masculino goes through
    /// GetName to "Masculino", then to its field, then to "M".
    /// </summary>
    public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();
            string name = Enum.GetName(type, value);
            if (name != null)
            {
                FieldInfo fieldInfo = type.GetField(name);
                if (fieldInfo != null)
                {
                    DescriptionAttribute descriptionAttribute = Attribute.GetCustomAttribute(fieldInfo, typeof(DescriptionAttribute)) as DescriptionAttribute;
                    if (descriptionAttribute != null)
                    {
                        return descriptionAttribute.Description;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the type's public fields and returns the first one whose Description equals
        /// descripcion exactly, with case mattering. Fields without a Description are matched on
        /// their name instead. Example: GetValueFromDescription&lt;Tipos.EstadoCivil&gt;("S")
        /// returns SOLTERO.
        /// </summary>
        public static T GetValueFromDescription<T>(string descripcion)
        {
            var type = typeof(T);
            // Only enum types are accepted; any other T throws before the search starts.
            if (!type.IsEnum) throw new InvalidOperationException();
            foreach (var field in type.GetFields())
            {
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == descripcion)
                        return (T)field.GetValue(null);
                }
                else
                {
                    if (field.Name == descripcion)
                        return (T)field.GetValue(null);
                }
            }

            // Reached when no field matched. The message names T to help locate the failing
            // lookup.
            throw new KeyNotFoundException($"No se encuentra un ítem que contenga la descripción proporcionada ({typeof(T)})");
        }
    }
}
