/*
 * Plain record for one prec entry: its id, position index, code, description and number of
 * pictures to make.
 */
namespace IxroVio.Data
{
    public class PrecItem
    {

        public int prec_id { get; set; }

        public int idx { get; set; }

        public string code { get; set; }

        public string desc { get; set; }

        public int pictures_to_make { get; set; }

    }
}
