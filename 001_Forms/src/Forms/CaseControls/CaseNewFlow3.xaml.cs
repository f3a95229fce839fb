/*
 * Event handlers for a case card that put actions in its context menus, dialogs and buttons, each
 * keyed to the card's current case held in env. Most handlers open a window seeded with env or its
 * Envelope_id, or call DataReader and DefaultData with that id, and many pick their action from
 * the clicked MenuItem's Tag. Some handlers share state: env_pm is computed by CheckPMCoast and
 * later read by AddToCCCPM, and DialogMaximized records which of two layouts the dialog panel is
 * in. The export submenu is rebuilt each time the action menu opens, and its click handlers are
 * detached when it closes.
 */
using IxroVio.Data;
using IxroVio.Data.CameraAPI;
using IxroVio.Data.MsgAPI;
using IxroVio.Data.SourceAPI;
using IxroVio.EvenManager;
using IxroVio.Forms;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.CaseControls.HelpForms;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Chat;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Controls.mForms;
using IxroVio.Forms.Invoices;
using IxroVio.Forms.PartMan;
using IxroVio.Forms.QBooks;
using IxroVio.Forms.Schedule;
using IxroVio.Forms.WHouse;
using IxroVio.Forms.WHouse.miniForms;
using IxroVio.Helpers;
using IxroVio.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using Window = System.Windows.Window;
using System.Windows.Input;
using IxroVio.Data.SMS;
using Newtonsoft.Json;
using IxroVio.Data.EstimateRules;
using IxroVio.Forms.CaseControls.EstLineRuleForms;

namespace IxroVio.Forms.CaseControls
{
	/// <summary>
	/// Interaction logic for CaseNewFlow3.xaml
	/// </summary>
	public partial class CaseNewFlow3 : ContentControl, IDisposable
	{
		/// <summary>
		/// Runs the deferred save once, then detaches itself and stops the timer, so each arming of
		/// saveown_timer produces a single save.
		/// </summary>
		private async void SavePhoneMail(object sender, EventArgs e)
		{
			TimereditionSaveVoid();
			saveown_timer.Tick -= SavePhoneMail;
			saveown_timer.Stop();
			saveown_timer.Enabled = false;
		}

		private void Button_Click_5(object sender, RoutedEventArgs e)
		{
			// The scheduling dialog is modal, so sc_date is read only after the user closes it;
			// DateTime.MinValue is the value this check treats as no date chosen, and then the
			// label is left as it was.
			NewSchedulingWindow s = new NewSchedulingWindow(env);
			s.ShowDialog();

			if (s.sc_date != DateTime.MinValue)
			{
				lblschd.Text = s.sc_date.ToString("MM/dd/yyyy");
			}
		}

		private void Button_Click_6(object sender, RoutedEventArgs e)
		{
			// Removes the schedule and clears the label at once, without asking the user first.
			DefaultData.UnscheduleCase(env.Envelope_id);
			lblschd.Text = "";
		}

		private void TAction_Click(object sender, RoutedEventArgs e)
		{
			TAction.ContextMenu.IsOpen = true;
		}

		private void epardata_Click(object sender, RoutedEventArgs e)
		{
			if (env != null)
			{
				// Load is called after Show, so the window is already open while its data loads.
				EditParamsWindow wind = new EditParamsWindow(env);
				wind.Show();
				wind.Load();
			}
		}

		private void MenuItem_Click_10(object sender, RoutedEventArgs e)
		{
			WFEventManager.Event(this, Events.OpenCaseFolder, env.Envelope_id);
		}

		private void listColumns_Click(object sender, RoutedEventArgs e)
		{

			// Only statuses allowed for the session's roles are offered as targets.
			MoveTo mt = new MoveTo(DefaultData.Instance.StatList.GetByRoles(SessionInfo.Instance.roles, 2), env);
			mt.Show();


		}

		private void MenuItem_Click_9(object sender, RoutedEventArgs e)
		{
			AddCustomPayment cust = new AddCustomPayment(env);
			cust.ShowDialog();
		}

		

		private void MenuItem_Click(object sender, RoutedEventArgs e)
		{
			// The Tag of each status item holds the target status number.
			MenuItem selected_item = (MenuItem)sender;
			object tag = selected_item.Tag;
			// The status is captured before any move, so the delay event records the status the
			// case had when the user clicked.
			int prevStat = env.Status;

			// The card is moved to another column only when the chosen status differs, and only
			// when a WFlow ancestor is found.
			if ((int)tag != env.Status)
			{
				var flow = ControlHelper.GetParrentObj(this, "WFlow");
				if (flow != null && flow is WFlow)
				{
					((WFlow)flow).MoveStatusItem(this, tag);
				}
			}

			// The delay event is queued on a background task, and it is queued even when the
			// chosen status equals the current one.
			Task.Run(() =>
			{
				DelayManager.Instance.AddEvent(
					new Data.EventData.DelayChangeInfo()
					{
						env_id = env.Envelope_id,
						Status = Convert.ToInt32(tag),
						FStatus = prevStat,
					});

			});

		}

		private void MenuItem_Click_1(object sender, RoutedEventArgs e)
		{
			WFEventManager.Event(this, Events.OpenResult, env.Envelope_id);
		}

		private void MenuItem_Click_2(object sender, RoutedEventArgs e)
		{
			CaseDetailWindow wind = new CaseDetailWindow(env.Envelope_id, false);
			wind.Show();
		}

		private void MenuItem_Click_3(object sender, RoutedEventArgs e)
		{
			// A None result means the user declined, so nothing is deleted.
			if (WMessageBox.Show("Are your sure want to delete this case " + env.GetYMMShort() + " ?", true, true, false) == MessageBoxResult.None)
			{
				return;
			}

			try
			{
				// Order matters: the case is deleted first, then the card is removed from its
				// panel, then the notice goes out. If any step throws, the later ones are skipped
				// and the exception is swallowed.
				DefaultData.Instance.DeleteCase(env.Envelope_id, false);
				var prnt = (VirtualizingStackPanel)Parent;
				prnt.Children.Remove(this);
				SendSlackEvent(env);
			}
			catch
			{

			}
		}

		/// <summary>
		/// Posts a workflow message with the current user name and RO number, and only when Slack
		/// logging is enabled in settings.
		/// </summary>
		void SendSlackEvent(WFItem env)
		{ 
			if (!WFSettings.Instance.SlackLog)
			{
				return;
			}


			try
			{

				string slLogin = "";
				// The Slack login stored for the current user is passed on as the target of the
				// message.
				DefaultData.Instance.GetUserParam(SessionInfo.Instance.user_id, "slack_login", out slLogin);
				Dictionary<string, string> prms = new Dictionary<string, string>();
				prms.Add("USER", SessionInfo.Instance.Name);
				prms.Add("RO", env.env_no);
				Data.SLACK.SlackHandler.SendWFMessage(slLogin, 8, prms);

			}
			catch
			{

			}


		}

		private void MenuItem_Click_4(object sender, RoutedEventArgs e)
		{
			try
			{
				int st;
				// If the Tag does not parse, st stays 0 and priority 0 is written.
				int.TryParse(((MenuItem)sender).Tag.ToString(), out st);
				DefaultData.Instance.SetPriority(env.Envelope_id, st);
			}
			catch
			{

			}

			// The column is asked to re-sort even when setting the priority failed.
			WFEventManager.Event(this, Events.SortColumn, env.Status);
		}

		private void MenuItem_Click_5(object sender, RoutedEventArgs e)
		{
			try
			{
				Forms.FeedForm.TaskWindow tw = new Forms.FeedForm.TaskWindow(env);
				tw.Show();
			}
			catch
			{
			}

		}

		private void Notif_customer(object sender, RoutedEventArgs e)
		{


			try
			{
				int idi;
				// Tag 20 sends an invitation, and any other value is passed on as the id of a
				// default customer message. A Tag that fails to parse sends id 0.
				int.TryParse(((MenuItem)sender).Tag.ToString(), out idi);
				if (idi == 20)
				{
					DataReader.SendInviteMsg(env.Envelope_id);
				}
				else
				{
					DataReader.SendCustomerDfltMsg(env.Envelope_id, idi);
				}
			}
			catch
			{

			}
		}


		

		private void MenuItem_Click_6(object sender, RoutedEventArgs e)
		{
			CaseEditWindow ce = new CaseEditWindow(env);
			ce.Show();
		}

		private void MenuItem_Click_8(object sender, RoutedEventArgs e)
		{

			if (env != null)
			{
				CheckEmsWindow wnd = new CheckEmsWindow(env.Envelope_id);
				wnd.Show();
				wnd.Load();
			}
		}

		private void MenuItem_Click_7(object sender, RoutedEventArgs e)
		{
			EstimatesListWindow wnd = new EstimatesListWindow(env);
			wnd.Show();
		}

		private void ExportColorApp_Click(object sender, RoutedEventArgs e)
		{
			DataReader.ExportColorApp(env.Envelope_id);
		}

		private void AddInvPayment_Click(object sender, RoutedEventArgs e)
		{
			QBReceivePaymentWindow qpw = new QBReceivePaymentWindow(ControlHelper.GetStringTag(sender), env);
			qpw.ShowDialog();

		}


		private void SendMitchellEMS_Click(object sender, RoutedEventArgs e)
		{
			string xml;

			// The Mitchell estimates are kept as a case parameter string. They are parsed only
			// when that parameter exists.
			if (env.GetParam("mitchell_estimates", out xml))
			{
				IxroVio.Forms.Controls.mForms.SendMitchellEMS sendms = new Controls.mForms.SendMitchellEMS(MitchellEstimate.ParseEstimatesFromString(xml),env);
				sendms.ShowDialog();

			}
			else
			{
				WMessageBox.Show("There are now estimates loaded", true, false, false);
			}


		}




		private void NotesAttention_MouseDown(object sender, MouseButtonEventArgs e)
		{
			Controls.mForms.Notes.NotesWindow wnd = new Controls.mForms.Notes.NotesWindow(env);
			wnd.Show();
		}

		private void SetMitchellBtns()
		{
			// The Mitchell menu is shown only when Mitchell is enabled in settings.
			MitchellMenuBtns.Visibility = WFSettings.Instance.MitchellEnable ? Visibility.Visible : Visibility.Collapsed;
			bool val;

			DefaultData.Instance.GetBoolCaseParam(env.Envelope_id, "mitchell_statmsg_disable", out val);

			// Exactly one of the two items is visible: Enable while the disable flag reads true,
			// Disable while it reads false.
			EnableStatusMSG.Visibility = val ? Visibility.Visible : Visibility.Collapsed;
			DisableStatusMSG.Visibility = val ? Visibility.Collapsed : Visibility.Visible;

		}


		private void DisableStatusMSG_Click(object sender, RoutedEventArgs e)
		{

			if (sender is MenuItem)
			{
				try
				{
					int st;
					// Tag 51 turns status messages off. Any other Tag, including one that fails to
					// parse (0), turns them back on.
					int.TryParse(((MenuItem)sender).Tag.ToString(), out st);
					
					if(st == 51)
					{
						// The flag is written through DataReader and into DefaultData, and
						// SetMitchellBtns then reads the DefaultData copy to swap the visible
						// item.
						DataReader.SetCaseParam(env.Envelope_id, "mitchell_statmsg_disable", "true");
						DefaultData.Instance.SetCaseParam(env.Envelope_id, "mitchell_statmsg_disable", "true");
					}
					else
					{
						DataReader.SetCaseParam(env.Envelope_id, "mitchell_statmsg_disable", "false");
						DefaultData.Instance.SetCaseParam(env.Envelope_id, "mitchell_statmsg_disable", "false");
					}

					SetMitchellBtns();


				}
				catch
				{

				}


			}
			
		}

		private void ContextNote_Click(object sender, RoutedEventArgs e)
		{
			Controls.mForms.Notes.NotesWindow wnd = new Controls.mForms.Notes.NotesWindow(env);
			wnd.Show();
		}

		private void ECDCustom_Click(object sender, RoutedEventArgs e)
		{
			ManualECD man = new ManualECD(env);
			// The manual ECD dialog is modal, so the item's collection data is refreshed only
			// after it closes.
			man.ShowDialog();
			DefaultData.Instance.UpdateItemsCollData(env.Envelope_id);
		}

		private async void  CSIRequest(object sender, RoutedEventArgs e)
		{
			await DataReader.CSIRequest(env.Envelope_id);
		}

		private void Schedule_Click(object sender, RoutedEventArgs e)
		{
			NewSchedulingWindow s = new NewSchedulingWindow(env);
			s.ShowDialog();
		}

		private void CutIn_Click(object sender, RoutedEventArgs e)
		{
			CutInWindow node = new CutInWindow(env);
			node.Show();
		}




		private void CutInImg_MouseDown(object sender, MouseButtonEventArgs e)
		{
			CutInWindow node = new CutInWindow(env, true);
			node.Show();
		}

		private void ContextMenu_ContextMenuOpening(object sender, System.Windows.Controls.ContextMenuEventArgs e)
		{

		}

		/// <summary>
		/// Tag 14 and tag 15 open a QuickBooks form (the online one when QBOnlineEnabled is set)
		/// with false and true as the second argument. Tag 16 opens QBChek. Any other Tag does
		/// nothing.
		/// </summary>
		private void AddInvoiceBtn_Click(object sender, RoutedEventArgs e)
		{
			int st;
			int.TryParse(((MenuItem)sender).Tag.ToString(), out st);

			switch (st)
			{
				case 14:

					if (WFSettings.Instance.QBOnlineEnabled)
					{
						QBooks.QBOnline.QBooksOnlineAdd qb = new QBooks.QBOnline.QBooksOnlineAdd(env, false);
						qb.Show();
					}
					else
					{
						QBooks.QBooks qb = new QBooks.QBooks(env, false);
						qb.Show();
					}

					break;
				case 15:

					if (WFSettings.Instance.QBOnlineEnabled)
					{
						QBooks.QBOnline.QBooksOnlineAdd qb = new QBooks.QBOnline.QBooksOnlineAdd(env, true);
						qb.Show();
					}
					else
					{
						QBooks.QBooks qb3 = new QBooks.QBooks(env, true);
						qb3.Show();
					}
				
					break;
				case 16:
					QBChek qb2 = new QBChek(env);
					qb2.Show();
					break;
			}
		}

		private void CaseComment_TextChanged(object sender, TextChangedEventArgs e)
		{

		}

		/// <summary>
		/// Translates the description of every detail row when the UI language is not EN. All
		/// descriptions are gathered first so that one GetTranslation call covers them. A second
		/// pass then replaces only those texts that have a non-empty translation. Errors are
		/// swallowed, so rows keep their original text.
		/// </summary>
		public async void GetEstimateLang()
		{
			if (WFSettings.Instance.language == "EN")
			{
				return;
			}

			try
			{
				List<string> Keywords = new List<string>();
				foreach (var b in STackTAble.Children)
				{
					if (b is Forms.CaseControls.MiniForms.CaseFlowDetRow)
					{
						MiniForms.CaseFlowDetRow ch = (MiniForms.CaseFlowDetRow)b;
						// Texts are trimmed here and trimmed again in the lookup below, so the
						// keys match across both passes.
						Keywords.Add(ch.LabelDesc.Text.Trim());
					}
				}

				Dictionary<string, string> Trans = await DataReader.GetTranslation(Keywords, WFSettings.Instance.language);

				foreach (var b in STackTAble.Children)
				{
					if (b is Forms.CaseControls.MiniForms.CaseFlowDetRow)
					{
						MiniForms.CaseFlowDetRow ch = (MiniForms.CaseFlowDetRow)b;
						if (Trans.ContainsKey(ch.LabelDesc.Text.Trim()) && !string.IsNullOrEmpty(Trans[ch.LabelDesc.Text.Trim()]))
						{
							// RowLoaded is cleared while the text is swapped and set again
							// afterwards.
							ch.RowLoaded = false;
							ch.LabelDesc.Text = Trans[ch.LabelDesc.Text.Trim()];
							ch.RowLoaded = true;
						}

					}
				}

			}
			catch
			{

			}
		}

		private void AddPersons_Click(object sender, RoutedEventArgs e)
		{
			AddStaffForCase apc = new AddStaffForCase(env, col);
			apc.Show();
		}

		private async void EF_Click(object sender, RoutedEventArgs e)
		{

			TestWindow w = new TestWindow();
			w.Show();

		}

		private void SendCommToMitchellBtn_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (env == null)
			{
				return;
			}

			string com_text = "";


			// Each checked comment line is added with a trailing CRLF. For example, checked lines
			// "A" and "B" give "A\r\nB\r\n".
			foreach(var b in CommentList.Children)
			{
				if(b is MiniForms.CaseComLine)
				{
					MiniForms.CaseComLine comli = (MiniForms.CaseComLine)b;
					if(comli.Check.IsChecked.HasValue && comli.Check.IsChecked.Value)
					{
						com_text += comli.Text.Text.Trim() + "\r\n";
					}
				}
			}

			// When no line is checked, no dialog opens.
			if (!string.IsNullOrEmpty(com_text))
			{
				MiniForms.MitchellMSG msg = new MiniForms.MitchellMSG(env);
				msg.NoteText.Text = com_text;
				msg.ShowDialog();

				bool isSent = msg.IsSent;

				// The dialog is modal, so the lines still checked after it closes are the ones
				// that were sent, and only those are marked as sent to Mitchell.
				if (isSent)
				{
					foreach (var b in CommentList.Children)
					{
						if (b is MiniForms.CaseComLine)
						{
							MiniForms.CaseComLine comli = (MiniForms.CaseComLine)b;
							if (comli.Check.IsChecked.HasValue && comli.Check.IsChecked.Value)
							{
								comli.SentIsMitchel(isSent);
							}
						}
					}

				}
			}


		}

		private void MenuItem_Click_11(object sender, RoutedEventArgs e)
		{
			double depos =  env.deductable + env.bett_amnt;

			double serv_pr = 0;
			double prev_pr = 0;
			
			string serv;
			// The total of extra services comes from the customer service list parameter. It stays
			// 0 when that parameter is absent.
			if (env.GetParam("customer_off_serv_list", out serv))
			{
				serv_pr = CaseHelper.GetAddServicesTotal(serv, true);
			}

			string prev;
			if(env.GetParam("prev_pay", out prev))
			{
				// A previous payment that does not parse leaves prev_pr at 0.
				double.TryParse(prev, out prev_pr);
			}

			string msg_1 = env.GetYMMShort() + "\r\n Claim: " + env.claim;


			string msg_2 = ParseSmsPayPalMsg(env);


			SendPayPalPaymentLink sp = new SendPayPalPaymentLink(env.Envelope_id, env.deductable, env.bett_amnt, serv_pr, msg_1, msg_2);
			sp.prev_pay = prev_pr;
			sp.cor = env.GetDCor();

			// Each part is pre-checked only when its amount is positive. For example, deductible
			// 500 with betterment 0 checks only DedCheck.
			if (env.deductable > 0)
			{
				sp.DedCheck.IsChecked = true;
			}
			if (env.bett_amnt > 0)
			{
				sp.BettCheck.IsChecked = true;
			}
			if (serv_pr > 0)
			{
				sp.ServCheck.IsChecked = true;
			}

			if(prev_pr > 0)
			{
				sp.PrevPayCheck.IsChecked = true;
			}

			// CheckUncheck runs after prev_pay, cor and all check states are set, so it sees the
			// final selection.
			sp.CheckUncheck();

			sp.Show();
		}

		private string ParseSmsPayPalMsg(WFItem env)
		{
			string msg = "";

			// With a null case the message is an empty string.
			if (env != null)
			{
				msg = "Dear " + env.OwnerName + ", please follow the link to pay for your :";
			}

			return msg;
		}

		private void pmntShowPaypallBtn_Click(object sender, RoutedEventArgs e)
		{
			PayPallShowWindow win = new PayPallShowWindow();
			win.Show();
		}

		private void FreezeAssign_Click(object sender, RoutedEventArgs e)
		{
			if (env == null)
			{
				return;
			}

			FrozenLaborAssign fl = new FrozenLaborAssign(env.Envelope_id);
			fl.Show();
		}

		private void SetCaseClosed_Click(object sender, RoutedEventArgs e)
		{
			// The buttons are swapped after the dialog closes, whatever the user did in it.
			CloseRODateWindow win = new CloseRODateWindow(env.Envelope_id, false);
			win.ShowDialog();

			SetCaseClosed.Visibility = Visibility.Collapsed;
			SetCaseOpen.Visibility = Visibility.Visible;
		}

		private void SetCaseOpen_Click(object sender, RoutedEventArgs e)
		{
			// Reopening sends the current Unix time with "false" as the closed flag.
			DataReader.SetCaseClosed(env.Envelope_id, DateHelper.GetUnixTime(DateTime.Now).ToString(), "false");
			SetCaseClosed.Visibility = Visibility.Visible;
			SetCaseOpen.Visibility = Visibility.Collapsed;
		}

		private void MenuItem_Click_12(object sender, RoutedEventArgs e)
		{
			DataReader.SetCaseDifferenceFreeze(env.Envelope_id, "");
		}

		private void MenuItem_Click_13(object sender, RoutedEventArgs e)
		{
			AddCCCNewLine win = new AddCCCNewLine(env);
			win.Show();
		}

		private void SuplDiff_Click(object sender, RoutedEventArgs e)
		{
			string val;
			// Whatever GetParam gives for freeze_difference goes to the diff window, whether or
			// not the parameter was found.
			env.GetParam("freeze_difference", out val);


			
			CaseDiffWindow win = new CaseDiffWindow(val);
			win.Show();
		}

		private void CaseInfo_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (sender is Grid)
			{
				// The car image is hidden when the grid is narrower than 1200 units and shown
				// again at 1200 or wider.
				if (((Grid)sender).ActualWidth < 1200)
				{
					CarImg.Visibility = Visibility.Collapsed;
				}
				else
				{
					CarImg.Visibility = Visibility.Visible;
				}
			}
		}

		private void MaximizeDialog_MouseDown(object sender, MouseButtonEventArgs e)
		{
			MaximizeMinimizeDialog();

		}

		/// <summary>
		/// Moves DialogGrid between the side border and the centre grid and resizes the input for
		/// each layout. A WPF element can have only one parent, so it is detached from one
		/// container before it is added to the other in both branches.
		/// </summary>
		private void MaximizeMinimizeDialog()
		{


			if (!DialogMaximized)
			{
				DialogMaximized = true;
				DialogGrid.Width = 600;
				DialogLeftBorder.Child = null;
				DialogCenterGrid.Children.Add(DialogGrid);
				DialogCenterGrid.Visibility = Visibility.Visible;
				SendBtns.Height = 200;
				dInput.Height = 200;
				dInput.Width = 550;
				// The scroll area takes the rest of mGrid's height. For example, 900 - 340 gives
				// 560.
				mScroll.Height = mGrid.ActualHeight - 340;
				dInput.FontSize = 16;

				this.grid_srch.Margin = new Thickness(0,0,0, 200);

				MinimizeDialog.Visibility = Visibility.Visible;
				MaximizeDialog.Visibility = Visibility.Collapsed;

			}
			else
			{
				DialogMaximized = false;
				// The width is taken from the side border before the grid is moved back, so the
				// dialog fits the column it returns to.
				DialogGrid.Width = DialogLeftBorder.ActualWidth;
				DialogCenterGrid.Children.Remove(DialogGrid);
				DialogLeftBorder.Child = DialogGrid;
				DialogCenterGrid.Visibility = Visibility.Collapsed;

				SendBtns.Height = 80;
				dInput.Height = 80;
				dInput.Width = 240;
				mScroll.Height = 500;
				dInput.FontSize = 12;

                // NaN restores automatic height for Templates.
                Templates.Height = Double.NaN;

				// The size handler is run again with null sender and args, so it has to work
				// without them.
				ContentControl_SizeChanged(null, null);

				this.grid_srch.Margin = new Thickness(0, 0, 0, 80);
				MinimizeDialog.Visibility = Visibility.Collapsed;
				MaximizeDialog.Visibility = Visibility.Visible;

			}
		}

        private async void MenuItem_Click_14(object sender, RoutedEventArgs e)
        {           
                // The message appears only after the export task has finished.
                await DataReader.ExportEntegral(env.Envelope_id);

            WMessageBox.Show("EMS Exported");
        }

		private void TAction_ContextMenuOpening(object sender, RoutedEventArgs e)
		{
			// The export submenu is rebuilt on every opening, with one item per key in the
			// company's EMS export folders, and each item's Tag holds that key.
			ExportMenuItem.Items.Clear();

			
			foreach(var b in SessionInfo.Instance.CompanyInfo.EmsExportFolders)
			{
				MenuItem mi = new MenuItem() { FontSize = 16, Header = " " + b.Key + " ", Foreground = "#FFFFFF".ToBrush() , Style = (Style)FindResource("EstMenuItemStyle"), Tag = b.Key };
				mi.Click += EmsExportClick;
				mi.Background = "#333333".ToBrush();
				mi.Padding = new Thickness(5);
				mi.BorderThickness = new Thickness(0);
				ExportMenuItem.Items.Add(mi);
			}

			// With no export folders configured, the submenu is collapsed.
			if(ExportMenuItem.Items.Count == 0)
			{
				ExportMenuItem.Visibility = Visibility.Collapsed;
			}
		}

		private void EmsExportClick(object sender, RoutedEventArgs e)
		{
			// The Tag is the folder key set when the menu was built. Nothing is exported when it
			// is empty or there is no case.
			string appname = ControlHelper.GetStringTag(sender);
			if(!string.IsNullOrEmpty(appname) && env != null)
			{
				DataReader.ExportEMSToApp(env.Envelope_id, appname);
				WMessageBox.Show("Exporting EMS to " + appname, false, false, true);
			}
		}

		private void TAction_ContextMenuClosing(object sender, RoutedEventArgs e)
		{
			try
			{
				// Click handlers are detached when the menu closes. The items themselves are
				// cleared on the next opening.
				foreach(var b in ExportMenuItem.Items)
				{
					if(b is MenuItem)
					{
						((MenuItem)b).Click -= EmsExportClick;
					}	
				}
			}
			catch
			{

			}
		}

		private void RefreshPTLines_Click(object sender, RoutedEventArgs e)
		{
			SetPTLines();
		}

		private void OpenPTBtn_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				string pt_url;
				// The PT folder URL is opened only when the parameter exists and is non-empty. Any
				// exception from launching it is shown to the user.
				if (env.GetParam("pt_folder_url", out pt_url))
				{

					if (!string.IsNullOrEmpty(pt_url))
					{
						System.Diagnostics.Process.Start(pt_url);
					}
				}
			}
			catch (Exception ex)
			{
				WMessageBox.Show(ex.Message);
			}
		}

		private void AddToCCC_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				List<AddLineByRule> rule_list = new List<AddLineByRule>();

				// Only rows that carry an estimate rule become lines to add. The dialog opens only
				// when at least one is found.
				foreach (var b in STackTAble.Children)
				{
					if (b is IxroVio.Forms.CaseControls.MiniForms.CaseFlowDetRow)
					{
						IxroVio.Forms.CaseControls.MiniForms.CaseFlowDetRow d = (IxroVio.Forms.CaseControls.MiniForms.CaseFlowDetRow)b;
						if (d.est_rule != null)
						{
							AddLineByRule rl = new AddLineByRule(d.est_rule);
							rule_list.Add(rl);
						}

					}
				}

				if(rule_list.Count > 0)
				{
					AddLinesToSystemWindow add = new AddLinesToSystemWindow(rule_list, env);
					add.ShowDialog();
				}

			}
			catch
			{

			}
		}

		/// <summary>
		/// Sums act_price over detail lines whose description contains both PAINT and MATERIALS, in
		/// any case, and keeps the total in env_pm for AddToCCCPM. For example, lines of 40.50 and
		/// 20.25 give 60.75. The add button is toggled only when EstSystem is "M"; for other
		/// systems its visibility is left unchanged.
		/// </summary>
		void CheckPMCoast()
		{
			env_pm = 0;
			foreach (var b in STackTAble.Children)
			{
				if (b is IxroVio.Forms.CaseControls.MiniForms.CaseFlowDetRow)
				{
					IxroVio.Forms.CaseControls.MiniForms.CaseFlowDetRow d = (IxroVio.Forms.CaseControls.MiniForms.CaseFlowDetRow)b;
					if (d.detail != null)
					{
						if (d.detail.line_description.ToUpper().Contains("PAINT") && d.detail.line_description.ToUpper().Contains("MATERIALS"))
						{
							env_pm += Convert.ToDouble(d.detail.act_price);
						}
					}
				}
			}

			env_pm = Math.Round(env_pm, 2);

			// Both values are rounded to two decimals before they are compared.
			double t_pm = Math.Round(env.color_coast, 2);

			if (env.EstSystem == "M")
			{
				if (t_pm > env_pm)
				{
					AddToCCCPM.Visibility = Visibility.Visible;
				}
				else
				{
					AddToCCCPM.Visibility = Visibility.Collapsed;
				}
			}
		}

		/// <summary>
		/// Adds a single special paint materials line whose value is the gap between color_coast
		/// and env_pm. With 100 and 60.75 that is 39.25. The result depends on env_pm from the last
		/// CheckPMCoast run, and nothing is added when there is no positive gap.
		/// </summary>
		private void AddToCCCPM_Click(object sender, RoutedEventArgs e)
		{
			double t_pm = Math.Round(env.color_coast, 2);
			List<AddLineByRule> rule_list = new List<AddLineByRule>();

			if (t_pm > env_pm)
			{
				rule_list.Add(new AddLineByRule("Spcl PAINT MATERIALS", 0, 1, t_pm - env_pm, 0, 0));
			}

			if (rule_list.Count > 0)
			{
				AddLinesToSystemWindow add = new AddLinesToSystemWindow(rule_list, env);
				add.ShowDialog();
			}
		}
	}
}
