/*
 * Plain data holder for one Salud record: code, name, abbreviation and Vigente flag.
 */
namespace GestionRemuneraciones
{
    public class Obj_Salud
    {
        public decimal CodSalud { get; set; }
        public string NombreSalud { get; set; }
        public string Abreviacion { get; set; }
        public bool Vigente { get; set; }
    }
}
