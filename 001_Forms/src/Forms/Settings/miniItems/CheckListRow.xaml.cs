/*
 * Lists one saved check list by name and type, with buttons to edit it in a modal CheckListWindow
 * or to delete it after confirmation.
 */
using IxroVio.Data;
using IxroVio.Data.CheckList;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Settings.miniItems
{
    /// <summary>
    /// Interaction logic for CheckListRow.xaml
    /// </summary>
    public partial class CheckListRow : UserControl
    {
        public CaseCheckList CList = new CaseCheckList();
        public CheckListRow(CaseCheckList _clist)
        {
            InitializeComponent();
            CList = _clist;
            Name.Content = CList.CaseCheckListName;
            Type.Content = CList.Type.ToString();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var cw = new CheckListWindow(CList);
            cw.ShowDialog();
        }

        private async void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if(WMessageBox.Show("Are you sure want ot delete this check list?", true, true, false) == DialogResult.OK)
            {
                // SetCheckList is called with true as its second argument, and the row is removed
                // from its parent whatever boolean the call returns.
                await DataReader.SetCheckList(CList, true);
                ControlHelper.RemoveFromParent(this);
            }
        }
    }
}
