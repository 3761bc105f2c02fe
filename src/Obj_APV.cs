/*
 * Plain data holder for one APV record: its codes, name, type and Vigente flag.
 */
namespace GestionRemuneraciones
{
    public class Obj_APV
    {
        public decimal CodAPV { get; set; }
        public string CodPrevired { get; set; }
        public string NombreAPV { get; set; }
        public string TipoAPV { get; set; }
        public bool Vigente { get; set; }
    }
}
