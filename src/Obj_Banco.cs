/*
 * Plain data holder for one bank: code, name and Vigente flag.
 */
namespace GestionRemuneraciones
{
    public class Obj_Banco
    {
        public decimal CodBanco { get; set; }
        public string Banco { get; set; }
        public bool Vigente { get; set; }
    }
}
