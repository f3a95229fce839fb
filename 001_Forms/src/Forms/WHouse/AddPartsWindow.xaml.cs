/*
 * Borderless window that hosts an AddParts control in MainGrid. It gives that control its own
 * title bar: buttons whose Grid Tag holds an EButtonClick number close, maximize or minimize the
 * window. A left press drags it, and a double click toggles maximized.
 */
using System;
using System.Windows;
using System.Windows.Input;
using static IxroVio.Data.EnumClasses;

namespace IxroVio.Forms.WHouse
{
	/// <summary>
	/// Логика взаимодействия для AddPartsWindow.xaml
	/// </summary>
	public partial class AddPartsWindow : Window
	{
		public void MClose() { this.Close(); }
		private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				int eID = 0;
				if (sender is System.Windows.Controls.Grid)
					int.TryParse(((System.Windows.Controls.Grid)sender).Tag.ToString(), out eID);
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


		/// <summary>
		/// Перемещалка
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
				if (WindowState == WindowState.Normal)
					WindowState = WindowState.Maximized;
				else WindowState = WindowState.Normal;
			if (e.ChangedButton == MouseButton.Left)
				this.DragMove();
		}

		/// <summary>
		/// Only closes the window; no other resources are released here.
		/// </summary>
		public void Dispose()
		{
			this.Close();
		}

		public AddPartsWindow()
		{
			InitializeComponent();
			// MainGrid exists only after InitializeComponent, so this must come after it.
			MainGrid.Children.Add(new AddParts());
		}

		private void Window_Closed(object sender, EventArgs e)
		{

		}
	}
}
