namespace IxroVio.Data
{
    /// <summary>
    /// The case states the schedule tells apart: a case just registered (status 0, not yet dropped off: an
    /// opportunity to schedule its drop-off) and a completed one (its pick-up to schedule)
    /// </summary>
    public static class WFStates
    {
        public enum Status
        {
            Registered = 0,
            Completed = WFStatus.Completed
        }
    }
}
