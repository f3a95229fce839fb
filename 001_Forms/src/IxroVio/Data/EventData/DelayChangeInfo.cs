namespace IxroVio.Data.EventData
{
    /// <summary>
    /// One change the user made that DelayManager saves on the server: a case moved from status FStatus to Status,
    /// or a person (Pid, of list type PType) put on the case Env
    /// </summary>
    public class DelayChangeInfo
    {
        public ChangeType Type { get; set; } = ChangeType.Status;
        public long env_id { get; set; }
        public int Status { get; set; }
        public int FStatus { get; set; }
        public WFItem Env { get; set; }
        public int Pid { get; set; }
        public int PType { get; set; }
    }
}
