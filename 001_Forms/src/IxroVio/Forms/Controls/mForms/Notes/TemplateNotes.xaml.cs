/*
 * Runs a window for composing message templates from placeholder tokens. LoadTemps fills the
 * static DefaultData.DefaultTemplate with one token for each work-item field that has a value,
 * then fetches the saved custom templates. It shows the tokens as blue buttons, the saved
 * templates as green buttons, and adds one day-offset item. Clicking a button inserts its token
 * into txbk_tempval at cursorPosition. Right-clicking a custom template loads it for editing,
 * switching AddTemplate into "Save changes" mode. Add, save and delete each send through
 * DataReader.SendTemplateMsg, refetch all templates, refill DefaultData.CustomTemplate, rebuild
 * the buttons with LoadTemps and raise a WFEventManager event.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace IxroVio.Forms.Controls.mForms.Notes
{
    /// <summary>
    /// Interaction logic for TemplateNotes.xaml
    /// </summary>
    public partial class TemplateNotes : Window
    {
        private WFItem env;
        /// <summary>
        /// Caret index in txbk_tempval, updated on text change and mouse-up; AddMdown inserts
        /// tokens here.
        /// </summary>
        public int cursorPosition = 0;
        /// <summary>
        /// Name of the custom template being edited; empty when not editing.
        /// </summary>
        string keyEdit = "";
        string search = "";
        /// <summary>
        /// Server id of the template being edited, taken from the green label's Tag; 0 means none,
        /// and DeleteEdit_Click acts only when it is above 0.
        /// </summary>
        int EditId;

        /// <summary>
        /// Picks one schedule date by priority: pick-up first, then drop-off, then customer
        /// drop-off. Example: with only sc_drop_off_date set to 3 March 2024 it returns "DROP OFF:
        /// 03/03/2024". It returns an empty string when none of the three parses.
        /// </summary>
        public string GetSchedDate(WFItem env)
        {
            string sdate = "";
            DateTime date;
            if (env.GetDateTimeParam("sc_pick_up_date", out date))
            {
                sdate = "PICK UP: " + date.ToString("MM/dd/yyyy");
            }
            else
                if (env.GetDateTimeParam("sc_drop_off_date", out date))
                {
                    sdate = "DROP OFF: " + date.ToString("MM/dd/yyyy");
                }
                else
                    if (env.GetDateTimeParam("customer_dropoff_date", out date))
                {
                    sdate = "CUSTOMER: " + date.ToString("MM/dd/yyyy");
                }
            return sdate;
        }


        /// <summary>
        /// Rebuilds the dock from DefaultTemplate: one blue button per key, with the key as label
        /// text and Tag "0".
        /// </summary>
        private void CreateButtonsTemp()
        {
            temp_dock.Children.Clear();
            foreach (KeyValuePair<string, string> entry in DefaultData.DefaultTemplate)
            {
                
                Label templ = new Label()
                {
                    Foreground = Brushes.White,
                    Content = entry.Key,
                    FontSize = 12,
                    FontFamily = new FontFamily("Roboto"),
                    Tag = "" + 0,
                };
                Button stat = new Button() { Content = templ, Height = 27, Margin = new Thickness(5) };

                // The handler sits on the inner label, so AddMdown receives the Label as sender.
                templ.MouseLeftButtonDown += AddMdown;
                stat.Style = (Style)FindResource("CenterBlueButton");
                stat.Content = templ;
                // The add is queued on the dispatcher. When this runs on the UI thread, the
                // day-offset item added below joins Children first and these buttons follow.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    temp_dock.Children.Add(stat);
                }));
            }

            MsgDaysTemplateItem tempd = new MsgDaysTemplateItem();
            tempd.mButton.MouseLeftButtonDown += AddMdown;
            temp_dock.Children.Add(tempd);
        }

        /// <summary>
        /// It is async void, so callers never wait for it; the buttons appear only after
        /// GetTemplates completes. Clearing the static DefaultTemplate changes it for every other
        /// reader of DefaultData.
        /// </summary>
        private async void LoadTemps(WFItem env)
        {
            DefaultData.DefaultTemplate.Clear();
            // Each token is offered only when its source value is non-empty, or non-null for the
            // dates. AddMdown and the duplicate-name check in AddTemplate_Click therefore see only
            // the keys present for this item.
            if (env.OwnerName != "")
            {
                DefaultData.DefaultTemplate.Add("Owner Name", "{Owner Name}");
            }
            if (env.Vin != "")
            {
                DefaultData.DefaultTemplate.Add("VIN", "{VIN}");
            }
            if (env.OwnerPhone != "")
            {
                DefaultData.DefaultTemplate.Add("Phone", "{Phone}");
            }
            if (env.env_no != "")
            {
                DefaultData.DefaultTemplate.Add("RO", "{RO}");
            }
            if (env.claim != "")
            {
                DefaultData.DefaultTemplate.Add("Claim #", "{Claim #}");
            }
            if (env.plate != "")
            {
                DefaultData.DefaultTemplate.Add("Plate #", "{Plate #}");
            }
            if (env.EstSystem != "")
            {
                DefaultData.DefaultTemplate.Add("Est system", "{Est system}");
            }
            if (DefaultData.Instance.GetInsName(env.insurance_id) != "")
            {
                DefaultData.DefaultTemplate.Add("Insurance", "{Insurance}");
            }
            if (env.create_date != null)
            {
                DefaultData.DefaultTemplate.Add("Created date", "{Created date}");
            }
            if (env.transmit_date != null)
            {
                DefaultData.DefaultTemplate.Add("Updated date", "{Updated date}");
            }
            if (env.EstimateFileId != "")
            {
                DefaultData.DefaultTemplate.Add("Estimate ID", "{Estimate ID}");
            }
            if (GetSchedDate(env) != "")
            {
                DefaultData.DefaultTemplate.Add("Schedule date", "{Schedule date}");
            }
            if (env.Email != "")
            {
                DefaultData.DefaultTemplate.Add("Email", "{Email}");
            }
            // The key here is "User Name", but the inserted token is "{UserName}", without the
            // space.
            if (SessionInfo.Instance.Name != "")
            {
                DefaultData.DefaultTemplate.Add("User Name", "{UserName}");
            }
            List<SmsSendTempalte> temps = new List<SmsSendTempalte>();
            temps = await DataReader.GetTemplates();
            // Called after the await, so the blue buttons come after the fetch; this clears the
            // dock, and the green buttons below are appended after it.
            CreateButtonsTemp();

            if (temps != null)
                foreach (SmsSendTempalte temp in temps)
                {

                    // Tag carries the template id that EditMdown reads back into EditId; Uid
                    // carries the template text. AddMdown resolves green labels through
                    // DefaultData.CustomTemplate, which this method itself does not fill.
                    Label templ = new Label()
                    {
                        Foreground = Brushes.White,
                        Content = temp.name,
                        FontSize = 12,
                        FontFamily = new FontFamily("Roboto"),
                        Tag = temp.id,
                        Uid = temp.text
                    };
                    Button stat = new Button() { Content = templ, Height = 27, Margin = new Thickness(5) };
                    stat.Style = (Style)FindResource("CenterGreenButton");
                    templ.MouseLeftButtonDown += AddMdown;
                    templ.MouseRightButtonDown += EditMdown;
                    templ.ToolTip = "Right click to edit";
                    // Awaiting BeginInvoke waits until each button has been added before the next
                    // one is built.
                    await this.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            temp_dock.Children.Add(stat);
                        }));
                }
        }
        public TemplateNotes(WFItem _env)
        {
            InitializeComponent();
            env = _env;
            // Not awaited, so the window shows before the template buttons are loaded.
            this.LoadTemps(_env);

        }
        private void CloseEvent()
        {
            this.Close();
        }
        public void MClose()
        {
            this.Close();
        }
        /// <summary>
        /// Window caption controls: a Grid whose Tag parses to 1 closes the window, 2 toggles
        /// maximized and 3 toggles minimized. Any other sender or tag leaves tabId at 0 and does
        /// nothing; exceptions are swallowed.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int tabId = 0;
                if (sender is Grid)
                {
                    int t;
                    int.TryParse(((Grid)sender).Tag.ToString(), out t);
                    tabId = t;
                }
                switch (tabId)
                {
                    case 1:
                        this.MClose();
                        break;
                    case 2:
                        if (this.WindowState == System.Windows.WindowState.Maximized)
                        {
                            this.WindowState = System.Windows.WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = System.Windows.WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (this.WindowState == System.Windows.WindowState.Minimized)
                        {
                            this.WindowState = System.Windows.WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = System.Windows.WindowState.Minimized;
                        }
                        break;
                    default:
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Lets the window be dragged by its title grid with the left button.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }


        /// <summary>
        /// Resolves the clicked element to a token and inserts it into txbk_tempval. A sender of
        /// any other kind fails the Label cast, and the catch leaves the text unchanged.
        /// </summary>
        public void AddMdown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                string v = "";
                // Clicks inside the day-offset item may come from a child element, so the sender
                // is replaced by its MsgDaysTemplateItem ancestor when one is found.
                var par = ControlHelper.GetParrentObj((FrameworkElement)sender, "MsgDaysTemplateItem");
                if (par != null)
                {
                    sender = par;
                }
                if (sender is MsgDaysTemplateItem)
                {
                    int i = ((MsgDaysTemplateItem)sender).Days;
                    // Builds a signed day token. Example: Days 3 gives "{+3d}", -2 gives "{-2d}",
                    // and 0 gives "{+0d}".
                    v = "{" + ((i >= 0) ? "+" : "-") + Math.Abs(i).ToString() + "d}";
                }
                else
                {
                    var st = (Label)sender;
                    if (st.Content != null)
                    {
                        if (DefaultData.CustomTemplate.ContainsKey(st.Content.ToString()))
                        {
                            v = DefaultData.CustomTemplate[st.Content.ToString()];
                        }
                        // This lookup runs second, so when a name exists in both dictionaries the
                        // default token wins. A label found in neither inserts an empty string.
                        if (DefaultData.DefaultTemplate.ContainsKey(st.Content.ToString()))
                        {
                            v = DefaultData.DefaultTemplate[st.Content.ToString()];
                        }
                    }
                }
                var nt = txbk_tempval.Text;
                // Trailing spaces are trimmed before comparing with the caret. Example: with
                // "Hello " and cursor 6, the trimmed length 5 is not above 6, so the result is
                // "Hello {VIN}".
                nt = nt.TrimEnd(' ');
                if (nt.Length > cursorPosition)
                {
                    // A caret inside the text inserts the token with no added space. Example: "Hi"
                    // with cursor 0 becomes "{VIN}Hi".
                    nt = nt.Insert(cursorPosition, v);
                    nt = nt.TrimStart(' ');
                    txbk_tempval.Text = nt;
                }
                else
                {
                    nt = nt + " " + v;
                    nt = nt.TrimStart(' ');
                    txbk_tempval.Text = nt;
                }
            }
            catch(Exception ex)
            { }
        }

        /// <summary>
        /// Right-click on a green label enters edit mode, but only when its text names a custom
        /// template. It fills the name and body boxes, records keyEdit and EditId, relabels
        /// AddTemplate "Save changes" and shows the Cancel and Delete buttons.
        /// </summary>
        public void EditMdown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Label && DefaultData.CustomTemplate.ContainsKey(((Label)sender).Content.ToString()))
            {
                var label = (Label)sender;
                keyEdit = label.Content.ToString();
                tempName.Text = keyEdit;
                AddTemplate.Content = "Save changes";
                
                EditId = Convert.ToInt32(label.Tag);
                txbk_tempval.Text = DefaultData.CustomTemplate[keyEdit];
                CancelEdit.Visibility = Visibility.Visible;
                DeleteEdit.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Filters the dock by a case-insensitive substring match on each button's label text; an
        /// empty search shows them all. The day-offset item is not a Button, so it stays visible
        /// whatever the search.
        /// </summary>
        private void srchText_TextChanged(object sender, TextChangedEventArgs e)
        {
            search = srchText.Text;
            if (search == "")
            {
                hdLabel.Content = "Start typing for search";
            }
            else
            {
                hdLabel.Content = "";
            }
            // The clear-search cross is shown only while there is search text.
            crst.Visibility = srchText.Text.Length > 0 ? Visibility.Visible : Visibility.Hidden;

            foreach (var stackElementOBJ in temp_dock.Children)
            {
                if (stackElementOBJ is Button)
                {
                    var stackElement = (Button)stackElementOBJ;
                    if (stackElement.Content is Label)
                    {
                        if (((Label)stackElement.Content).Content.ToString().ToUpper().Contains(search.ToUpper()))
                        {
                            stackElement.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            stackElement.Visibility = Visibility.Collapsed;
                        }
                    }

                }
            }
        }

        private void txbk_tempval_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {

        }

        /// <summary>
        /// The mode is read from the button's own caption: "Save changes", set by EditMdown,
        /// updates the edited template by EditId. Any other caption adds a new template, provided
        /// both name and body are non-empty.
        /// </summary>
        private async void AddTemplate_Click(object sender, RoutedEventArgs e)
        {
            
                if (sender is Button)
                {
                    var stat = (Button)sender;
                    if(stat.Content.ToString()== "Save changes")
                    {
                        stat.Content = "Add template";
                        // The false argument is passed on every add and update path, while
                        // DeleteEdit_Click passes true.
                        await DataReader.SendTemplateMsg(new SmsSendTempalte()
                        {
                            id = EditId,
                            type = 0,
                            name = tempName.Text.ToString(),
                            text = txbk_tempval.Text.ToString(),
                            data = "",
                        },false);
                        // After saving, the inputs are cleared and CustomTemplate is rebuilt from
                        // a fresh fetch. LoadTemps then redraws the buttons, and other listeners
                        // get UpdateEditTemplate.
                        txbk_tempval.Text = "";
                        tempName.Text = "";
                        List<SmsSendTempalte> temps = new List<SmsSendTempalte>();
                        temps = await DataReader.GetTemplates();
                        DefaultData.CustomTemplate.Clear();
                        foreach (var tp in temps)
                        {
                            DefaultData.CustomTemplate.Add(tp.name, tp.text);
                        }
                        LoadTemps(env);
                        WFEventManager.Event(null, Events.UpdateEditTemplate, null);
                        CancelEdit.Visibility = Visibility.Hidden;
                        DeleteEdit.Visibility = Visibility.Collapsed;
                    }
                    else
                    if (txbk_tempval.Text != "" && tempName.Text!="")
                        {
                        // A new name is rejected on an exact, case-sensitive match with any custom
                        // or currently offered default key. Example: "VIN" is refused while the
                        // item has a VIN, but "vin" is accepted.
                        bool chk_ins = false;
                        SmsSendTempalte tempalte = new SmsSendTempalte()
                        {
                            id = 0,
                            type = 0,
                            name = tempName.Text.ToString(),
                            text = txbk_tempval.Text.ToString(),
                            data = "",
                        };

                        foreach (var tp in DefaultData.CustomTemplate.Keys)
                        {
                            if (tp == tempalte.name)
                            {
                                chk_ins = true;
                            }
                        }
                        foreach (var tp in DefaultData.DefaultTemplate.Keys)
                        {
                            if (tp == tempalte.name)
                            {
                                chk_ins = true;
                            }
                        }
                        if (!chk_ins)
                        {
                            
                            // New templates are sent with id 0; after the refetch, AddNewTemplate
                            // carries the template object that was sent.
                            await DataReader.SendTemplateMsg(tempalte, false);
                            txbk_tempval.Text = "";
                            tempName.Text = "";
                            
                            List<SmsSendTempalte> temps = new List<SmsSendTempalte>();
                            temps = await DataReader.GetTemplates();
                            DefaultData.CustomTemplate.Clear();
                            foreach (var tp in temps)
                            {
                                DefaultData.CustomTemplate.Add(tp.name, tp.text);
                            }
                            LoadTemps(env);
                            WFEventManager.Event(null, Events.AddNewTemplate, tempalte);
                        }
                        else
                        {
                            WMessageBox.Show("Template name already in use. Please choose another one.", true, false, false);
                        }
                    }
                }
            

        }

        /// <summary>
        /// Shows the "Template name" placeholder only while the name box is empty.
        /// </summary>
        private void tempName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if(tempName.Text=="")
            {
                lbl_tempName.Content = "Template name";
            }
            else
            {
                lbl_tempName.Content = "";
            }
        }

        /// <summary>
        /// Clearing the text fires srchText_TextChanged, which makes every button visible again.
        /// </summary>
        private void crst_MouseDown(object sender, MouseButtonEventArgs e)
        {
            srchText.Text = "";
        }

        /// <summary>
        /// Leaves edit mode without sending anything, restoring the add state.
        /// </summary>
        private void CancelEdit_Click(object sender, RoutedEventArgs e)
        {
            CancelEdit.Visibility = Visibility.Collapsed;
            DeleteEdit.Visibility = Visibility.Collapsed;
            tempName.Text = "";
            txbk_tempval.Text = "";
            EditId = 0;
            keyEdit = "";
            AddTemplate.Content = "Add template";
        }

        /// <summary>
        /// The template built here carries the id, name and body of the one being edited, and the
        /// true argument is used only on this path. Failures are swallowed.
        /// </summary>
        private async void DeleteEdit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SmsSendTempalte tempalte = new SmsSendTempalte()
                {
                    id = EditId,
                    type = 0,
                    name = tempName.Text.ToString(),
                    text = txbk_tempval.Text.ToString(),
                    data = "",
                };
                if (EditId > 0)
                {
                    await DataReader.SendTemplateMsg(tempalte, true);
                    txbk_tempval.Text = "";
                    tempName.Text = "";
                    List<SmsSendTempalte> temps = new List<SmsSendTempalte>();
                    temps = await DataReader.GetTemplates();
                    DefaultData.CustomTemplate.Clear();
                    foreach (var tp in temps)
                    {
                        DefaultData.CustomTemplate.Add(tp.name, tp.text);
                    }
                    LoadTemps(env);
                    WFEventManager.Event(null, Events.UpdateEditTemplate, null);
                }
            }
            catch { }
            // Runs whether or not the delete succeeded or EditId was set, so the window always
            // returns to add mode.
            CancelEdit.Visibility = Visibility.Collapsed;
            DeleteEdit.Visibility = Visibility.Collapsed;
            tempName.Text = "";
            txbk_tempval.Text = "";
            EditId = 0;
            keyEdit = "";
            AddTemplate.Content = "Add template";
        }

        /// <summary>
        /// cursorPosition changes only here and on mouse-up, so a caret moved with the keyboard
        /// alone keeps the last recorded index.
        /// </summary>
        private void txbk_tempval_TextChanged(object sender, TextChangedEventArgs e)
        {
            cursorPosition = txbk_tempval.SelectionStart;
        }

        private void txbk_tempval_MouseUp(object sender, MouseButtonEventArgs e)
        {
            cursorPosition = txbk_tempval.SelectionStart;
        }
    }
}
