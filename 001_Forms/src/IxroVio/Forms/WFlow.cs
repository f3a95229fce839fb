using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Controls.mForms;
using IxroVio.Forms.ListControls;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace IxroVio.Forms
{
    /// <summary>
    /// The workflow board (MenuButtons.Workflow): the search pad (NewSchPad) with the lists of estimators,
    /// body techs and painters, and one column for each status that the user's roles see, holding a card
    /// (ListItem) for each case in that status, the higher priority first, then the last moved first
    /// </summary>
    public partial class WFlow : UserControl, IDisposable
    {
        private readonly WFEventManager _event = WFEventManager.Instance;
        private readonly NewSchPad SEARCH = new NewSchPad();
        private readonly StackPanel columns = new StackPanel { Orientation = Orientation.Horizontal };
        private readonly ScrollViewer hScroll = new ScrollViewer { HorizontalScrollBarVisibility = ScrollBarVisibility.Auto, VerticalScrollBarVisibility = ScrollBarVisibility.Disabled };
        private readonly Grid Loader = new Grid();
        private readonly Dictionary<int, StackPanel> lists = new Dictionary<int, StackPanel>();
        private readonly Dictionary<int, Label> headers = new Dictionary<int, Label>();
        private string query = "";
        private bool waitOnly = false;

        public WFlow()
        {
            var root = new Grid();
            root.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            root.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            root.Children.Add(SEARCH);
            hScroll.Content = columns;
            Grid.SetRow(hScroll, 1);
            root.Children.Add(hScroll);
            Grid.SetRowSpan(Loader, 2);
            root.Children.Add(Loader);
            AddDFR(root);
            Content = root;

            var dt = DefaultData.Instance;
            AddPersons(dt.bodytech, SEARCH.nbtBTL, "Bodytechs");
            AddPersons(dt.estim, SEARCH.nbtESTL, "Estimators");
            AddPersons(dt.painters, SEARCH.nbtPNTL, "Painters");
            SEARCH.CheckButtons();
            SEARCH.SetAssignetHours();
            SEARCH.srhcQuery += SearchQuery;
            SEARCH.toggleSet += ToggleSet;
            SEARCH.arrowClick += ArrowClick;
            SEARCH.clickBTButton += ClickBTButton;
            SEARCH.clearFiltersAct += ClearFilters;

            AddHandler(ContextMenuClosingEvent, new ContextMenuEventHandler((s, e) =>
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(PlaceMoved))));
            _event.RiseAction += EventsAction;
            Unloaded += (s, e) => Dispose();
            Fill();
        }

        // the DFR bar (WFlow.CaseForms.cs)
        partial void AddDFR(Grid root);

        private void AddPersons(List<Persons> persons, Label button, string title)
        {
            var list = new NewBTEstList();
            foreach (Persons p in persons)
            {
                list.wList.Children.Add(new PersonItem(p, false));
            }
            button.Content = $"{title} ({list.wList.Children.Count})";
            button.Tag = button.Content;
            SEARCH.NewBTESTMenu.Children.Add(list);
        }

        /// <summary>
        /// The columns and their cards from the cases in DefaultData
        /// </summary>
        public void Fill()
        {
            columns.Children.Clear();
            lists.Clear();
            headers.Clear();
            var stats = DefaultData.Instance.StatList.GetByRoles(SessionInfo.Instance.roles, 1).OrderBy(s => s.Index).ToList();
            foreach (CStatus st in stats)
            {
                var col = new DockPanel { Width = 560, Margin = new Thickness(3) };
                var header = new Label { Content = st.Name, FontWeight = FontWeights.Bold };
                DockPanel.SetDock(header, Dock.Top);
                col.Children.Add(header);
                var list = new StackPanel();
                col.Children.Add(new ScrollViewer { VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Content = list });
                columns.Children.Add(col);
                lists[st.id] = list;
                headers[st.id] = header;
            }
            foreach (WFItem env in DefaultData.Instance.items.OrderByDescending(i => i.case_priority).ThenByDescending(i => i.transmit_date))
            {
                if (lists.TryGetValue(env.Status, out StackPanel list))
                {
                    var card = new ListItem(env);
                    card.Visibility = Shown(env) ? Visibility.Visible : Visibility.Collapsed;
                    list.Children.Add(card);
                }
            }
            SetCounts();
        }

        private void SetCounts()
        {
            foreach (var kv in lists)
            {
                var name = ListStat.GetTitle(kv.Key);
                headers[kv.Key].Content = $"{name} ({kv.Value.Children.OfType<ListItem>().Count(i => i.Visibility == Visibility.Visible)})";
            }
        }

        private IEnumerable<ListItem> Cards()
        {
            return lists.Values.SelectMany(l => l.Children.OfType<ListItem>()).ToList();
        }

        /// <summary>
        /// A card whose case was moved to another status goes to the top of that status's column
        /// (or off the board when the user does not see that status)
        /// </summary>
        private void PlaceMoved()
        {
            foreach (var kv in lists)
            {
                foreach (var card in kv.Value.Children.OfType<ListItem>().Where(c => c.env != null && c.env.Status != kv.Key).ToList())
                {
                    kv.Value.Children.Remove(card);
                    if (lists.TryGetValue(card.env.Status, out StackPanel to))
                        to.Children.Insert(0, card);
                    else
                        card.Dispose();
                }
            }
            SetCounts();
        }

        private bool Shown(WFItem env)
        {
            if (waitOnly && !(env.Status > 8 && env.Status < 15))
                return false;
            if (query.Length == 0)
                return true;
            string q = query.ToUpper();
            return (env.Year + " " + env.Make + " " + env.Model).ToUpper().IndexOf(q) > -1
                || (env.Vin ?? "").ToUpper().IndexOf(q) > -1
                || (env.claim ?? "").ToUpper().IndexOf(q) > -1;
        }

        private void ApplyShown()
        {
            foreach (var card in Cards())
            {
                card.Visibility = Shown(card.env) ? Visibility.Visible : Visibility.Collapsed;
            }
            SetCounts();
        }

        private void SearchQuery(object data, bool search, bool global)
        {
            query = search ? (data as string ?? "").Trim() : "";
            ApplyShown();
        }

        private void ToggleSet(object data, bool search)
        {
            waitOnly = search;
            ApplyShown();
        }

        private void ClearFilters(object sender)
        {
            query = "";
            waitOnly = false;
            ApplyShown();
            SetLoader(0);
        }

        private void ArrowClick(object data, bool rigth)
        {
            hScroll.ScrollToHorizontalOffset(hScroll.HorizontalOffset + (rigth ? 50 : -50));
        }

        /// <summary>
        /// Opens the list of body techs (1), estimators (2) or painters (3) under the pad; any other closes them
        /// </summary>
        private void ClickBTButton(int type)
        {
            for (int i = 0; i < SEARCH.NewBTESTMenu.Children.Count; i++)
            {
                if (SEARCH.NewBTESTMenu.Children[i] is NewBTEstList l)
                    l.mGrid.Height = i == type - 1 ? double.NaN : 0;
            }
        }

        private void EventsAction(object sender, Events ev, object data)
        {
            switch (ev)
            {
                // a case made here (NewCaseCreateWindow) or by others, cases changed or one deleted (the event socket, the case window),
                // a case's part invoice or note changed (UpdateCase), its owner changed or an estimate uploaded (the event socket)
                case Events.CaseAdded:
                case Events.NewCaseAdded:
                case Events.UpdateCases:
                case Events.CaseDeleted:
                case Events.ReloadFlow:
                case Events.UpdateCase:
                case Events.CaseOwnerUpdate:
                case Events.EstimateUploaded:
                    Dispatcher.BeginInvoke(new Action(Reload));
                    break;
                // a case's priority set here (the case view, SortColumn) or by others (the event socket): the columns are sorted again
                case Events.CasePrioritySet:
                    if (data is JObject p && DefaultData.Instance.GetItem(JSONHelper.GetLong(p["envelope_id"]), out WFItem item, true, false))
                        item.case_priority = JSONHelper.GetInt(p["priority"]);
                    Dispatcher.BeginInvoke(new Action(Fill));
                    break;
                case Events.SortColumn:
                    Dispatcher.BeginInvoke(new Action(Fill));
                    break;
                // labor hours assigned (AssigneLaborWindow): the users' assigned hours in the lists of the pad
                case Events.SetAssignetLaborHours:
                    Dispatcher.BeginInvoke(new Action(SEARCH.SetAssignetHours));
                    break;
                case Events.ShowHideImage:
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        foreach (var card in Cards())
                            card.CarImage.Visibility = data is bool b && !b ? Visibility.Collapsed : Visibility.Visible;
                    }));
                    break;
            }
        }

        private async void Reload()
        {
            SetLoader(1);
            await DataReader.ReadItems();
            Fill();
            SEARCH.SetAssignetHours();
            SetLoader(0);
        }

        /// <summary>
        /// Shows (1) or takes away (0) the loading mark over the board; may be called from any thread
        /// </summary>
        public void SetLoader(int x)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Loader.Children.Clear();
                if (x == 1)
                    Loader.Children.Add(new Loader());
            }));
        }

        public void Dispose()
        {
            _event.RiseAction -= EventsAction;
            SEARCH.srhcQuery -= SearchQuery;
            SEARCH.toggleSet -= ToggleSet;
            SEARCH.arrowClick -= ArrowClick;
            SEARCH.clickBTButton -= ClickBTButton;
            SEARCH.clearFiltersAct -= ClearFilters;
            SEARCH.Dispose();
            foreach (var card in Cards())
                card.Dispose();
        }
    }
}
