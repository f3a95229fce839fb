/*
 * Editable name/value row for a case parameter that records what happened to it through IsNew,
 * IsEdit and IsDelete flags, and keeps the current name in par and value in val.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Interaction logic for EditCaseParamRow.xaml
    /// </summary>
    public partial class EditCaseParamRow : UserControl
    {
        public bool IsEdit = false;
        public bool IsDelete = false;
        public bool IsNew = false;

        public string par = "";
        public string val = "";

        public EditCaseParamRow(string _par, string _val, bool isN = false)
        {
            InitializeComponent();           
            Param.Text = _par.Trim();
            ParamVal.Text = _val.Trim();
            par = _par;
            val = _val;
            IsNew = isN;
            // Assigned after the text, so an existing row starts unedited while a new row is
            // treated as edited from the start.
            IsEdit = isN;
        }

        private void ParamVal_TextChanged(object sender, TextChangedEventArgs e)
        {
            IsEdit = true;
            val = ParamVal.Text.Trim();
        }

        /// <summary>
        /// Only new rows can rename their parameter; for existing rows par keeps the original name.
        /// </summary>
        private void Param_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (IsNew)
            {
                par = Param.Text.Trim();
            }
        }

        /// <summary>
        /// Deleting hides the row and clears IsEdit, so the row counts only as a deletion.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            IsDelete = true;          
            IsEdit = false;
            this.Visibility = Visibility.Collapsed;
        }
    }
}
