namespace IxroVio.EvenManager
{
    /// <summary>
    /// One hub for the program's events: Event() hands (sender, event, data) to every RiseAction listener.
    /// </summary>
    public class WFEventManager
    {
        public delegate void EventAction(object sender, Events ev, object data);
        public event EventAction RiseAction;

        private static WFEventManager _instance;
        public static WFEventManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new WFEventManager();
                }
                return _instance;
            }
        }

        public static void Event(object sender, Events ev, object data = null)
        {
            Instance.RiseAction?.Invoke(sender, ev, data);
        }
    }
}
