/*
 * Holds a panel of FilterTypeItem cards, all of one pad type. It can start empty or be built from
 * an existing list of filters. The add button opens ADDIFilterItem in new mode with the pad's type
 * and field dictionary, appends a card for an accepted non-null filter and raises
 * GridFilterchange. GetListFilters walks the cards in display order and, according to the pad's
 * Type, returns each card's color filter or choose filter.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace IxroVio.Forms.Schedule.GridView

{
    /// <summary>
    /// Логика взаимодействия для FiltersPad.xaml
    /// </summary>
    public partial class FiltersPad : UserControl
    {
        /// <summary>
        /// Decides both the kind of filter that new entries create and which field of each card
        /// GetListFilters reads.
        /// </summary>
        public FilterPadType Type = FilterPadType.Color;
        private Dictionary<string, object> dict = new Dictionary<string, object>();
        public FiltersPad(Dictionary<string, object> _list, FilterPadType _state)
        {
            InitializeComponent();
            dict = _list;
            Type = _state;
        }

        public FiltersPad(List<IFilterItem> filters, Dictionary<string, object> _list, FilterPadType _state)
        {
            InitializeComponent();
            dict = _list;
            Type = _state;
            foreach (IFilterItem filter in filters)
            {
                FilterTypeItem rand = new FilterTypeItem(filter);
                FList.Children.Add(rand);
            }
        }

        /// <summary>
        /// A cancelled dialog, or one that produced no filter, adds no card and raises no event.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var win = new ADDIFilterItem(dict, Type);
            win.ShowDialog();
            if (win.DialogResult.HasValue && win.DialogResult.Value)
            {
                var mFilter = win.filter;
                if (mFilter != null)
                {
                    FilterTypeItem rand = new FilterTypeItem(mFilter);
                    FList.Children.Add(rand);
                    WFEventManager.Event(this, Events.GridFilterchange);
                }
            }
        }

        /// <summary>
        /// Children that are not FilterTypeItem cards are skipped, so the list follows card order
        /// only.
        /// </summary>
        public List<IFilterItem> GetListFilters()
        {
            List<IFilterItem> lt = new List<IFilterItem>();
            foreach (var item in this.FList.Children)
            {
                if (item is FilterTypeItem)
                {
                    switch (Type)
                    {
                        case FilterPadType.Color:
                            lt.Add(((FilterTypeItem)item).colorFilter);
                            break;

                        case FilterPadType.Choose:
                            lt.Add(((FilterTypeItem)item).cFilter);
                            break;
                    }
                }
            }
            return lt;
        }
    }
}
