/*
 * Builds a read-only history table for one workflow item. Generate gathers the records from
 * DefaultData's shared h_stat and knw_stat lists whose envelope_id matches the item and sorts them
 * by start time. It then appends one three-column row per record to MTable: the action label from
 * GetActName, the user name and the start time. Parts-transfer rows also show the receiving user
 * and a description. Only the constructor that takes an item fills the table; the parameterless
 * one leaves it empty.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    public partial class HistoryGrid: UserControl
    {
        /// <summary>
        /// Item whose history is shown. Only the second constructor sets it, and Generate adds no
        /// rows while it is null.
        /// </summary>
        public WFItem env;
        public HistoryGrid()
        {
            InitializeComponent();
        }
        public HistoryGrid(WFItem _env)
        {
            InitializeComponent();
            this.env = _env;
            // Runs after InitializeComponent and after env is assigned, because Generate reads env
            // and adds rows to MTable.
            Generate();
        }
        private void Generate()
        {
            if (env == null)
                return;
            // Records from both source lists go into one list. A record present in both lists
            // would produce two rows.
            List<StatUSHistory> h = new List<StatUSHistory>();
            foreach (var h1 in DefaultData.Instance.h_stat)
            {
                if (h1.envelope_id == env.Envelope_id)
                    h.Add(h1);
            }
            foreach (var h1 in DefaultData.Instance.knw_stat)
            {
                if (h1.envelope_id == env.Envelope_id)
                    h.Add(h1);
            }
            // Ascending order puts the oldest record first. List.Sort is not stable, so records
            // with equal start times may come out in either order.
            h.Sort((x, y) => x.start_datetime.CompareTo(y.start_datetime));
            // One-based row counter that picks the background: odd rows get #979797 and even rows
            // #7F7F7F, so rows 1, 2, 3 come out light, dark, light.
            int index = 1;
            foreach (var h_item in h)
            {
                string back = "#979797";
                if (index % 2 == 0)
                {
                    back = "#7F7F7F";
                }
                Grid elemnt = new Grid();
                // Star widths 2:1:1 give the action column half of the row. For example, a 400 px
                // row splits into 200, 100 and 100 px.
                elemnt.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(2, GridUnitType.Star) });
                elemnt.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                elemnt.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });

                Grid g0 = new Grid();
                Grid.SetColumn(g0, 0);
                // A 3-unit right border separates the action column; the other two columns use
                // 1-unit borders.
                Border borderA = new Border()
                {
                    Background = back.ToBrush(),
                    BorderBrush = "#58595B".ToBrush(),
                    BorderThickness = new Thickness(0, 0, 3, 0)
                };
                Label LblA = new Label()
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Foreground = (SolidColorBrush)"#26292F".ToBrush(),
                    HorizontalAlignment = HorizontalAlignment.Left,
                    FontFamily = new FontFamily("Roboto"),
                    Content = GetActName(h_item)
                };
                borderA.Child = LblA;
                g0.Children.Add(borderA);
                elemnt.Children.Add(g0);

                Grid g1 = new Grid();
                Grid.SetColumn(g1, 1);
                Border borderB = new Border()
                {
                    Background = back.ToBrush(),
                    BorderBrush = "#58595B".ToBrush(),
                    BorderThickness = new Thickness(0, 0, 1, 0)
                };
                Label LblB = new Label()
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Foreground = (SolidColorBrush)"#26292F".ToBrush(),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    FontFamily = new FontFamily("Roboto"),
                    Content = DefaultData.Instance.GetNameOfUser(h_item.user_id)
                };
                // For a parts transfer, column 1 becomes "sender -> receiver", with pid looked up
                // as a user id. The description read through WFStatHistoryWData is appended after
                // "Parts Transfer" in column 0.
                if (h_item.type == (int)ActionTypes.PARTS_TRANSFER)
                {
                    LblB.Content = LblB.Content?.ToString()+" -> "
                        + DefaultData.Instance.GetNameOfUser(h_item.pid);
                    WFStatHistoryWData wFStatHistoryWData = new WFStatHistoryWData(h_item);
                    wFStatHistoryWData.GetStringData("description", out string _trans);
                    LblA.Content = LblA.Content?.ToString() + " " + _trans;
                }
                borderB.Child = LblB;
                g1.Children.Add(borderB);
                elemnt.Children.Add(g1);

                Grid g2 = new Grid();
                Grid.SetColumn(g2, 2);
                Border borderC = new Border()
                {
                    Background = back.ToBrush(),
                    BorderBrush = "#58595B".ToBrush(),
                    BorderThickness = new Thickness(0, 0, 1, 0)
                };
                Label LblC = new Label()
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    Foreground = (SolidColorBrush)"#26292F".ToBrush(),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    FontFamily = new FontFamily("Roboto"),
                    Content = h_item.start_datetime.ToString()
                };
                borderC.Child = LblC;
                g2.Children.Add(borderC);
                elemnt.Children.Add(g2);

                // Rows are appended in sorted order, and MTable's existing children are not
                // cleared first.
                MTable.Children.Add(elemnt);
                index++;
            }
        }
        /// <summary>
        /// Возвращает название действия для записи истории
        /// </summary>
        /// <param name="h">Запись из таблицы статуса</param>
        private string GetActName(StatUSHistory h)
        {
            // A type that matches no case returns this empty string, so its row shows an empty
            // action label.
            var ret = "";

            switch (h.type)
            {
                // Looks up the status name by status_id in StatusConfig and shows it upper-cased.
                case (int)ActionTypes.STATUS1: StatusConfig.Instance.GetNameStatus(h.status_id, out string st); ret = st.ToUpper(); break;
                case (int)ActionTypes.ASSIGN_ESTIMATOR: ret = "ESTIMATOR assigned"; break;
                case (int)ActionTypes.ASSIGN_BODYTECH: ret = "BODYTECH assigned"; break;
                case (int)ActionTypes.ASSIGN_PAINTER: ret = "PAINTER assigned"; break;
                case (int)ActionTypes.ASSIGN_AUDITOR: ret = "AUDITOR assigned"; break;
                case (int)ActionTypes.ASSIGN_EMPLOYEE: ret = "EMPLOYEE assigned"; break;
                // For task, received-part, repair-order and delete records, comment supplies the
                // label text. DELETE appends it directly after "CASE DELETED" with no space.
                case (int)ActionTypes.TASK: ret = "TASK " + h.comment; break;
                case (int)ActionTypes.TASK_CLOSED: ret = "part[" + h.comment + "] received"; break;
                case (int)ActionTypes.REPAIR_ORDER: ret = h.comment; break;
                case (int)ActionTypes.DELETE: ret = "CASE DELETED" + h.comment; break;

                case (int)ActionTypes.PARTS_TRANSFER: ret = "Parts Transfer"; break;

                // Acknowledgement codes from ActionCallbackTypes are compared as ints against the
                // same type field. The four status and assignment acknowledgements all map to
                // "status acknowledged".
                case (int)ActionCallbackTypes.ACK_STATUS1: ret = "status acknowledged"; break;
                case (int)ActionCallbackTypes.ACK_ASSIGN_ESTIMATOR: ret = "status acknowledged"; break;
                case (int)ActionCallbackTypes.ACK_ASSIGN_BODYTECH: ret = "status acknowledged"; break;
                case (int)ActionCallbackTypes.ACK_ASSIGN_PAINTER: ret = "status acknowledged"; break;
                case (int)ActionCallbackTypes.ACK_TASK_CLOSED: ret = "task acknowledged"; break;
                case (int)ActionCallbackTypes.ACK_TASK_RECEIVED: ret = "part receivation acknowledged"; break;
            }

            return ret;
        }
    }
}
