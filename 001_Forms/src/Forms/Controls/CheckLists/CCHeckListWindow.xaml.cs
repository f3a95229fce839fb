/*
 * Shows a case check list as a borderless window with one input row per field, then sends the
 * answers through DataReader.SetCheckListAnswer. The window keeps its own CaseCheckList, built
 * from the list it is given. It clears that list's Fields and refills it from the row controls
 * when the user saves. On cancel it leaves Fields empty and marks the list "canceled". In both
 * cases the window hides before the answer is sent and closes after.
 */
using IxroVio.Data;
using IxroVio.Data.CheckList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using static IxroVio.Data.EnumClasses;

namespace IxroVio.Forms.Controls.CheckLists
{
	/// <summary>
	/// Логика взаимодействия для CCHeckListWindow.xaml
	/// </summary>
	public partial class CCHeckListWindow : Window
	{
		private CaseCheckList clist;
		/// <summary>
		/// Collects local image paths, and only on save.
		/// </summary>
		List<string> files = new List<string>();
		private long env_id = 0;
		public CCHeckListWindow(long _env_id, CaseCheckList _clist)
		{
			InitializeComponent();
			env_id = _env_id;
			// Later clearing and refilling touches this instance, not the _clist it was built
			// from.
			clist = new CaseCheckList(_clist);
			SetData();
		}

		/// <summary>
		/// A case moved from one bucket to another: the company's check lists of leaving the one and of entering the
		/// other (DefaultData.CaseCheckList, for the user's roles; a list with no roles is everyone's) open for it
		/// </summary>
		public static void OpenForMove(long env_id, int from, int to)
		{
			// When from equals to, nothing opens. Each list that matches opens its own non-modal
			// window.
			foreach (var cl in DefaultData.Instance.CaseCheckList.Where(c => from != to
				&& (c.Type == CaseCheckListType.FromBucket && c.CaseCheckObjectId == from || c.Type == CaseCheckListType.ToBucket && c.CaseCheckObjectId == to)
				&& (c.Roles.Count == 0 || c.Roles.Any(SessionInfo.Instance.roles.Contains))))
				new CCHeckListWindow(env_id, cl).Show();
		}

		private void SetData()
		{
			CName.Content = clist.CaseCheckListName;
			foreach (CaseCheckListField field in clist.Fields)
			{
				CCheckListField ccf = new CCheckListField(field);
				// Each row goes in just before the last child already in Fields, so rows stay in
				// order and that child stays at the end. With one child present, the first row
				// goes in at 0 and the next at 1. If Fields starts empty, no row is shown.
				if (Fields.Children.Count > 0)
					Fields.Children.Insert(Fields.Children.Count - 1, ccf);
			}

		}
		private void CloseEvent()
		{
			Close();
		}

		public void MClose() { Close(); }
		private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				int eID = 0;
				if (sender is Grid)
				{
					// The Grid's Tag holds an EButtonClick number. Other senders give 0. A missing
					// Tag throws, and the catch swallows it.
					int.TryParse(((Grid)sender).Tag.ToString(), out eID);
				}

				switch (eID)
				{
					case (int)EButtonClick.CloseWindow: MClose(); break;
					case (int)EButtonClick.MaximizeWindow:
						if (WindowState == WindowState.Maximized) WindowState = WindowState.Normal;
						else WindowState = WindowState.Maximized;
						break;
					case (int)EButtonClick.ToTrayWindow:
						if (WindowState == WindowState.Minimized) WindowState = WindowState.Normal;
						else WindowState = WindowState.Minimized;
						break;
				}


			}
			catch { }
		}


		private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// A double click toggles maximized. Any left press then starts a drag.
			if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
			{
				if (WindowState == WindowState.Normal)
					WindowState = WindowState.Maximized;
				else WindowState = WindowState.Normal;
			}
			if (e.ChangedButton == MouseButton.Left)
				DragMove();
		}

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			this.Hide();
			clist.Fields.Clear();
			clist.SetValue("canceled", "true");
			DataReader.SetCheckListAnswer(env_id, clist, files);
			Close();
		}

		private async void SaveCheckList(object sender, RoutedEventArgs e)
		{
			this.Hide();
			clist.Fields.Clear();
			// Fields are rebuilt in the order the rows appear. An image row with no file chosen
			// adds an empty string to files.
			foreach (var el in Fields.Children)
			{
				if (el is CCheckListField)
				{
					CCheckListField ccf = (CCheckListField)el;
					if (ccf.field.Type == CaseCheckListFieldType.ImagePath)
					{
						files.Add(ccf.ImagePath);
					}
					clist.Fields.Add(ccf.GetValue());
				}
			}
			DataReader.SetCheckListAnswer(env_id, clist, files);
			Close();
		}
	}
}
