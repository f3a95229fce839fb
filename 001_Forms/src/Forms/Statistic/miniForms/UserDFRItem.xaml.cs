/*
 * Row control for one user's three hour totals, drawn as bars with labels formatted to two
 * decimals plus " hrs".
 */
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Statistic.miniForms
{
    /// <summary>
    /// Логика взаимодействия для UserDFRItem.xaml
    /// </summary>
    public partial class UserDFRItem : UserControl
    {
        public int user;
        public string userName = "";
        public double green = 0;
        public double orange = 0;
        public double rest = 0;
        public int user_id = 0;
        public UserDFRItem()
        {
            InitializeComponent();
        }
        public UserDFRItem(int user, string userName, double green, double orange, double rest)
        {
            InitializeComponent();
            // Only user_id and userName are stored; the user, green, orange and rest fields keep
            // their defaults.
            user_id = user;
            this.userName = userName;
            UserName.Content = userName;
            // Each bar is 8 units wide per hour and capped at 800: 12.5 hours gives 100, 120 hours
            // gives 800; zero or negative hours leave the XAML width.
            double sz = 8 * green;
            if (sz > 0)
                Green.Width = sz <= 800 ? sz : 800;
            sz = 8 * orange;
            if (sz > 0)
                Orange.Width = sz <= 800 ? sz : 800;
            sz = 8 * rest;
            if (sz > 0)
                Rest.Width = sz <= 800 ? sz : 800;
            GreenLabel.Content = green.ToString("F2") + " hrs";
            OrangeLabel.Content = orange.ToString("F2") + " hrs";
            RestLabel.Content = rest.ToString("F2") + " hrs";
        }
    }
}
