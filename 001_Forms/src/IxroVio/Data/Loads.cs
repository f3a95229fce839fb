/*
 * Holds one shared set of loading flags, all false on creation, reached through INS. INS creates
 * the instance on first read. Its setter lets a caller replace that instance, and every later
 * reader of INS then sees the new one.
 */
namespace IxroVio.Data
{
    public class Loads
    {
        public bool LoadItems;
        public bool LoadHistory;
        public bool LoadConf;
        public bool LoadDet;
        public bool LoadParts;
        public bool LoadStaits;
        public bool LoadNotes;
        public bool LoadNTypes;
        public bool LoadCasePars;
        public bool LoadCicle;
        public bool FullLoad;
        static Loads _ins;
        /// <summary>
        /// The instance is made on the first get; setting null makes the next get build a fresh one
        /// with all flags false.
        /// </summary>
        public static Loads INS
        {
            get
            {
                if (_ins == null)
                {
                    _ins = new Loads();
                }
                return _ins;
            }
            set
            {
                _ins = value;
            }
        }

        public Loads()
        {
            LoadItems = false;
            LoadHistory = false;
            LoadConf = false;
            LoadDet = false;
            LoadParts = false;
            LoadStaits = false;
            LoadNotes = false;
            LoadNTypes = false;
            LoadCasePars = false;
            LoadCicle = false;
            FullLoad = false;
        }
        public void StopLoads()
        {
        }
    }
}
