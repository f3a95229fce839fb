namespace IxroVio.Data.SLACK
{
    /// <summary>
    /// The kinds of the program's events that SlackHandler.SendWFMessage posts, by the id of their template in the
    /// company's slack_tpls (1 working with a case, 2-4 part invoices, 6 a chat message, 8 a case: the other callers
    /// pass these ids as numbers); the case messages take the ids left between them
    /// </summary>
    public static class WFEventType
    {
        public const int AddedCaseMessage = 5;
        public const int AddedChatMessage = 6;
        public const int AddedCaseNoteMessage = 7;
    }
}
