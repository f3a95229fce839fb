/*
 * Builds a table of duration rows for personnel statistics, grouped in one of two ways depending
 * on the constructor. Grouping by vehicle gives one row per user duration; grouping by user gives
 * one row per vehicle duration and a closing summary row. Names and items come from
 * DefaultData.Instance. IfDurExist tells a caller whether any duration is positive.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IxroVio.Forms.Statistic.miniForms
{
    /// <summary>
    /// Interaction logic for PersStatRow.xaml
    /// </summary>
    public partial class PersStatRow : UserControl
    {
        public long env_id;
        public int user_id;
        public List<PersStatItem> item = new List<PersStatItem>();
        public PersStatRow(long env, List<PersStatItem> _items)
        {
            InitializeComponent();
            item = _items;
            env_id = env;

            WFItem com;
            // GetItem fills com through its out parameter, and GetYMMShort's text heads the row.
            DefaultData.Instance.GetItem(env_id, out com, false, false);
            CarDesc.Text = com.GetYMMShort();
            foreach (PersStatItem i in item)
            {
                // The name is looked up once per PersStatItem and shared by all of its duration
                // rows.
                string user = DefaultData.Instance.GetNameOfUser(i.user_id);
                foreach (ListStatDuration l in i.ListStatDuration)
                {
                    PersStatRowItem r = new PersStatRowItem(user, l);
                    BTable.Children.Add(r);
                }
            }
        }

        public PersStatRow(int _user_id, List<PersStatItem> _items)
        {
            InitializeComponent();
            item = _items;
            user_id = _user_id;

            string user = DefaultData.Instance.GetNameOfUser(user_id);
            // These totals span every duration of every item; for example, 1.5 and 2.0 give dur
            // 3.5 and cnt 2 for the summary row added last.
            double dur = 0;
            int cnt = 0;
            CarDesc.Text = user;
            foreach (PersStatItem i in item)
            {
                foreach (ListStatDuration l in i.ListStatDuration)
                {
                    dur += l.duration;
                    cnt++;
                    WFItem com;
                    DefaultData.Instance.GetItem(l.env_id, out com, false, false);
                    PersStatRowItem r = new PersStatRowItem(com.GetYMMShort(), l);
                    BTable.Children.Add(r);

                }
            }
            PersStatRowItem res = new PersStatRowItem(dur, cnt);
            BTable.Children.Add(res);
        }

        /// <summary>
        /// Stops at the first positive duration; an empty list or only zero or negative durations
        /// returns false.
        /// </summary>
        public bool IfDurExist()
        {
            foreach (PersStatItem i in item)
            {
                foreach(ListStatDuration l in i.ListStatDuration)
                {
                    if (l.duration > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

    }
}
