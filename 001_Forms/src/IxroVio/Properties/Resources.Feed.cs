using System.Drawing;

namespace IxroVio.Properties
{
    /// <summary>
    /// The program's pictures (the first commit does not hold the art: each is a blank placeholder)
    /// </summary>
    public static partial class Resources
    {
        public static Bitmap event_status => new Bitmap(48, 48);
        public static Bitmap event_assignment => new Bitmap(48, 48);
        public static Bitmap event_task => new Bitmap(48, 48);
        public static Bitmap event_part => new Bitmap(48, 48);
        public static Bitmap wf_ic_notif_cutin => new Bitmap(48, 48);
    }
}
