namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// The user of a chat that a chat list entry (EstChatUser) hands on when it is clicked
    /// </summary>
    public class UserInfo
    {
        public int Id { get; set; }
        public string Name { get; set; } = "";
    }
}
