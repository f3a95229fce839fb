namespace IxroVio.Forms.MessagesHelper
{
    /// <summary>
    /// What a click on a chat user (EstMessageHelper.ChatUserClick) leaves for the messages window to keep:
    /// the chat shown and where its paging stands
    /// </summary>
    public class ChatClick
    {
        public int lastcnt { get; set; }
        public long lastId { get; set; }
        public int usId { get; set; }
        public bool firstClick { get; set; }
        public int ActiveChatUser { get; set; }
    }
}
