namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// The two users of a chat (Dialogs) as MessagesWindow lists it: the one messaged and the one who wrote
    /// </summary>
    public class DialogPersons
    {
        public IxroVio.Data.Persons user;
        public IxroVio.Data.Persons sender;
    }
}
