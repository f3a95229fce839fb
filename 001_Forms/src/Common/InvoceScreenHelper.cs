/*
 * Keeps one shared set of screen settings and uses it to decide which monitor a secondary window
 * should open on. Placement code works from the left edge of each screen's bounds and always sets
 * Top to 0. Nothing changes unless more than one screen is attached.
 */
using IxroVio.Forms.WHouse.miniForms;
using System.Windows;
using System.Windows.Forms;

namespace IxroVio.Forms.WHouse
{
	public class InvoceScreenHelper
	{
		/// <summary>
		/// Created lazily by INS on first use and shared by every static method here.
		/// </summary>
		public static InvoceScreenHelper _ins;
		/// <summary>
		/// FullWidth is the sum of all screen widths: two 1920-pixel screens give 3840. InvLeft is
		/// only what SetInvWindow last stored.
		/// </summary>
		public double FullWidth, InvLeft;
		/// <summary>
		/// Any value above zero selects screen 0; zero or below selects screen 1.
		/// </summary>
		public int InvScreen = 0;

		public static InvoceScreenHelper INS
		{
			get
			{
				if (_ins == null)
				{
					_ins = new InvoceScreenHelper();
				}
				return _ins;
			}
		}

		public InvoceScreenHelper()
		{
			double summWidth = 0;
			this.InvScreen = 0;
			foreach (Screen scr in Screen.AllScreens)
				summWidth += scr.Bounds.Width;
			FullWidth = summWidth;
			InvLeft = 0;
		}

		public static void SetInvWindow(double l)
		{
			INS.InvLeft = l;
		}

		public static double GetLeft()
		{
			double l = 0;
			// With screens at X=0 and X=1920 and InvScreen 0, this returns 1920. With a single
			// screen it returns 0.
			if (Screen.AllScreens.Length > 1)
			{
				if (INS.InvScreen > 0)
				{
					return Screen.AllScreens[0].Bounds.X;
				}
				else
				{
					return Screen.AllScreens[1].Bounds.X;
				}
			}
			return l;
		}

		public static void SetScreen(int x)
		{
			INS.InvScreen = x;
		}

		public static void SetOCRScreen(OCRInvoiceWindow win)
		{
			if (Screen.AllScreens.Length > 1)

			{
				if (INS.InvScreen > 0)
				{
					win.Left = Screen.AllScreens[0].Bounds.X;
					win.Top = 0;
				}
				else
				{
					win.Left = Screen.AllScreens[1].Bounds.X;
					win.Top = 0;
				}
			}
		}

		public static void SetAnotheScreen(Window obj, FrameworkElement sender)
		{
			try
			{
				if (Screen.AllScreens.Length < 1) return;

				// Walks up Parent until the hosting Window is reached.
				while (!(sender is Window))
					sender = (FrameworkElement)sender.Parent;
				if (sender is Window)
					if (((Window)sender).Left > 1000)
					{
						obj.Left = Screen.AllScreens[0].Bounds.X;
						obj.Top = 0;
					}
					else
					{
						obj.Left = Screen.AllScreens[1].Bounds.X;
						obj.Top = 0;
					}

			}
			catch { }
		}
	}
}
