namespace IxroVio.EvenManager
{
    /// <summary>
    /// The search windows' events (SearchEvents, e.g. a found case picked: SetCaseItem with its envelope id),
    /// handed to every RiseAction listener as WFEventManager does for Events
    /// </summary>
    public class WFSrchEvens
    {
        public delegate void SearchAction(object sender, SearchEvents ev, object data);
        public event SearchAction RiseAction;

        private static WFSrchEvens _instance;
        public static WFSrchEvens Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WFSrchEvens();
                }
                return _instance;
            }
        }

        public static void Event(object sender, SearchEvents ev, object data = null)
        {
            Instance.RiseAction?.Invoke(sender, ev, data);
        }
    }
}
