/*
 * Holds one parameter keyed by Codigo, with a description, an observation and one nullable value
 * of each kind: number, text, date and logical.
 */
using System;

namespace GestionRemuneraciones
{
    public class Obj_Parametros
    {
        public int Codigo { get; set; }
        public string Descripcion { get; set; }
        public decimal? ValorNumerico { get; set; }
        public string ValorTexto { get; set; }
        public DateTime? ValorFecha { get; set; }
        public bool? ValorLogico { get; set; }
        public string Observacion { get; set; }
    }
}
