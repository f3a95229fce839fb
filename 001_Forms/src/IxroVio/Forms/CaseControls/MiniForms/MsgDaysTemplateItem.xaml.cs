using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// A template field for a date some days from the message's day: -/+ set the days, a click on
    /// mButton puts {+Nd} / {-Nd} into the template
    /// </summary>
    public partial class MsgDaysTemplateItem : UserControl
    {
        private int days;
        public int Days
        {
            get { return days; }
            set { days = value; mButton.Content = "Date " + (days >= 0 ? "+" : "-") + System.Math.Abs(days) + "d"; }
        }

        public MsgDaysTemplateItem()
        {
            InitializeComponent();
            Days = 0;
        }

        private void Minus_Click(object sender, RoutedEventArgs e)
        {
            Days--;
        }

        private void Plus_Click(object sender, RoutedEventArgs e)
        {
            Days++;
        }
    }
}
