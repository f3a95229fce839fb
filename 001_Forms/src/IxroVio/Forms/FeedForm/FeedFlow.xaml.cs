using IxroVio.Data;
using IxroVio.EvenManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.FeedForm
{
    /// <summary>
    /// The feed: the events of the cases (moves, assignments, tasks, parts) of the last days, newest
    /// first, and the messages the event socket brings. OK (or READ ALL) marks an event as seen; the
    /// pad counts the ones not seen. Events of the socket that change cases read the feed again.
    /// </summary>
    public partial class FeedFlow : UserControl
    {
        // the events marked as seen while the program runs
        private static readonly HashSet<string> known = new HashSet<string>();

        public FeedFlow()
        {
            InitializeComponent();
            sPad.srchClick = SrchClick;
            WFEventManager.Instance.RiseAction += RiseAction;
            Unloaded += (s, e) => WFEventManager.Instance.RiseAction -= RiseAction;
            Load();
        }

        private static string Key(StatUSHistory h)
        {
            return h.envelope_id + "|" + h.type + "|" + h.to_status_id + "|" + h.start_datetime.Ticks;
        }

        public async void Load()
        {
            await DataReader.ReadStatusHistory(WFSettings.Instance.DaysRead);
            FeedList.Children.Clear();
            foreach (var h in DefaultData.Instance.h_stat.OrderByDescending(i => i.start_datetime))
            {
                if (!DefaultData.Instance.GetItem(h.envelope_id, out WFItem env, false, false))
                {
                    continue;
                }
                FeedList.Children.Add(new FeedNewItem(h, known.Contains(Key(h))));
            }
            SetCount();
        }

        private void SetCount()
        {
            sPad.SetCount(FeedList.Children.OfType<FeedNewItem>().Count(i => !i.knwn));
        }

        /// <summary>
        /// An item's button: 1 the event is seen (OK, or the case was moved), 2 the item was deleted
        /// </summary>
        public void ItemClick(FeedNewItem item, int type)
        {
            if (type == 1 && item.hstat != null)
            {
                known.Add(Key(item.hstat));
                item.knwn = true;
                item.SetKnw();
            }
            SetCount();
        }

        private void SrchClick(object sender, int type, object data)
        {
            if (type == 5)
            {
                foreach (var item in FeedList.Children.OfType<FeedNewItem>().Where(i => !i.knwn).ToList())
                {
                    ItemClick(item, 1);
                }
            }
        }

        private void RiseAction(object sender, Events ev, object data)
        {
            switch (ev)
            {
                case Events.Message:
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        var item = new FeedNewItem(data as string ?? "", "MESSAGE");
                        FeedList.Children.Insert(0, item);
                        item.SetShow();
                        SetCount();
                    }));
                    break;
                case Events.StatusChanged:
                case Events.NewTask:
                case Events.BtEstSetted:
                case Events.DelBTEst:
                case Events.PartsAdded:
                    Dispatcher.BeginInvoke(new Action(Load));
                    break;
            }
        }
    }
}
