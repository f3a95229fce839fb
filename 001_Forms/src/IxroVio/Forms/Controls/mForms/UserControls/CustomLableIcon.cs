using IxroVio.Data;
using IxroVio.EvenManager;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Controls.mForms.UserControls
{
    /// <summary>
    /// A status in the Move to window: its name (the case's present status marked); a click moves the case there
    /// </summary>
    public class CustomLableIcon : UserControl
    {
        public new Label Name;
        private readonly int status_id;
        private readonly WFItem env;

        public CustomLableIcon(string name, int id, WFItem env, string curStat)
        {
            status_id = id;
            this.env = env;
            Name = new Label { Content = name, FontSize = 16, Padding = new Thickness(8, 4, 8, 4) };
            bool current = name == curStat;
            Content = new Border
            {
                Background = current ? "#017FFB".ToBrush() : "#333333".ToBrush(),
                CornerRadius = new CornerRadius(3),
                Child = Name
            };
            Name.Foreground = current ? System.Windows.Media.Brushes.White : "#979797".ToBrush();
            Cursor = Cursors.Hand;
            MouseLeftButtonUp += CustomLableIcon_MouseLeftButtonUp;
        }

        private void CustomLableIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (env == null || env.Status == status_id)
                return;
            CheckLists.CCHeckListWindow.OpenForMove(env.Envelope_id, env.Status, status_id);
            DefaultData.Instance.SetStatus(status_id, env.Envelope_id);
            DefaultData.Instance.Setdate(env.Envelope_id);
            WFEventManager.Event(this, Events.MoveToClicked, env.Envelope_id);
        }
    }
}
