/*
 * Shows one user's name and a sum to two decimals, highlights itself while the mouse is over it,
 * and opens a modal AddPayRollItemWindow for that user and the type given to the constructor.
 */
using IxroVio.Data;
using IxroVio.Forms.WHouse.Items;
using System;
using System.Windows;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// Interaction logic for UserPaydRow.xaml
    /// </summary>
    public partial class UserPaydRow
    {
        int user_id;
        double summ;
        /// <summary>
        /// The constructor always overwrites this default.
        /// </summary>
        int type = 1;
        public UserPaydRow(int u, int t, double s)
        {
            InitializeComponent();
            user_id = u;
            summ = s;
            type = t;
            Uname.Content = DefaultData.Instance.GetNameOfUser(user_id);
            USumm.Content = summ.ToString("F2");
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            mBorder.Background = ((String)"#7F555353").ToBrushColor();
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            mBorder.Background = null;
        }

        private void AddPayRoll_Click(object sender, RoutedEventArgs e)
        {
            AddPayRollItemWindow win = new AddPayRollItemWindow(user_id, type);
            win.ShowDialog();
        }
    }
}
