/*
 * Shows who a detail line, identified by env and db_ref, is assigned to, and offers a context menu
 * that removes that assignment. The label comes from a few special ids or from a lookup in the
 * active and disabled user lists. Removal deletes one parameter in both DefaultData.Instance and
 * DataReader, detaches the control, and raises SetCaseBTTotals so totals can be recomputed.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using IxroVio.ViewModels;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    public partial class AssignPerson : UserControl
    {
        public long env;
        public int db_ref;
        public int user_id;

        /// <summary>
        /// Chooses which parameter removal deletes: assign_leftovers when true, assigned_user
        /// otherwise.
        /// </summary>
        public bool IsLeftOvers { get; set; }

        public AssignPerson(long _env, int dbf, int uid)
        {
            this.InitializeComponent();

            this.DataContext = LanguageVM.INS;

            this.env = _env;
            this.db_ref = dbf;
            this.user_id = uid;

            this.SetUser();
        }

        private void SetUser()
        {
            // Special ids: 0 is no employee, -2 is the shop employee and -3 is shop profit.
            if (user_id == 0)
            {
                PName.Content = "No Employee";
                return;
            }
            if (user_id == -2)
            {
                PName.Content = "Shop Employee";
                return;
            }

            if (user_id == -3)
            {
                PName.Content = "Shop Profit";
                return;
            }

            // Disabled users are checked too, so their names still appear. An id found in neither
            // list, such as -1, leaves PName unset.
            if (DefaultData.Instance.users.FirstOrDefault(i => i.user_id == (int)user_id) != null)
            {
                PName.Content = DefaultData.Instance.GetNameOfUser((int)user_id);
                return;
            }

            if (DefaultData.Instance.disabled_users.FirstOrDefault(i => i.user_id == (int)user_id) != null)
            {
                PName.Content = DefaultData.Instance.GetNameOfUser((int)user_id);
                return;
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsLeftOvers == true)
            {
                DefaultData.Instance.DeleteDetParam(this.env, this.db_ref, "assign_leftovers");
                DataReader.DeleteDetParam(this.env, this.db_ref, "assign_leftovers");
            }
            else
            {
                DefaultData.Instance.DeleteDetParam(this.env, this.db_ref, "assigned_user");
                DataReader.DeleteDetParam(this.env, this.db_ref, "assigned_user");
            }
            // The parameter is already deleted at this point, so a failure while detaching or
            // raising the event is swallowed without undoing the deletion.
            try
            {
                ControlHelper.RemoveFromParent(this);
                WFEventManager.Event(null, Events.SetCaseBTTotals, null);
            }
            catch { }
        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A click opens the border's context menu, and marking it handled stops it
                // bubbling further. If there is no menu, the exception is caught and nothing
                // happens.
                e.Handled = true;
                ((Border)sender).ContextMenu.IsOpen = true;
            }
            catch { }
        }
    }
}
