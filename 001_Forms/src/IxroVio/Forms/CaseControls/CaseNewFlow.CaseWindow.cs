using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Controls.mForms.Notes;
using IxroVio.Forms.WHouse.Items;
using IxroVio.Helpers;
using IxroVio.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// The case screen's opening (the case, its records and pictures), its menu, its customer chat with the message
    /// templates, its staff, and the handlers of the hand-built layout that no other part holds
    /// </summary>
    public partial class CaseNewFlow
    {
        public CaseNewFlow(WFItem _env, ColItem _col = null)
        {
            env = _env;
            col = _col;
            InitializeComponent();
            this.DataContext = LanguageVM.INS;
            cm.mClick += MenuClick;
            CommentCollection = new CaseCommentItem(env.GetParam("case_comment", out string comments) ? comments : "");
            CommentCollection.CollectionChanged += SaveComments;
            RefferalSet();
            SetDTABLE();
            SetComboFilters();
            _event = WFEventManager.Instance;
            _event.RiseAction += RiseEvent;
            Unloaded += (s, e) => _event.RiseAction -= RiseEvent;
            SetTAbs();
        }

        /// <summary>
        /// Reads the case's records (pictures, lines, params, invoices, history) and shows them: its pictures,
        /// comments, staff, invoices and customer messages
        /// </summary>
        public async Task LoadImData()
        {
            var data = await DataReader.ReadAddItems(env.Envelope_id);
            env_data = data;
            add_info = data.addList;
            env.add_info = add_info;
            env.prec_list = data.plist;
            if (data.dlist.Count > 0)
                env.det_list = data.dlist;
            invlist = data.invoices;
            env.Params = data.case_params;
            foreach (var p in data.case_params)
                DefaultData.Instance.SetCaseParam(p.envelope_id, p.param, p.value);
            DefaultData.Instance.h_stat.RemoveAll(h => h.envelope_id == env.Envelope_id);
            DefaultData.Instance.h_stat.AddRange(data.history);
            SetMitchellBtns();
            foreach (var c in CommentCollection.Items)
                CommentList.Children.Add(new CaseComLine(env, CommentList.Children.Count, c, CommentCollection));
            DrawBT();
            LoadInvoces();
            LoadMessages();
            await DrawImage();
        }

        private async void SaveComments(object sender, EventArgs e)
        {
            string v = CommentCollection.ToString();
            DefaultData.Instance.SetCaseParam(env.Envelope_id, "case_comment", v);
            await DataReader.SetCaseParam(env.Envelope_id, "case_comment", v);
        }

        /// <summary>
        /// Frees the pictures shown (before others are drawn, or when the case window closes)
        /// </summary>
        public void Dispose()
        {
            foreach (var pad in FindPads(MainScroll))
                pad.IMG.Source = null;
            temp_imG = null;
            addInfos.Clear();
        }

        private static IEnumerable<ImagePad> FindPads(DependencyObject root)
        {
            if (root == null)
                yield break;
            foreach (var child in LogicalTreeHelper.GetChildren(root).OfType<DependencyObject>())
            {
                if (child is ImagePad pad)
                    yield return pad;
                else
                    foreach (var p in FindPads(child))
                        yield return p;
            }
        }

        #region Pictures

        /// <summary>
        /// A picture of the case clicked (its ImagePad holds it): shown large over the case screen
        /// </summary>
        public void ImageClick(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is FrameworkElement fe) || !(fe.Tag is AddInfoItem item))
                return;
            var imf = new ImageFlow(item, env.add_info, env);
            imf.imfClick += ImFlowClick;
            MainPlace.Children.Add(imf);
            isImageFlow = true;
        }

        /// <summary>
        /// The large picture view's buttons: Back returns to the case screen
        /// </summary>
        public void ImFlowClick(object sender, ImageFlowAction data, object obj = null)
        {
            if (data != ImageFlowAction.Back)
                return;
            foreach (var imf in MainPlace.Children.OfType<ImageFlow>().ToList())
            {
                imf.imfClick -= ImFlowClick;
                MainPlace.Children.Remove(imf);
            }
            isImageFlow = false;
        }

        /// <summary>
        /// The flow buttons: the case itself, its pictures by kind (as DrawImage numbers them), its parts, its history
        /// and its customer's files
        /// </summary>
        private async void Menu_Click(object sender, RoutedEventArgs e)
        {
            // the two unnamed buttons after PartsnewBtn: the history, the customer's files
            int after = mButtonsList.Children.IndexOf((UIElement)sender) - mButtonsList.Children.IndexOf(PartsnewBtn);
            var pics = new Dictionary<object, int> { { PrecBtn, 2 }, { SuppBtn, 3 }, { InvBtn, 4 }, { ComplBtn, 6 }, { DetBtn, 8 } };
            foreach (var b in mButtonsList.Children.OfType<Button>())
                b.IsEnabled = b != sender;
            if (pics.TryGetValue(sender, out int line))
            {
                upperline = line;
                Dispose();
                MainScroll.Children.Clear();
                await DrawImage();
                return;
            }
            Dispose();
            MainScroll.Children.Clear();
            if (after == 1)
                MainScroll.Children.Add(new HistoryGrid(env));
            else if (after == 2)
                ShowPicTab(10);
            else
            {
                MainScroll.Children.Add(MAINg ?? cFlow);
                if (sender == PartsnewBtn)
                {
                    SetPads(5);
                    SetPadBtnsEnble(5);
                }
            }
        }

        private void AddPicBtn_Click(object sender, RoutedEventArgs e)
        {
            Button_Click_62(sender, e);
        }

        #endregion Pictures

        #region Menu

        /// <summary>
        /// The case menu's actions (side menu buttons, CaseNewMenu)
        /// </summary>
        public async void MenuClick(object sender, CaseFlow.CaseButons type)
        {
            switch (type)
            {
                case CaseFlow.CaseButons.Result:
                    WFEventManager.Event(this, Events.OpenResult, env.Envelope_id);
                    break;
                case CaseFlow.CaseButons.CaseFolder:
                    WFEventManager.Event(this, Events.OpenCaseFolder, env.Envelope_id);
                    break;
                case CaseFlow.CaseButons.Reexport:
                    if (await DataReader.ReexportResult(env.Envelope_id))
                        WMessageBox.Show("Result re-exported", false, false);
                    break;
                case CaseFlow.CaseButons.MergeCase:
                    new CaseMergeWindow(env).Show();
                    break;
                case CaseFlow.CaseButons.CHINS:
                    new ChangeIns(env).ShowDialog();
                    break;
                case CaseFlow.CaseButons.CHOWUSER:
                    new ChangeOwnerUser(env).ShowDialog();
                    break;
                case CaseFlow.CaseButons.CloseCase:
                    SetCloseBtn_Click(sender, null);
                    break;
                case CaseFlow.CaseButons.OpenCase:
                    OpenCase();
                    break;
                case CaseFlow.CaseButons.Delete:
                    if (WMessageBox.Show("Are your sure want to delete this case " + env.GetYMMShort() + " ?", true, true, false) != DialogResult.OK)
                        return;
                    long id = env.Envelope_id;
                    await DefaultData.Instance.DeleteCase(id);
                    WFEventManager.Event(null, Events.CaseDeleted, JObject.Parse(JsonConvert.SerializeObject(new { Item = id })));
                    CloseCaseWindow();
                    break;
                case CaseFlow.CaseButons.Refresh:
                    CaseDetailWindow.upd_id = env.Envelope_id;
                    WFEventManager.Event(this, Events.UpdCaseDet, env.Envelope_id);
                    break;
                case CaseFlow.CaseButons.AddFille:
                    Button_Click_62(sender, null);
                    break;
                case CaseFlow.CaseButons.EditCaseData:
                    new CaseEditWindow(env).Show();
                    break;
                case CaseFlow.CaseButons.Export:
                case CaseFlow.CaseButons.ExportAndSend:
                    SendMitchellEMS_Click(sender, null);
                    break;
                case CaseFlow.CaseButons.MitchellMSG:
                    new MitchellMSG(env).ShowDialog();
                    break;
                case CaseFlow.CaseButons.MitchellJOBSTATUS:
                    StatusConfig.Instance.GetNameStatus(env.Status, out string stat);
                    if (await DataReader.SetMitchellStaus(env.Envelope_id, stat, DateTime.Now))
                        WMessageBox.Show("Job status sent to Mitchell: " + stat, false, false);
                    break;
                case CaseFlow.CaseButons.ExportCCC:
                    await DataReader.ExportCCC(env);
                    break;
                case CaseFlow.CaseButons.SetCCCJobId:
                    epardata_Click(sender, null);
                    break;
                case CaseFlow.CaseButons.DisableNotify:
                    env.isReview = !env.isReview;
                    await DataReader.SetReviewAbility(env.Envelope_id, env.isReview ? 1 : 0);
                    break;
            }
        }

        private void CloseCaseWindow()
        {
            var par = ControlHelper.GetParrentObj(this, "CaseDetailWindow");
            if (par != null)
                ((CaseDetailWindow)par).MClose();
        }

        private void TAction_Click(object sender, RoutedEventArgs e)
        {
            TAction.ContextMenu.IsOpen = true;
        }

        private void epardata_Click(object sender, RoutedEventArgs e)
        {
            if (env != null)
            {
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
            MoveTo mt = new MoveTo(DefaultData.Instance.StatList.GetByRoles(SessionInfo.Instance.roles, 2), env);
            mt.Show();
        }

        /// <summary>
        /// A referral user sees the case and its customer only: not its money (payments, payroll, report) nor its actions
        /// </summary>
        private void RefferalSet()
        {
            if (!SessionInfo.Instance.IsReferal)
                return;
            PaymentsTable.Visibility = Visibility.Hidden;
            PayRollTAble.Visibility = Visibility.Hidden;
            Reporttable.Visibility = Visibility.Hidden;
            PadButtons.Visibility = Visibility.Collapsed;
            TAction.Visibility = Visibility.Collapsed;
        }

        #endregion Menu

        #region Customer chat

        /// <summary>
        /// Saves a text as a note of the case (the calls made from the case screen)
        /// </summary>
        private async void SaveMsgAsNote(string text)
        {
            await DataReader.SendDialogMsg(env.Envelope_id, text, true);
            WFEventManager.Event(this, Events.UpdateCaseNewFlowMessages, null);
        }

        /// <summary>
        /// A customer message came (the event socket's sms_message): the chat is read again when it is this case's
        /// </summary>
        private void SetNewMsg(object data)
        {
            if (env != null && data is JToken j && JSONHelper.GetLong(j["envelope_id"]) == env.Envelope_id)
                LoadMessages();
        }

        public async void LoadMessages()
        {
            if (env == null)
                return;
            loader.Visibility = Visibility.Visible;
            List<DMessage> list = await DataReader.ReadMessges(env.Envelope_id);
            Dialog.Children.Clear();
            loader.Visibility = Visibility.Hidden;
            foreach (var m in list.Where(x => x.envelope_id == env.Envelope_id && x.to_num != "999"))
            {
                Dialog.Children.Add(new DialogMsg(m));
                noMSG.Visibility = Visibility.Hidden;
                noMSG.Tag = "1";
            }
            mScroll.ScrollToEnd();
        }

        private async void Button_Click(object sender, RoutedEventArgs e)
        {
            await SendText(dInput.Text, false);
        }

        private async void SendBtnAsNote_Click(object sender, RoutedEventArgs e)
        {
            await SendText(dInput.Text, true);
        }

        // the typed text sent to the customer (or kept as a note): shown at once, dimmed until the server took it
        private async Task SendText(string text, bool asNote)
        {
            if (string.IsNullOrEmpty(text))
                return;
            var msg = new DMessage { id = 0, date = DateTime.Now, envelope_id = env.Envelope_id, InBound = false, text = text, from = "0", to_num = asNote ? "999" : "" };
            var dm = new DialogMsg(msg);
            dm.dBorder.Opacity = 0.7;
            if (!asNote)
                Dialog.Children.Add(dm);
            dInput.Text = "";
            mScroll.ScrollToEnd();
            noMSG.Visibility = Visibility.Hidden;
            SmsSendResp res = await DataReader.SendDialogMsg(env.Envelope_id, text, asNote);
            dm.mitem.id = Convert.ToInt32(res.mid);
            if (res.res)
                dm.dBorder.Opacity = 1;
            else
            {
                dm.MSG.Text = "Sending Error! \n" + dm.MSG.Text;
                dm.Error.Text = res.err;
            }
            WFEventManager.Event(this, Events.UpdateCaseNewFlowMessages, null);
        }

        private void dInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            SendBtn.Background = (dInput.Text.Length > 0 ? "#007FFB" : "#FF5D5D5D").ToBrush();
            if (dInput.Text.EndsWith("@"))
                cmtext.IsOpen = true;
        }

        private void SendBtn_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TopHeaderLine1.Visibility = Visibility.Visible;
            noMSG.Visibility = Visibility.Hidden;
            Dialog.Visibility = Visibility.Hidden;
            Templates.Visibility = Visibility.Visible;
            grid_srch.Visibility = Visibility.Visible;
            mScroll.ScrollToVerticalOffset(0);
        }

        // closes the templates and shows the chat again
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Templates.Visibility = Visibility.Hidden;
            if (noMSG.Tag == null || noMSG.Tag.ToString() != "1")
                noMSG.Visibility = Visibility.Visible;
            Dialog.Visibility = Visibility.Visible;
            mScroll.ScrollToVerticalOffset(mScroll.ScrollableHeight);
            TopHeaderLine1.Visibility = Visibility.Hidden;
            grid_srch.Visibility = Visibility.Hidden;
        }

        // a double click on the templates' header enlarges (or restores) the chat
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
                MaximizeMinimizeDialog();
        }

        private void Templates_Loaded(object sender, RoutedEventArgs e)
        {
            LoadTempl();
        }

        /// <summary>
        /// The case's values that the templates name ({Owner Name}, ...; @owname, ... for the @ menu) and the
        /// shop's templates as buttons
        /// </summary>
        public async void LoadTempl()
        {
            if (env == null)
                return;
            temp_dock.Children.Clear();
            DefaultData.CustomTemplate.Clear();
            DefTemp.Clear();
            DefData.Clear();
            void Add(string key, string tkey, string value)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    DefData[key] = value;
                    DefTemp[tkey] = value;
                }
            }
            Add("{Owner Name}", "@owname", env.OwnerName);
            Add("{VIN}", "@vin", env.Vin);
            Add("{Phone}", "@phone", env.OwnerPhone);
            Add("{RO}", "@ro", env.env_no);
            Add("{Claim #}", "@claim", env.claim);
            Add("{Plate #}", "@plate", env.plate);
            Add("{Est system}", "@est", env.EstSystem);
            Add("{Insurance}", "@ins", DefaultData.Instance.GetInsName(env.insurance_id));
            Add("{Created date}", "@credate", env.create_date.ToString("MMM  dd, yyyy"));
            Add("{Updated date}", "@update", env.transmit_date.ToString("MMM  dd, yyyy"));
            Add("{Estimate ID}", "@estid", env.EstimateFileId);
            if (DefaultData.Instance.GetScheduleDate(env, out DateTime sc))
                Add("{Schedule date}", "@shcdate", sc.ToString("MM/dd/yyyy"));
            Add("{Email}", "@email", env.Email);
            cmtext.Items.Clear();
            foreach (var item in DefTemp)
            {
                Label lb = new Label() { Content = item.Key, Foreground = Brushes.White };
                lb.MouseLeftButtonDown += AddMdownCM;
                cmtext.Items.Add(lb);
            }
            foreach (SmsSendTempalte t in await DataReader.GetTemplates())
                AddTemplateButton(t);
        }

        private void AddTemplateButton(SmsSendTempalte t)
        {
            if (DefaultData.CustomTemplate.ContainsKey(t.name))
                return;
            DefaultData.CustomTemplate.Add(t.name, t.text);
            Label name = new Label() { Foreground = Brushes.White, Content = t.name, FontSize = 12, Tag = t.id, Uid = t.text };
            name.MouseLeftButtonDown += AddMdown;
            temp_dock.Children.Add(new Button() { Content = name, Height = 27, Margin = new Thickness(5) });
        }

        // a template clicked: its text, with the case's values put in, goes into the message
        private void AddMdown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Label lb)
                AddTemp(lb.Uid);
        }

        // an @ value picked: it takes the place of the @ typed
        private void AddMdownCM(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is Label lb))
                return;
            string text = dInput.Text.EndsWith("@") ? dInput.Text.Substring(0, dInput.Text.Length - 1) : dInput.Text;
            dInput.Text = (text + " " + DefTemp[lb.Content.ToString()] + " ").TrimStart(' ').Replace("  ", " ");
            cmtext.IsOpen = false;
            k2 = -1;
            dInput.SelectionStart = dInput.Text.Length;
        }

        /// <summary>
        /// A template's text put into the message, the case's values in place of their names
        /// </summary>
        private void AddTemp(string text)
        {
            foreach (var item in DefData)
                text = text.Replace(item.Key, item.Value);
            dInput.Text = (dInput.Text.TrimEnd() + " " + text).TrimStart(' ');
        }

        private void AddNewTemplate(object data)
        {
            if (data is SmsSendTempalte t)
                AddTemplateButton(t);
        }

        private void srchText1_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            search = srchTextTempl.Text;
            hdLabelTemp.Content = search == "" ? "Search template..." : "";
            crstTemp.Visibility = search.Length > 0 ? Visibility.Visible : Visibility.Hidden;
            foreach (var bt in temp_dock.Children.OfType<Button>())
            {
                if (bt.Content is Label l)
                    bt.Visibility = l.Content.ToString().ToUpper().Contains(search.ToUpper()) ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void crstTemp_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchTextTempl.Text = "";
        }

        private void AddTemplate_Click(object sender, RoutedEventArgs e)
        {
            new TemplateNotes(env).Show();
        }

        // shows or hides the customer chat
        internal void btn_msg_Click(object sender, RoutedEventArgs e)
        {
            xChatGrid.Visibility = xChatGrid.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            if (xChatGrid.Visibility == Visibility.Visible)
                LoadMessages();
        }

        // a message to the staff about the case (with the part rows checked, when on the parts tab)
        private void btn_OpenMsg_Click(object sender, RoutedEventArgs e)
        {
            var parts = ChechParts(PartEstList);
            var mes = CaseDetailWindow.lowerLine == 5 && parts.Count != 0 ? new MessageFromCNF(env, parts) : new MessageFromCNF(env);
            mes.Show();
        }

        #endregion Customer chat

        #region Case info, staff and lines

        /// <summary>
        /// Saves the customer's phone and email as edited on the case screen
        /// </summary>
        private async void btn_ok_Click(object sender, RoutedEventArgs e)
        {
            var edit = new EditData();
            edit.SetField("phone", Phone.Text.Trim());
            edit.SetField("email", Email.Text.Trim());
            if (await DataReader.SaveEditData(env.Envelope_id, edit))
                DefaultData.Instance.SaveEditData(env.Envelope_id, edit);
            else
                WMessageBox.Show("Saving failed", false, false);
        }

        /// <summary>
        /// The total of the customer's additional services set by hand (the services list's total)
        /// </summary>
        private async void btn_changetotal_Click(object sender, RoutedEventArgs e)
        {
            double total = 0;
            foreach (var tb in ServicesList.Children.OfType<TextBox>())
                if (double.TryParse(tb.Text, out double v))
                    total += v;
            lb_totalCAD.Content = total.ToString("F2");
            DefaultData.Instance.SetCaseParam(env.Envelope_id, "customer_off_serv_total", total.ToString("F2"));
            await DataReader.SetCaseParam(env.Envelope_id, "customer_off_serv_total", total.ToString("F2"));
        }

        /// <summary>
        /// The staff of the case (estimators, body, paint, others) with their buttons; a name click filters the lines to that person
        /// </summary>
        private void DrawBT()
        {
            if (env == null)
                return;
            foreach (var list in new[] { EstimList, BodyList, PaintList, OTHList })
                list.Children.Clear();
            foreach (var p in env.BtEstList)
            {
                var bi = new CaseBtEstItem(p, env);
                bi.removeBTEst += RemoveBtEst;
                (p.type == 1 ? EstimList : p.role == 3 ? BodyList : p.role == 4 ? PaintList : OTHList).Children.Add(bi);
            }
        }

        private void RemoveBtEst(object sender, Persons person, bool isFilter)
        {
            if (isFilter)
            {
                fUid = person.user_id;
                SortFilter("", fUid);
                crst.Visibility = Visibility.Visible;
                return;
            }
            if (sender is CaseBtEstItem x && x.Parent is Panel panel)
                panel.Children.Remove(x);
            env.BtEstList.Remove(person);
            DefaultData.Instance.DelPerson(person, env.Envelope_id);
        }

        /// <summary>
        /// The case was edited (CaseEditWindow read it again): this screen takes the new case
        /// </summary>
        private void UpdateEditCase(object data)
        {
            if (data is WFItem item && env != null && item.Envelope_id == env.Envelope_id)
            {
                item.det_list = env.det_list;
                item.add_info = env.add_info;
                env = item;
                DefaultData.Instance.SetOneItem(item);
                GenData();
            }
        }

        /// <summary>
        /// A custom line of the case was edited: the estimate lines are drawn again
        /// </summary>
        private async void EditCustomLineInCase(object data)
        {
            if (env != null)
                await RefreshDet();
        }

        /// <summary>
        /// The lines' frozen labor assignment changed (FrozenLaborAssign): the assignment is checked again
        /// </summary>
        private void FrozenAssignSet(object data)
        {
            if (env != null && long.TryParse(data?.ToString(), out long id) && id == env.Envelope_id)
                CheckAssign();
        }

        /// <summary>
        /// Compare with a payroll row (PayRollRow): only the lines that it pays for are shown
        /// </summary>
        private void TakeRows(object data)
        {
            if (!(data is PayRollRow row))
                return;
            var refs = row.item.Details.Select(d => d.db_reference).ToList();
            foreach (var r in STackTAble.Children.OfType<CaseFlowDetRow>())
                r.Visibility = r.detail != null && refs.Contains(r.detail.db_reference) ? Visibility.Visible : Visibility.Hidden;
            crst.Visibility = Visibility.Visible;
            SetTotalsHeader();
            ComparePayRollRow(row);
        }

        /// <summary>
        /// The marks of the tab given (5 the parts, else the estimate lines) are dropped (after an assignment)
        /// </summary>
        private void DropMarkAll(int activeCol)
        {
            if (activeCol == 5)
            {
                foreach (var r in PartEstList.Children.OfType<CaseFlowPartRow>())
                    r.SetCheck(false);
                PartGal.Visibility = Visibility.Hidden;
            }
            else
            {
                MarkCheckLines(false);
                CheckLinesGal.Visibility = Visibility.Hidden;
            }
        }

        private void UnselectMarkedPartVoid()
        {
            foreach (var r in PartEstList.Children.OfType<CaseFlowPartRow>())
                r.SetCheck(false);
            PartGal.Visibility = Visibility.Hidden;
        }

        // the supplements' pictures
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            ShowPicTab(2);
        }

        #endregion Case info, staff and lines

        #region Parts

        /// <summary>
        /// The part rows checked in a part list
        /// </summary>
        public static List<CaseFlowPartRow> ChechParts(StackPanel list)
        {
            return list.Children.OfType<CaseFlowPartRow>().Where(r => r.isChecketd).ToList();
        }

        // the estimate lines checked
        private List<DetailItem> GetPartToSend()
        {
            return STackTAble.Children.OfType<CaseFlowDetRow>().Where(r => r.isChecked && r.detail != null).Select(r => r.detail).ToList();
        }

        // the estimate's part rows checked
        private List<DetailItem> GetEstPartToSend()
        {
            return ChechParts(PartEstList).Where(r => r.detail != null).Select(r => r.detail).ToList();
        }

        // a part of no known number: added to the case through an invoice
        private void ViewPart_Click(object sender, MouseButtonEventArgs e)
        {
            var row = ControlHelper.GetParrentObj((DependencyObject)sender, "CaseFlowPartRow") as CaseFlowPartRow;
            if (row?.detail != null)
                new AddPartInvoice(env, row.detail).Show();
        }

        private void PartsCheckChange(object sender, MouseButtonEventArgs e)
        {
            bool show = PartGal.Visibility != Visibility.Visible;
            PartGal.Visibility = show ? Visibility.Visible : Visibility.Hidden;
            foreach (var r in PartEstList.Children.OfType<CaseFlowPartRow>())
                r.SetCheck(show);
        }

        private void ScCheckChange(object sender, MouseButtonEventArgs e)
        {
            bool show = ScGal.Visibility != Visibility.Visible;
            ScGal.Visibility = show ? Visibility.Visible : Visibility.Hidden;
            foreach (var r in PartSchList.Children.OfType<CaseFlowPartRow>())
                r.SetCheck(show);
        }

        /// <summary>
        /// The checked estimate parts are scheduled (ordered from a vendor with a date), one by one
        /// </summary>
        private async void SchedToVendor_Click(object sender, RoutedEventArgs e)
        {
            var rows = ChechParts(PartEstList).Where(r => r.detail != null).ToList();
            foreach (var r in rows)
                new AddScedulePart(r.detail).ShowDialog();
            if (rows.Count > 0)
                await RefreshOrder();
        }

        /// <summary>
        /// The checked scheduled parts are deleted from the warehouse
        /// </summary>
        private async void DelWhPart_Click(object sender, RoutedEventArgs e)
        {
            var rows = ChechParts(PartSchList).Where(r => r.scp != null).ToList();
            if (rows.Count == 0 || WMessageBox.Show("Delete " + rows.Count + " scheduled part(s)?", true, true, false) != DialogResult.OK)
                return;
            foreach (var r in rows)
            {
                if (await DataReader.DelWHPart(r.scp))
                {
                    env_data.parts.Remove(r.scp);
                    PartSchList.Children.Remove(r);
                }
            }
        }

        #endregion Parts

        #region Scrolling

        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            grd_Scroll.Visibility = scrl_Cnf.ScrollableHeight > 0 ? Visibility.Visible : Visibility.Collapsed;
            UpperScroll.IsEnabled = scrl_Cnf.VerticalOffset > 0;
            DownScroll.IsEnabled = scrl_Cnf.VerticalOffset < scrl_Cnf.ScrollableHeight;
        }

        private void DownScroll_MouseDown(object sender, RoutedEventArgs e)
        {
            scrl_Cnf.PageDown();
        }

        private void UpperScroll_Click(object sender, RoutedEventArgs e)
        {
            scrl_Cnf.PageUp();
        }

        #endregion Scrolling

        // the layout is built in code (InitializeComponent), so there are no XAML connection ids to hand out
        void System.Windows.Markup.IComponentConnector.InitializeComponent() => InitializeComponent();

        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) =>
            throw new NotSupportedException("CaseNewFlow builds its layout in code");
    }
}
