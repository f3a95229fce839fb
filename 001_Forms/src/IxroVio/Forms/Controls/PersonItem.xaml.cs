using IxroVio.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// A user in a list: the user's abbreviation in the user's colour, the name and the hours assigned.
    /// On the board it is dragged onto a case to put the user on it; in a window that picks users
    /// (isAddAsign, isCstmAssign) a click chooses it, lit while chosen; elsewhere a double click opens the user's
    /// camera and phone extension (UserCamWindow).
    /// </summary>
    public partial class PersonItem : UserControl
    {
        public Persons person;
        public int user_id;
        public string abbr;
        public Brush color;
        public bool Filtered;
        public bool isAddAsign;
        public bool isCstmAssign;

        public PersonItem(Persons p, bool filtered)
        {
            InitializeComponent();
            person = p;
            user_id = p.user_id;
            abbr = p.abbr;
            color = p.color;
            Filtered = filtered;
            tAbbr.Text = abbr;
            brdAbbr.Background = color ?? Brushes.Gray;
            Name.Content = ((p.name ?? "") + " " + (p.lname ?? "")).Trim();
        }

        /// <summary>
        /// Shows the hours of the estimate lines assigned to the user
        /// </summary>
        public void SetHrs(double hours)
        {
            hrs.Content = hours > 0 ? hours.ToString("0.#") + " h" : "";
        }

        private void brdName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Filtered = true;
            brdName.Background = "#007FFB".ToBrush();
            if (e.ClickCount == 2 && !isAddAsign && !isCstmAssign)
                new mForms.UserCamWindow(user_id).Show();
            if (isAddAsign && Window.GetWindow(this) is FeedForm.TaskWindow tw)
            {
                tw.ChangeSel(person);
            }
        }

        private void PersonItem_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragDrop.DoDragDrop(this, new DataObject(DataFormats.Locale, this), DragDropEffects.Copy);
            }
        }
    }
}
