/*
 * Holds five counters p, e, s, i and c plus a sixth, u, with constructors that zero them or fill
 * them from an int array.
 */
namespace IxroVio.Data
{
    public class PESIC
    {
        public int p { get; set; }
        public int e { get; set; }
        public int s { get; set; }
        public int i { get; set; }
        public int c { get; set; }
        public int u { get; set; }
        public PESIC()
        {
            this.p = 0;
            this.e = 0;
            this.s = 0;
            this.i = 0;
            this.c = 0;
        }

        /// <summary>
        /// Needs at least five entries and maps them in order to p, e, s, i and c, ignoring any
        /// extras; a shorter array gives all zeros. u is never set here and stays 0.
        /// </summary>
        public PESIC(int[] counts)
        {
            if(counts.Length > 4)
            {
                this.p = counts[0];
                this.e = counts[1];
                this.s = counts[2];
                this.i = counts[3];
                this.c = counts[4];
            }
            else
            {
                this.p = 0;
                this.e = 0;
                this.s = 0;
                this.i = 0;
                this.c = 0;
            }
        }
    }
}
