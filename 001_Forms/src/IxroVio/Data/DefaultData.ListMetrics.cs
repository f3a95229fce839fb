using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data
{
    public partial class DefaultData
    {
        /// <summary>
        /// The cases with a message from their customer among the dialog messages read (DataReader.ReadMessges):
        /// the case list marks them (ListItem.dn_msges)
        /// </summary>
        public List<long> GetCasesDM()
        {
            return DMeassages.Where(m => m.InBound).Select(m => m.envelope_id).Distinct().ToList();
        }
    }
}
