/*
 * Lets the user pick the insurance for one case. Generate fills the CHOWNER list with one label
 * per insurance, its Tag holding the insurance id, and SetItem preselects the case's current
 * insurance. Save sends the new id through DataReader.SetInsurance only when it differs from the
 * current one, then closes.
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.ViewModels;

namespace IxroVio.Forms.CaseControls.MiniForms {
    /// <summary>
    /// Interaction logic for ChangeIns.xaml
    /// </summary>
    public partial class ChangeIns : System.Windows.Window, IComponentConnector
    {
        /// <summary>
        /// The case being edited; Save writes insurance_id on this same object before sending it.
        /// </summary>
        WFItem env;
        public ChangeIns(WFItem _env) {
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

                if (sender is Grid) {
                    int.TryParse((sender as Grid).Tag.ToString(), out cid);
                }

                switch (cid) {
                    case 0:
                        break;
                    case 1:
                        this.MClose();
                        break;
                    case 2:
                        if (this.WindowState == WindowState.Maximized) {
                            this.WindowState = WindowState.Normal;
                        }
                        else {
                            this.WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3:

                        if (this.WindowState == WindowState.Minimized) {
                            this.WindowState = WindowState.Normal;
                        }
                        else {
                            this.WindowState = WindowState.Minimized;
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

                    if (this.WindowState == WindowState.Normal) {
                        this.WindowState = WindowState.Maximized;
                    }
                    else {
                        this.WindowState = WindowState.Normal;
                    }

                }
            }
            if (e.ChangedButton == MouseButton.Left) {
                this.DragMove();
            }
        }

        /// <summary>
        /// Clearing first lets the list be rebuilt without duplicates. An insurance with an empty
        /// name is shown as "Unsigned".
        /// </summary>
        void Generate() {
            CHOWNER.Items.Clear();
            foreach (var act in DefaultData.Instance.Insurances) {
                Label item = new Label() {
                    Tag = act.id,
                    Foreground = "#FFFFFF".ToBrush(),
                    Content = act.name.Length > 0 ? act.name : "Unsigned"
                };
                CHOWNER.Items.Add(item);
            }
            SetItem();
        }

        /// <summary>
        /// Stops at the first label whose Tag parses to the case's insurance_id; with no match
        /// nothing is selected.
        /// </summary>
        void SetItem() {
            foreach (Label child in CHOWNER.Items) {
                int re = 0;
                if (child is Label && int.TryParse((child as Label).Tag.ToString(), out re) && re == env.insurance_id) {
                    CHOWNER.SelectedItem = child;
                    break;
                }
            }
        }

        /// <summary>
        /// Nothing is saved when no item is selected or its Tag does not parse; the window closes
        /// in every case.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e) {
            int old_usr = env.insurance_id;
            int n_usr = 0;
            if (CHOWNER.SelectedItem is Label && int.TryParse((CHOWNER.SelectedItem as Label).Tag.ToString(), out n_usr)) {
                if (n_usr != old_usr) {
                    // A negative id keeps the old value, so with old 3 and picked -1 the case
                    // stays at 3 but SetInsurance is still called.
                    env.insurance_id = n_usr >= 0 ? n_usr : old_usr;
                    DataReader.SetInsurance(env);
                }
                else {
                    this.Close();
                }
            }
            this.Close();
        }
    }
}
