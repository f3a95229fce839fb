/*
 * Three plain classes: Staitments has no members, StaitmenInfo describes one statement entry by
 * id, index, name and group, and StaitmentItem ties such an entry to an envelope.
 */
namespace IxroVio.Data.DataInfo
{
    public class Staitments
    {
        public Staitments() { }
    }

    public class StaitmenInfo
    {
        public StaitmenInfo() { }
        public int id { get; set; }
        public int index { get; set; }
        public string Name { get; set; }
        public int Group { get; set; }
    }

    public class StaitmentItem
    {
        /// <summary>
        /// Copies index, Name and Group from item, stores item.id as statement_id and sets id to 0;
        /// item must not be null.
        /// </summary>
        public StaitmentItem(long envelope_id, StaitmenInfo item)
        {
            this.id = 0;
            this.envelope_id = envelope_id;
            this.statement_id = item.id;
            this.index = item.index;
            this.Name = item.Name;
            this.Group = item.Group;
        }

        public StaitmentItem() { }

        public int id { get; set; }
        public long envelope_id { get; set; }
        public int statement_id { get; set; }
        public int index { get; set; }
        public string Name { get; set; }
        public int Group { get; set; }
    }
}
