/*
 * Lets the user pick the owner user of one case. Generate lists every user returned by
 * GetUsers(false) as a label whose Tag holds user_id, greys out disabled users, and SetItem
 * preselects the current owner. Save sends the new owner through DataReader.SetOwnerUser only when
 * it differs, then closes.
 */
using System.CodeDom.Compiler;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.ViewModels;

namespace IxroVio.Forms.CaseControls.MiniForms {
    /// <summary>
    /// Interaction logic for ChangeOwnerUser.xaml
    /// </summary>
    public partial class ChangeOwnerUser : System.Windows.Window, IComponentConnector
    {
        
     /// <summary>
     /// The case being edited; Save writes owner_user on this same object before sending it.
     /// </summary>
     WFItem env;
        public ChangeOwnerUser(WFItem _env) {
            this.InitializeComponent();
            this.DataContext = ViewModels.LanguageVM.INS;
            env = _env;
            Generate();
        }

        void CloseEvent() {
            this.Close();
        }

        public void MClose() {
            this.Close();
        }

        /// <summary>
        /// The clicked Grid's Tag picks the action: 1 closes, 2 toggles maximized, 3 toggles
        /// minimized; anything else does nothing.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e) {


            try {
                int cid = 0;

                if (sender is System.Windows.Controls.Grid) {
                    int.TryParse((sender as System.Windows.Controls.Grid).Tag.ToString(), out cid);
                }

                switch (cid) {
                    case 0:
                        break;
                    case 1:
                        this.MClose();
                        break;
                    case 2:
                        if (this.WindowState == System.Windows.WindowState.Maximized) {
                            this.WindowState = System.Windows.WindowState.Normal;
                        }
                        else {
                            this.WindowState = System.Windows.WindowState.Maximized;
                        }
                        break;
                    case 3:

                        if (this.WindowState == System.Windows.WindowState.Minimized) {
                            this.WindowState = System.Windows.WindowState.Normal;
                        }
                        else {
                            this.WindowState = System.Windows.WindowState.Minimized;
                        }
                        break;
                }

            }
            catch { }

        }

        /// <summary>
        /// A left double click toggles Normal and Maximized; every left press then drags the
        /// window.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e) {
            if (e.ChangedButton == MouseButton.Left) {
                if (e.ClickCount == 2) {

                    if (this.WindowState == System.Windows.WindowState.Normal) {
                        this.WindowState = System.Windows.WindowState.Maximized;
                    }
                    else {
                        this.WindowState = System.Windows.WindowState.Normal;
                    }

                }
            }
            if (e.ChangedButton == MouseButton.Left) {
                this.DragMove();
            }
        }

        /// <summary>
        /// Each entry reads as name, last name in brackets and role name, for example "Ann(Lee) - "
        /// followed by the role; disabled users stay selectable and only the color differs.
        /// </summary>
        void Generate() {
            CHOWNER.Items.Clear();
            foreach (var act in DefaultData.Instance.GetUsers(false)) {
                Label item = new Label() {
                    Tag = act.user_id,
                    Foreground = act.disabled ? "#FF7A7A7A".ToBrush() : "#FFF".ToBrush(),
                    Content = act.name + "(" + act.lname + ") - " + DefaultData.GetRoleName(act.role)
                };
                CHOWNER.Items.Add(item);
            }
            SetItem();
        }

        /// <summary>
        /// Stops at the first label whose Tag parses to the case's owner_user; with no match
        /// nothing is selected.
        /// </summary>
        void SetItem() {
            foreach (Label child in CHOWNER.Items) {
                int re = 0;
                if (child is Label && int.TryParse((child as Label).Tag.ToString(), out re) && re == env.owner_user) {
                    CHOWNER.SelectedItem = child;
                    break;
                }
            }
        }

        /// <summary>
        /// Nothing is saved when no item is selected or its Tag does not parse; the window closes
        /// in every case.
        /// </summary>
        private void Save_Click(object sender, System.Windows.RoutedEventArgs e) {
            int old_usr = env.owner_user;
            int n_usr = 0;
            if(CHOWNER.SelectedItem is Label && int.TryParse((CHOWNER.SelectedItem as Label).Tag.ToString(), out n_usr)){
                if (n_usr != old_usr) {
                    // Zero or a negative id keeps the old owner, so with old 5 and picked 0 the
                    // case stays at 5 but SetOwnerUser is still called.
                    env.owner_user = n_usr > 0 ? n_usr : old_usr;
                    DataReader.SetOwnerUser(env);
                }
                else {
                    this.Close();
                }

            }
            this.Close();
        }
    }
}
