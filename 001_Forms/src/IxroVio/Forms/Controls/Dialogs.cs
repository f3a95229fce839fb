namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// A chat between two users (a manager sees it): the one messaged and the one who wrote
    /// </summary>
    public class Dialogs
    {
        public int userr_id { get; set; }
        public int sender_id { get; set; }
    }
}
