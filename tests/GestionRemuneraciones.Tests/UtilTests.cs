/*
 * Checks the month-boundary date helpers and the mapping between Tipos enum values and their
 * descriptions.
 */
using System;
using System.Collections.Generic;
using Util;
using Xunit;

namespace GestionRemuneraciones.Tests
{
    public class UtilTests
    {
        [Fact]
        public void DiasMes_PrimerYUltimoDia()
        {
            Assert.Equal(new DateTime(2024, 2, 1), new DiasMes().GetFirstDayOfMonth(new DateTime(2024, 2, 17, 10, 30, 0)));
            // 2024 is a leap year, so the last day of February is the 29th, and the time of day is
            // dropped.
            Assert.Equal(new DateTime(2024, 2, 29), new DiasMes().GetLastDayOfMonth(new DateTime(2024, 2, 17, 10, 30, 0)));
            Assert.Equal(new DateTime(2023, 12, 31), new DiasMes().GetLastDayOfMonth(new DateTime(2023, 12, 1)));
        }

        [Fact]
        public void Tipos_DescripcionYValor()
        {
            Assert.Equal("Vale Vista", Tipos.FormaPago.ValeVista.GetDescription());
            // A value that is not defined in the enum has no description and gives null.
            Assert.Null(((Tipos.Sexo)5).GetDescription());
            Assert.Equal(Tipos.Sexo.Masculino, Tipos.GetValueFromDescription<Tipos.Sexo>("M"));
            Assert.Equal(Tipos.Opciones.Guardar, Tipos.GetValueFromDescription<Tipos.Opciones>("Guardar"));
            // The lookup uses the description ("M"), not the member name, so "Masculino" is not
            // found.
            Assert.Throws<KeyNotFoundException>(() => Tipos.GetValueFromDescription<Tipos.Sexo>("Masculino"));
        }
    }
}
