/*
 * Holds a reference and type pair together with a prec_id; the two-argument constructor sets
 * prec_id to 0 for tags that have none.
 */
namespace IxroVio.Data
{
    public class CombPrecTag
    {
        public CombPrecTag(int referecne, int type, int prec_id)
        {
            this.referecne = referecne;
            this.prec_id = prec_id;
            this.type = type;
        }

        public CombPrecTag(int referecne, int type)
        {
            this.referecne = referecne;
            this.prec_id = 0;
            this.type = type;
        }

        public int referecne { get; set; }
        public int type { get; set; }
        public int prec_id { get; set; }
    }
}
