/*
 * Editor window for one payroll exception, opened blank, on an existing PayRollException, or
 * seeded from a DetailItem line. Each constructor fills the employee list and the operation and
 * labor combos, and preselects entries from the item or the detail. The Loaded flag stops Type
 * selection changes from touching the panels before setup. Choosing a type shows either the
 * employee list or a value box. Saving copies the fields into item, encodes the type-specific
 * choice as a key=value data string, sends it through DataReader.SavePayRollException, caches the
 * returned object in DefaultData, raises Events.SetPEX with item and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using IxroVio.EvenManager;
using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for PEXWindow.xaml
    /// </summary>
    public partial class PEXWindow : Window
    {
        /// <summary>
        /// Source line when the window is opened from a DetailItem. On save its db_reference
        /// becomes item.db_ref; without a detail, db_ref is saved as 0.
        /// </summary>
        public DetailItem detail = null;
        /// <summary>
        /// The object this form edits and saves. The PayRollException constructor replaces it with
        /// the caller's instance, so a save writes into that same instance.
        /// </summary>
        public PayRollException item = new PayRollException();
        /// <summary>
        /// Set to true only after the constructor has filled the user list. Until then
        /// Type_SelectionChanged returns at once, so selection events raised earlier in
        /// construction are ignored.
        /// </summary>
        private bool Loaded = false;
        public PEXWindow()
        {

            this.InitializeComponent();

            SetUserList();
            Loaded = true;

            SetComboFilters();

        }
        /// <summary>
        /// Loads an existing exception: the user list and the combos preselect from item's stored
        /// user_id, labor and operation, and then the text fields and Type are set. Because Loaded
        /// is already true at that point, SetTypeSelect raises Type_SelectionChanged (if the
        /// selection changes), which shows the matching panel.
        /// </summary>
        public PEXWindow(PayRollException _item)
        {

            this.InitializeComponent();

            item = _item;
            SetUserList(true);
            Loaded = true;
            item.type = _item.type;


            SetComboFilters(true);
            Desc.Text = item.description;
            NamePex.Text = item.name;
            SetTypeSelect(item.type);

        }
        /// <summary>
        /// Starts a new exception for a detail line. It copies the line's description, prefixes the
        /// name with 'Exception for ', shows the line's db_reference, and has the combos preselect
        /// the line's labor and operation types.
        /// </summary>
        public PEXWindow(DetailItem _d)
        {

            this.InitializeComponent();
            this.detail = _d;

            Desc.Text =detail.line_description;
            NamePex.Text = "Exception for " + detail.line_description;
            DBREF.Content = detail.db_reference.ToString();

            SetUserList();
            Loaded = true;
            SetComboFilters();

        }
        private void CloseEvent()
        {
            Close();
        }

        public void MClose()
        {
            Close();
        }

        /// <summary>
        /// Handles the title-area buttons by Grid Tag: 1 closes, 2 toggles maximize, and 3 toggles
        /// minimize. Any other tag, or any exception, does nothing.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int tag = 0;
                if(sender is Grid)
                {
                    int.TryParse(((Grid)sender).Tag.ToString(), out int t);
                    tag = t;
                }
                switch (tag)
                {
                    case 1:
                        MClose();
                        break;
                    case 2:
                        if (WindowState == WindowState.Maximized)
                        {
                            WindowState = WindowState.Normal;
                        }
                        else
                        {
                            WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (WindowState == WindowState.Minimized)
                        {
                            WindowState = WindowState.Normal;
                        }
                        else
                        {
                            WindowState = WindowState.Minimized;
                        }
                        break;
                }
            }
            catch { }
        }
        /// <summary>
        /// A left double-click toggles maximize, and every left press then drags the window.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (WindowState == WindowState.Normal)
                {
                    WindowState = WindowState.Maximized;
                }
                else
                {
                    WindowState = WindowState.Normal;
                }

            }

            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Rebuilds both combos. Each gets an 'All' entry tagged with the empty string first, then
        /// one Label per lookup type tagged with its code. A label is selected when its code
        /// matches the detail's value, or item's value when it is true. Choosing 'All' and choosing
        /// nothing both save as the empty string. Errors are swallowed, which can leave a combo
        /// partly filled.
        /// </summary>
        private void SetComboFilters(bool it = false)
        {
            try
            {
                Oper.Items.Clear();
                Labor.Items.Clear();
                Label all_labor = new Label { Foreground = "#FFF".ToBrush(),Content = "All", Tag = "" };
                Labor.Items.Add(all_labor);

                foreach (var o in DefaultData.Instance.LaborTypes)
                {
                    Label lbl = new Label
                    {
                        Foreground = "#FFF".ToBrush(),
                        Content = o.description,
                        Tag = o.code
                    };
                    Labor.Items.Add(lbl);
                    if (detail != null&&detail.labor_type==o.code)
                    {
                        Labor.SelectedItem = lbl;
                    }
                    if (it&&item.labor==o.code)
                    {
                        Labor.SelectedItem = lbl;
                    }
                }
                Label all_oper = new Label { Foreground = "#FFF".ToBrush(), Content = "All", Tag = "" };
                Oper.Items.Add(all_oper);
                foreach (var o in DefaultData.Instance.OperationTypes)
                {
                    Label lbl = new Label
                    {
                        Foreground = "#FFF".ToBrush(),
                        Content = o.description,
                        Tag = o.code
                    };
                    Oper.Items.Add(lbl);
                    if (detail != null && detail.operation_type == o.code)
                    {
                        Oper.SelectedItem = lbl;
                    }
                    if (it && item.operation == o.code)
                    {
                        Oper.SelectedItem = lbl;
                    }
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Selects the first Type entry whose integer tag equals i. If no entry matches, the
        /// current selection is left unchanged.
        /// </summary>
        private void SetTypeSelect(int i)
        {
            foreach (var l in Type.Items)
            {
                if (l.GetIntTag() == i)
                {
                    Type.SelectedItem = l;
                    return;
                }
            }
        }

        /// <summary>
        /// Hides both panels, then reveals the one the selected type uses. KPI_LINE_BONUS shows the
        /// employee list. The two hour-based bonuses show the value box, with Val filled from
        /// item's stored value to two decimals (12.5 shows as 12.50), or cleared if no value is
        /// stored.
        /// </summary>
        private void Type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!Loaded) return;

            UserList.Visibility = Visibility.Collapsed;
            ValueList.Visibility = Visibility.Collapsed;
            switch (Type.SelectedItem.GetIntTag())
            {
                case (int)PEXTypes.KPI_LINE_BONUS:
                    UserList.Visibility = Visibility.Visible;
                    break;
                case (int)PEXTypes.KPI_WORKHOUR_LINE_BONUS:
                case (int)PEXTypes.WORK_HOUR_BONUS:
                    ValueList.Visibility = Visibility.Visible;
                    if(item!=null)
                    {
                        Val.Text = item.GetDoubleData("value", out double doublev) ? doublev.ToString("F2") : "";
                    }
                    break;
                case (int)PEXTypes.NO_ASSIGN:
                default:
                    break;
            }
        }

        /// <summary>
        /// Fills the employee list with three fixed entries first: Shop Profit (tag -3), Shop
        /// Employee (tag -2) and No employee (tag 0). It then adds every user from DefaultData,
        /// showing disabled users in grey. When it is true, the item's stored user_id decides which
        /// row is selected.
        /// </summary>
        private void SetUserList(bool it=false)
        {
            UList.Items.Clear();
            int user_id = 0;
            if (it)
            {
                item.GetIntData("user_id", out user_id);
            }

            Label shop_profit = new Label { Tag = -3, Content = "Shop Profit", Foreground = "#FFF".ToBrushColor() };
            UList.Items.Add(shop_profit);
            Label shop = new Label { Tag = -2, Content = "Shop Employee", Foreground = "#FFF".ToBrushColor() };
            UList.Items.Add(shop);

            Label no_emp = new Label { Tag = 0, Content = "No employee", Foreground = "#FFF".ToBrushColor() };
            UList.Items.Add(no_emp);

            foreach (var u in DefaultData.Instance.GetUsers())
            {
                Label emp = new Label
                {
                    Tag = u.user_id,
                    Content = u.name,
                    Foreground = u.disabled ? "#FF7A7A7A".ToBrushColor() : "#FFF".ToBrushColor()
                };
                UList.Items.Add(emp);
                if (it&&user_id==u.user_id)
                {
                    UList.SelectedItem = emp;
                }
            }
            // Fallback selection when no user row matched. A stored -2 selects Shop Employee, and
            // a stored 0 that GetIntData reports as found selects No employee. Anything else,
            // including -3, an unknown id or no stored value, selects the first row, Shop Profit.
            if (UList.SelectedItem == null)
            {
                if (it && user_id == -2)
                    UList.SelectedItem = shop;
                else if (it && user_id == 0 && item.GetIntData("user_id", out _))
                    UList.SelectedItem = no_emp;
                else
                    UList.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Hiding the save button blocks a second click while the save is awaited. The type is
        /// assigned before CollectData runs because CollectData switches on item.type. The server's
        /// returned object is what gets cached, while the event carries the local item.
        /// </summary>
        private async void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            SaveBtn.Visibility = Visibility.Collapsed;
            item.name = NamePex.Text.Trim();
            item.type = Type.SelectedItem.GetIntTag();
            item.description = Desc.Text;
            item.db_ref = detail != null ? detail.db_reference : 0;
            item.data = CollectData();
            item.operation = Oper.SelectedItem != null ? Oper.SelectedItem.GetStringTag() : "";
            item.labor = Labor.SelectedItem != null ? Labor.SelectedItem.GetStringTag() : "";

            PayRollException resp = await DataReader.SavePayRollException(item);
            DefaultData.Instance.SavePEXItem(resp);
            WFEventManager.Event(this, Events.SetPEX, item);
            Close();
        }
        /// <summary>
        /// Returns the selected entry's integer Tag, for example -2 for Shop Employee. It returns 0
        /// when nothing is selected or the tag is not numeric.
        /// </summary>
        private int GetUserId()
        { 
            int i = 0;
            try
            {
                if (UList.SelectedItem is(Label) && int.TryParse(((Label)UList.SelectedItem).Tag.ToString(),out int t))
                {
                    return t;
                }
            }
            catch { }
            return i;
        }
        /// <summary>
        /// Encodes the type-specific setting as a single key=value string, such as 'user_id=-2' or
        /// 'value=12.50'; other types store an empty string. These are the same keys that
        /// GetIntData and GetDoubleData read when the form reopens on the item.
        /// </summary>
        private string CollectData()
        {
            switch (item.type)
            {
                case (int)PEXTypes.KPI_LINE_BONUS:
                    return "user_id=" + GetUserId();
                case (int)PEXTypes.KPI_WORKHOUR_LINE_BONUS:
                case (int)PEXTypes.WORK_HOUR_BONUS:
                    return "value=" + GetDoubleVal();
                case (int)PEXTypes.NO_ASSIGN:
                default:
                    return "";
            }

        }
        /// <summary>
        /// Text that cannot be parsed becomes 0, so the save writes 'value=0.00'. Parsing and
        /// formatting both use the current culture.
        /// </summary>
        private string GetDoubleVal()
        {
            double.TryParse(Val.Text, out double result);
            return result.ToString("F2");
        }
    }

}
