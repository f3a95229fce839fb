/*
 * One row of a check list: it shows the single input that matches the field type and writes the
 * entered value back into that field. Integer and Double share the same number box. Image fields
 * keep the file name in the text box and the full path in ImagePath. The owning window reads
 * ImagePath to collect files.
 */
using IxroVio.Data.CheckList;
using Microsoft.Win32;
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Controls.CheckLists
{
	/// <summary>
	/// Логика взаимодействия для CCheckListField.xaml
	/// </summary>
	public partial class CCheckListField : UserControl
	{
		public CaseCheckListField field;
		public string ImagePath { get; set; }

		public CCheckListField(CaseCheckListField _field)
		{
			// Stays empty until a file is picked, so callers never get null.
			ImagePath = "";
			InitializeComponent();
			field = _field;
			SetData();
		}

		private void SetData()
		{
			FTitle.Text = field.CaseCheckListFieldTitle;
			switch (field.Type)
			{
				case CaseCheckListFieldType.Check: FCheck.Visibility = System.Windows.Visibility.Visible; break;
				case CaseCheckListFieldType.Text: FText.Visibility = System.Windows.Visibility.Visible; break;
				case CaseCheckListFieldType.Integer:
				case CaseCheckListFieldType.Double: FNumber.Visibility = System.Windows.Visibility.Visible; break;
				case CaseCheckListFieldType.ImagePath: FPathTextSection.Visibility = System.Windows.Visibility.Visible; break;
			}
		}

		/// <summary>
		/// Writes into the same field object it was built with and returns that object. Unparseable
		/// numbers become 0: "1.5" in an Integer field gives 0, and "7" gives 7. An unset check box
		/// gives false.
		/// </summary>
		public CaseCheckListField GetValue()
		{
			switch (field.Type)
			{
				case CaseCheckListFieldType.Check: field.CaseCheckListFieldValue = FCheck.IsChecked == null ? false : (bool)FCheck.IsChecked; break;
				case CaseCheckListFieldType.Text: field.CaseCheckListFieldValue = FText.Text; break;
				case CaseCheckListFieldType.Integer: field.CaseCheckListFieldValue = int.TryParse(FNumber.Text, out int i) ? i : 0; break;
				case CaseCheckListFieldType.Double: field.CaseCheckListFieldValue = double.TryParse(FNumber.Text, out double d) ? d : 0; break;
				case CaseCheckListFieldType.ImagePath: field.CaseCheckListFieldValue = FPathText.Text; break;
			}
			return field;
		}

		private void FNumber_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			try
			{
				// Only the first character of the typed text is tested. Digits and the listed
				// signs pass, and everything else is dropped. Text such as "2*3" can be typed but
				// is stored as 0 by GetValue.
				if (!Char.IsDigit(e.Text, 0) && !e.Text.Equals(".") && !e.Text.Equals(",") && !e.Text.Equals("-") && !e.Text.Equals("+") && !e.Text.Equals("*") && !e.Text.Equals("/"))
					e.Handled = true;

			}
			catch { }
		}

		private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			OpenFileDialog fd = new OpenFileDialog();
			fd.Multiselect = true;
			fd.ShowDialog();
			// A cancelled dialog leaves FileName empty, so nothing changes. When several files are
			// picked, only FileName is used.
			if (!String.IsNullOrEmpty(fd.FileName))
			{
				System.IO.FileInfo fi = new System.IO.FileInfo(fd.FileName);
				FPathText.Text = fi.Name;
				ImagePath = fd.FileName;
			}
		}
	}
}
