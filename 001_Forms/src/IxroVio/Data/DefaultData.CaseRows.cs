using System.Collections.Generic;
using System.Linq;

namespace IxroVio.Data
{
    public partial class DefaultData
    {
        /// <summary>
        /// The params of one estimate line of a case
        /// </summary>
        public List<DetailItemParam> GetDetParam(long envelope_id, int db_reference)
        {
            return details_params.Where(i => i.envelope_id == envelope_id && i.db_reference == db_reference).ToList();
        }

        /// <summary>
        /// The company's user of that id, null when there is none
        /// </summary>
        public Persons GetUsers(int user_id)
        {
            return users.FirstOrDefault(i => i.user_id == user_id);
        }
    }
}
