/*
 * Edits one check list field in place: each input's change handler writes straight into the public
 * Field object, which the owning window collects when saving. isLoaded keeps those handlers silent
 * until the constructor has finished filling the inputs, so setting the loaded values does not
 * write them back.
 */
using IxroVio.Data.CheckList;
using IxroVio.Helpers;
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Settings.miniItems
{
    public partial class CheckListFieldSetting : UserControl
    {
        public CaseCheckListField Field = new CaseCheckListField();
        private bool isLoaded;
        public CheckListFieldSetting()
        {
            InitializeComponent();
            isLoaded = true;
        }
        public CheckListFieldSetting(CaseCheckListField _field)
        {
            InitializeComponent();
            Field = _field;
            FTitle.Text = Field.CaseCheckListFieldTitle;
            FIndex.Text = Field.CaseCheckListFieldIndex.ToString();
            // Any stored Required value above zero shows as checked; afterwards checking stores 1
            // and unchecking stores 0.
            FRequired.IsChecked = (Field.CaseCheckListFieldRequired > 0);
            // The combo box position and the enum's numeric value are used interchangeably here
            // and in FType_SelectionChanged, so the item order must match the enum order.
            FType.SelectedIndex = (int)Field.Type;

            isLoaded = true;
        }

        private void FTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!isLoaded) return;
            Field.CaseCheckListFieldTitle = FTitle.Text; 
        }

        private void FIndex_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!isLoaded) return;
            int index = 0;
            // Text that does not parse as an integer, such as an empty box or "2a", stores 0,
            // while "3" stores 3.
            Field.CaseCheckListFieldIndex = (int.TryParse(FIndex.Text, out index)) ? index : 0;
        }

        private void FType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!isLoaded) return;
            Field.Type = (CaseCheckListFieldType)FType.SelectedIndex;
        }

        private void FRequired_Checked(object sender, RoutedEventArgs e)
        {
            if (!isLoaded) return;
            Field.CaseCheckListFieldRequired = 1;
        }

        private void FRequired_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!isLoaded) return;
            Field.CaseCheckListFieldRequired = 0;
        }

        private void DelField(object sender, RoutedEventArgs e)
        {
            // Removing the row is enough to drop the field, because the window rebuilds Fields
            // only from rows still present when it saves.
            ControlHelper.RemoveFromParent(this);
        }
    }
}
