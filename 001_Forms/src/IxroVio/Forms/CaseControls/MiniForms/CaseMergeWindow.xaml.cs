/*
 * Shows the cases that can be merged with one case and sends the merge once one is chosen. The
 * constructor shows a loader, starts Generate on a worker thread and subscribes to the shared
 * WFEventManager. Generate adds one ColItem per candidate on the UI thread, then removes the
 * loader. A MergeWith event with a long payload sends the merge, raises MergeDelCase and closes
 * the window. A search box hides or shows the rows by text.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;

namespace IxroVio.Forms.CaseControls.MiniForms {
	/// <summary>
	/// Interaction logic for CaseMergeWindow.xaml
	/// </summary>
	public partial class CaseMergeWindow : System.Windows.Window, IDisposable, IComponentConnector
	{
		
		/// <summary>
		/// Case the window was opened for: its Vin selects the candidates and its Envelope_id is
		/// sent with the chosen id.
		/// </summary>
		WFItem env;
		WFEventManager _event = WFEventManager.Instance;
		/// <summary>
		/// Shown in MainGrid while rows are being added and removed by Generate when it finishes.
		/// </summary>
		Loader leader = new Loader();
		
		public CaseMergeWindow(WFItem _env)
		{
			this.InitializeComponent();
			this.DataContext = ViewModels.LanguageVM.INS;
			env = _env;
			SetLoader();
			// Generate runs off the UI thread so its Thread.Sleep between rows does not freeze the
			// window; all control changes go through the Dispatcher.
			Task.Run(()=>{
				Generate();			
			});
			_event.RiseAction += _event_RiseAction;
			// Unsubscribing on close keeps the singleton manager from holding and calling this
			// window after it closes.
			this.Closed += (s, e) => { _event.RiseAction -= _event_RiseAction; };
		}
	    /// <summary>
	    /// Inserting at index 0 puts the loader first among MainGrid's children; any exception from
	    /// Insert or Remove is swallowed.
	    /// </summary>
	    public void SetLoader(bool del = false)
	    {
	        try
	        {
	            if (del)
	            {
	                MainGrid.Children.Remove(leader);
	            }else	{
	                MainGrid.Children.Insert(0,leader);                
	            }
	        }
	        catch { }
	    }
        /// <summary>
        /// Only MergeWith with a long payload acts; any other payload type is ignored and the
        /// window stays open.
        /// </summary>
        void _event_RiseAction(object sender, Events ev, object data)
		{
			if(ev == Events.MergeWith)
			{
                if (data is long)
                {
                    DataReader.SendMerge(env.Envelope_id, (long) data);
                    WFEventManager.Event(this, Events.MergeDelCase, env.Envelope_id);
                    Dispose();
                }
			}
		}
		/// <summary>
		/// Rows are added one at a time; awaiting each BeginInvoke waits for that row to be on
		/// screen before the next pause.
		/// </summary>
		public async void Generate(){
			// A candidate whose Vin is shorter than 14 characters is always listed; a 17-character
			// Vin is listed only if it contains this case's Vin, so this case itself matches if it
			// is in the list.
			List<WFItem> items = DefaultData.Instance.items.Where(i=>i.Vin.Contains(env.Vin) || i.Vin.Length < 14).ToList();
			foreach (var en in items) {
				await Dispatcher.BeginInvoke(new System.Action(() => {
					var cons = new ColItem(en);
					cons.isMerging = true;
					DTable.Children.Add(cons);
				}));
				// With 20 candidates the table fills over about 1.2 seconds.
				Thread.Sleep(60);
			}
			await Dispatcher.BeginInvoke(new System.Action(() => {
				SetLoader(true);
			}));
			
		}
		
		

		void CloseEvent()
		{
			this.Close();
		}
		

		
		public void MClose()
		{
			this.Close();
		}

		/// <summary>
		/// The clicked Grid's Tag picks the action: 1 closes, 2 toggles maximized, 3 toggles
		/// minimized; 0, an unparsable Tag or a non-Grid sender does nothing.
		/// </summary>
		private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
		{
			
			try {
				int cid = 0;
				
				if(sender is System.Windows.Controls.Grid)
				{
					int.TryParse((sender as System.Windows.Controls.Grid).Tag.ToString(), out cid);
				}
				
				switch(cid)
				{
					case 0:
						break;
						case 1:
						this.MClose();
						break;
					case 2:
						if(this.WindowState == System.Windows.WindowState.Maximized){
							this.WindowState = System.Windows.WindowState.Normal;
						}else{
							this.WindowState = System.Windows.WindowState.Maximized;
						}
						break;
					case 3:
						
							if(this.WindowState == System.Windows.WindowState.Minimized){
								this.WindowState = System.Windows.WindowState.Normal;
							}else{
								this.WindowState = System.Windows.WindowState.Minimized;
							}
						break;
				}
				
			} catch {}
			
		}

		/// <summary>
		/// A left double click toggles Normal and Maximized; every left press then starts dragging
		/// the window.
		/// </summary>
		private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if(e.ChangedButton == MouseButton.Left)
			{
				if(e.ClickCount == 2)
				{
					
					if(this.WindowState == System.Windows.WindowState.Normal){
						this.WindowState = System.Windows.WindowState.Maximized;
					}else{
						this.WindowState = System.Windows.WindowState.Normal;
					}
					
				}
			}
			if(e.ChangedButton == MouseButton.Left)
			{
				this.DragMove();
			}
		}
		/// <summary>
		/// Also called after a merge is sent; removing the handler again on Closed has no further
		/// effect.
		/// </summary>
		public void Dispose()
		{
			_event.RiseAction -= _event_RiseAction;
			this.Close();
		}
		/// <summary>
		/// Clearing the text also re-shows the hint label, since the text is now empty.
		/// </summary>
		private void crst_MouseDown(object sender, MouseButtonEventArgs e)
		{
			srchText.Text = "";
			crst.Visibility = Visibility.Hidden;
			hdLabel.Visibility = srchText.Text.Length > 0?Visibility.Hidden:Visibility.Visible;
		}

		private void SrchText_DataContextChanged_1(object sender, DependencyPropertyChangedEventArgs e)
		{

		}

		/// <summary>
		/// Matching is case-insensitive on a substring of "Year Make Model", Vin, claim, OwnerName,
		/// plate or env_no; typing "civic" keeps a row whose Model is "Civic". Empty text shows
		/// every row.
		/// </summary>
		private void SrchText_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			crst.Visibility = srchText.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;
			hdLabel.Visibility = srchText.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
			var text = srchText.Text;
			foreach (var child in DTable.Children)
			{
				if (text.Length == 0)
				{
					try { (child as ColItem).Visibility = Visibility.Visible; } catch { }
					continue;
				}
				if (((child as ColItem).env.Year.ToString() + " " + (child as ColItem).env.Make + " " + (child as ColItem).env.Model).ToUpper().IndexOf(text.ToUpper()) > -1 || (child as ColItem).env.Vin.ToUpper().IndexOf(text.ToUpper()) > -1 || (child as ColItem).env.claim.ToUpper().IndexOf(text.ToUpper()) > -1 || (child as ColItem).env.OwnerName.ToUpper().IndexOf(text.ToUpper()) > -1 || (child as ColItem).env.plate.ToUpper().IndexOf(text.ToUpper()) > -1 || (child as ColItem).env.env_no.ToUpper().IndexOf(text.ToUpper()) > -1) { try { (child as ColItem).Visibility = Visibility.Visible; } catch {  } continue; } try { (child as ColItem).Visibility = Visibility.Hidden; } catch {  }
			}
		}
	}
}
