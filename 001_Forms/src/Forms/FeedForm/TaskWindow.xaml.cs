/*
 * Lets the user pick one person and send them a task with a comment for a given item, then closes.
 * Generate fills two wrap panels from the user list: people found in the item's BtEstList go into
 * wp_Assigned and the rest into wp_NotAssigned. The search box filters both panels by name.
 * ChangeSel takes a selection, remembers the chosen Persons for the send button and clears
 * highlighting from other items. The remaining handlers drive the window's own title bar: close,
 * maximize, minimize and drag.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using System;
using System.Linq;
using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Media3D;
using System.Windows.Shapes;

namespace IxroVio.Forms.FeedForm
{
    /// <summary>
    /// Interaction logic for TaskWindow.xaml
    /// </summary>
    public partial class TaskWindow : Window
    {
        /// <summary>
        /// Stays 0 when the window is built from a WFItem, so CheckUsersEnvelope then returns
        /// false.
        /// </summary>
        public long env_id { get; set; }

        public static int to_user_id { get; set; }

        /// <summary>
        /// CheckByRole compares against this value; it is -1 unless the parameterless constructor
        /// sets it to 2.
        /// </summary>
        public int role { get; set; } = -1;



        private WFItem _env;
        private Persons persons;

        /// <summary>
        /// Sets env_id and role only; Generate is not called, so both panels start empty.
        /// </summary>
        public TaskWindow()
        {
            InitializeComponent();

            env_id = 0;
            role = 2;
        }

        public TaskWindow(long _env_id)
        {
            InitializeComponent();
            this.env_id = _env_id;
            // If the lookup leaves _env null, Generate lists every user as not assigned.
            DefaultData.Instance.GetItem(_env_id, out _env, false, false);

            Generate();
        }

        public TaskWindow(WFItem env)
        {
            InitializeComponent();
            this._env = env;
            Generate();
        }

        private void Generate()
        {
            foreach (Persons usr in DefaultData.Instance.GetUsers(false))
            {
                PersonItem itp = new PersonItem(usr, false);
                itp.isAddAsign = true;

                if (this._env != null && this._env.BtEstList.FirstOrDefault(x => x.user_id == itp.user_id) != null)
                {
                    this.wp_Assigned.Children.Add(itp);
                }
                else
                    this.wp_NotAssigned.Children.Add(itp);

            }
        }





        /// <summary>
        /// Only Persons arguments are acted on. The choice is stored for the send button, and both
        /// panels are cleared of other highlighted items.
        /// </summary>
        public void ChangeSel(Object p)
        {
            if (p is Persons)
            {
                persons = (Persons)p;
                StpSel(persons, wp_Assigned);
                StpSel(persons, wp_NotAssigned);

            }
        }
        /// <summary>
        /// Any item for a different person that is still marked Filtered goes back to unfiltered
        /// with the dark #333333 background. The item for p is left as it is.
        /// </summary>
        private void StpSel(Persons p, WrapPanel stp)
        {

            // setting the selection of the move list------------------------------------------

            foreach (Object b in stp.Children)
            {
                if (b is PersonItem)
                {
                    PersonItem pi = (PersonItem)b;
                    if (pi.person != p && pi.Filtered == true)
                    {
                        pi.Filtered = false;
                        pi.brdName.Background = "#333333".ToBrush();
                    }


                }
            }


        }
        /// <summary>
        /// Reloads the item from DefaultData on each call. Returns true only when env_id is
        /// positive, the item is found and uid appears in its BtEstList.
        /// </summary>
        private bool CheckUsersEnvelope(int uid)
        {
            if (env_id > 0)
            {
                WFItem env;
                if (DefaultData.Instance.GetItem(env_id, out env, false, false))
                {
                    if (env.BtEstList.FirstOrDefault(i => i.user_id == uid) != null)// to indsc user in an envelope
                        return true;
                    else return false;
                }
            }
            else return false;
            return false;
        }

        /// <summary>
        /// Negative ids never match. Otherwise returns true when some loaded user has this id and a
        /// role whose integer value equals role.
        /// </summary>
        private bool CheckByRole(int u)
        {
            if (u < 0) return false;
            foreach (Persons pp in DefaultData.Instance.users)
            {
                if (pp.user_id == u && (int)pp.role == role)
                    return true;
            }
            return false;
        }
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {

                // The sender's Tag picks the action: 1 closes, 2 toggles maximized and 3 toggles
                // minimized. A Tag that does not parse, or a sender of another type, leaves 0 and
                // does nothing; a null Tag throws into the empty catch.
                int _tag = 0;
                if (sender is Ellipse)
                {
                    int _tag1;
                    int.TryParse(((Ellipse)sender).Tag.ToString(), out _tag1);
                    _tag = _tag1;
                }
                if (sender is Line)
                {
                    int _tag1;
                    int.TryParse(((Line)sender).Tag.ToString(), out _tag1);
                    _tag = _tag1;
                }
                if (sender is Grid)
                {
                    int _tag1;
                    int.TryParse(((Grid)sender).Tag.ToString(), out _tag1);
                    _tag = _tag1;
                }

                switch (_tag)
                {
                    case 1:
                        this.Close();
                        break;
                    case 2:
                        if (this.WindowState == System.Windows.WindowState.Maximized)
                        {
                            this.WindowState = System.Windows.WindowState.Normal;
                        }
                        else
                            this.WindowState = System.Windows.WindowState.Maximized;
                        break;
                    case 3:
                        if (this.WindowState == System.Windows.WindowState.Minimized)
                        {
                            this.WindowState = System.Windows.WindowState.Normal;
                        }
                        else
                            this.WindowState = System.Windows.WindowState.Minimized;
                        break;
                }
            }
            catch { }


        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left press starts a window drag; the second press of a double click also toggles
            // between normal and maximized.
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();

            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (this.WindowState == System.Windows.WindowState.Normal)
                    this.WindowState = System.Windows.WindowState.Maximized;
                else
                    this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }



        private async void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Nothing happens until a person is chosen through ChangeSel. The task is sent only
            // for a positive Envelope_id, but the window closes either way once the send has
            // finished.
            if (persons != null)
            {
                if (_env.Envelope_id > 0)
                    await DataReader.SendTask(_env.Envelope_id, persons.role, Comment.Text, persons.user_id);
                Close();
            }
        }

        private void UserList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {

        }

        private void SrchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // hdLabel shows only while the box is empty, and crst only while it has text.
            if (srchText.Text == "")
            {
                hdLabel.Visibility = Visibility.Visible;
            }
            else
            {
                hdLabel.Visibility = Visibility.Hidden;
            }

            if (srchText.Text.Length > 0)
            {
                crst.Visibility = Visibility.Visible;
            }
            else
            {
                crst.Visibility = Visibility.Hidden;
            }

            // Matching ignores case by upper-casing both sides, so "ann" matches "Anna", and empty
            // text matches every name. Hidden items still keep their place in the wrap panel.
            foreach (var u in wp_Assigned.Children)
            {
                if (u is PersonItem)
                {
                    PersonItem cc = (PersonItem)u;
                    if (cc.Name.Content.ToString().ToUpper().Contains(srchText.Text.ToUpper()))
                    {
                        cc.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        cc.Visibility = Visibility.Hidden;
                    }
                }
            }

            foreach (var u in wp_NotAssigned.Children)
            {
                if (u is PersonItem)
                {
                    PersonItem cc = (PersonItem)u;
                    if (cc.Name.Content.ToString().ToUpper().Contains(srchText.Text.ToUpper()))
                    {
                        cc.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        cc.Visibility = Visibility.Hidden;
                    }
                }


            }
        }

        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clearing the text raises TextChanged, which shows every item again and hides crst.
            srchText.Text = "";
        }
    }
}
