namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// The states of a case's part as the warehouse's part columns hold them (WHPart.GetStatus, PartColumns' status_id)
    /// </summary>
    public static class unscheduledForm
    {
        public static class PartStatus
        {
            public const int received = 0;
            public const int scheduled = 1;
            public const int hold = 2;
            public const int installed = 3;
            public const int forReturn = 4;
            public const int returned = 5;
        }
    }
}
