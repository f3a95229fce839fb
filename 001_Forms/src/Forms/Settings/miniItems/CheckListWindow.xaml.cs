/*
 * Edits a new or existing check list. The window fills the name, type, target bucket and field
 * rows from a CaseCheckList, and Save copies them back before storing the list through
 * DataReader.SetCheckList. Field rows are CheckListFieldSetting controls inside FieldList, and
 * their order at save time becomes the order of Fields. Roles pass through CRoles unchanged unless
 * something sets that property. The header region gives the borderless window its close, maximize
 * and minimize buttons, double-click maximizing and dragging.
 */
using IxroVio.Data;
using IxroVio.Data.CheckList;
using IxroVio.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Settings.miniItems
{
    public partial class CheckListWindow : Window
    {
        #region HEADER CLOSE/MAX/MIN BTN REGION
        private void CloseEvent()
        {
            Close();
        }

        // close window
        public void MClose()
        {
            Close();
        }

        /// <summary>
        /// The clicked Grid's Tag picks the action: 1 closes, 2 toggles maximized and 3 toggles
        /// minimized. A missing or non-numeric tag leaves 0 and does nothing, and any exception
        /// here is swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int iClickedItem = 0;
                if (sender is Grid)
                {
                    if (Int32.TryParse((sender as Grid).Tag.ToString(), out iClickedItem))
                    {

                    }
                }

                switch (iClickedItem)
                {
                    case 1: MClose(); break;//exit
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

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left double-click maximizes from Normal and returns to Normal from any other
            // state; every left press, the double-click included, then starts a drag.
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
                DragMove();
        }
        #endregion
        public string CRoles { get; set; } = "";
        CaseCheckList CList = new CaseCheckList();
        /// <summary>
        /// With no list given, the empty CaseCheckList is edited and the bucket box is always
        /// filled.
        /// </summary>
        public CheckListWindow()
        {
            InitializeComponent();
            SetBuckets();
        }
        public CheckListWindow(CaseCheckList _clist)
        {
            InitializeComponent();
            CList = _clist;
            CName.Text = CList.CaseCheckListName;
            CType.SelectedIndex = (int)CList.Type;
            // SetObject reads CList.Type rather than CType, so the bucket choices appear only for
            // lists stored as FromBucket or ToBucket, and for other types CObject stays empty.
            SetObject();
            CRoles = CList._roles;
            SetFields();
        }
        private void SetFields()
        {
            foreach (CaseCheckListField _field in CList.Fields)
            {
                var _crow = new CheckListFieldSetting(_field);
                FieldList.Children.Add(_crow);
            }
        }
        private void SetObject()
        {
            switch (CList.Type)
            {
                case CaseCheckListType.FromBucket:
                case CaseCheckListType.ToBucket:
                    SetBuckets();
                    break;
            }
        }
        private void SetBuckets()
        {
            CObject.Items.Clear();
            foreach (var bucket in StatusConfig.Instance.List)
            {
                Label Businit = new Label()
                {
                    Content = bucket.Name,
                    Tag = bucket.status_id,
                    Foreground = "#FFF".ToBrushColor()
                };
                CObject.Items.Add(Businit);
                // The bucket whose status_id equals CaseCheckObjectId becomes the selection; with
                // no match, the check after the loop falls back to the first item.
                if(CList.CaseCheckObjectId == bucket.status_id)
                {
                    CObject.SelectedItem = Businit;
                }
            }
            if(CObject.SelectedItem == null)
            {
                CObject.SelectedIndex = 0;
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var _field = new CheckListFieldSetting();
            // New rows go to the top, so after saving they come first in Fields.
            FieldList.Children.Insert(0, _field);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // The window is hidden rather than closed while the asynchronous save runs; Save
            // closes it on success, or makes it visible again and shows the error.
            this.Hide();
            Save();
        }

        private async void Save()
        {
            try
            {
                CList.CaseCheckListName = CName.Text;
                CList.Type = (CaseCheckListType)CType.SelectedIndex;
                // The selected Label's Tag carries the bucket status_id set in SetBuckets.
                CList.CaseCheckObjectId = ControlHelper.GetIntTag(CObject.SelectedItem);
                CList._roles = CRoles;
                // Fields is cleared and rebuilt from the rows still present, so removed rows are
                // dropped and any other child of FieldList is skipped.
                CList.Fields.Clear();
                foreach (var field in FieldList.Children)
                {
                    if (field is CheckListFieldSetting)
                    {
                        var cf = (CheckListFieldSetting)field;
                        CList.Fields.Add(cf.Field);
                    }
                } 
                // A false result is turned into an exception so it follows the same error path as
                // a thrown one.
                if (!await DataReader.SetCheckList(CList))
                    throw new Exception("The check list was not saved");
                Close();
            }
            catch (Exception ex)
            {
                this.Visibility = Visibility.Visible;
                MessageBox.Show(this, ex.Message, "Check list", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
