using IxroVio.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// A user to pick from a list: the name, lit while chosen. In a window that gives a task
    /// (isAddAsign) a click chooses the user there.
    /// </summary>
    public partial class PersonItem : UserControl
    {
        public Persons person;
        public int user_id;
        public bool Filtered;
        public bool isAddAsign;

        public PersonItem(Persons p, bool filtered)
        {
            InitializeComponent();
            person = p;
            user_id = p.user_id;
            Filtered = filtered;
            Name.Content = ((p.name ?? "") + " " + (p.lname ?? "")).Trim();
        }

        private void brdName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Filtered = true;
            brdName.Background = "#007FFB".ToBrush();
            if (isAddAsign && Window.GetWindow(this) is FeedForm.TaskWindow tw)
            {
                tw.ChangeSel(person);
            }
        }
    }
}
