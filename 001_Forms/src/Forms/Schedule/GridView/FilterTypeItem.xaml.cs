/*
 * Displays one top-level filter as a card inside a FiltersPad. The constructor finds out whether
 * the filter is a color filter or a choose filter, stores it in the matching field and sets Type,
 * and SetData then draws the card. Edit opens ADDIFilterItem in edit mode with the filter's
 * conditions; when it is accepted, the returned filter is stored, the card is redrawn and
 * GridFilterchange is raised. Delete removes the card from its WrapPanel and raises the same
 * event. FiltersPad reads colorFilter or cFilter when it collects the filters.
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
using System.Windows.Input;
using System.Windows.Media;

namespace IxroVio.Forms.Schedule.GridView
{
    /// <summary>
    /// Логика взаимодействия для FilterTypeItem.xaml
    /// </summary>
    public partial class FilterTypeItem : UserControl
    {
        /// <summary>
        /// Field dictionary handed to the edit dialog; the constructor replaces it with
        /// FieldDictionary.GetDFLTList().
        /// </summary>
        public Dictionary<string, object> dict = new Dictionary<string, object>();
        public ColorFilter colorFilter;
        public ChooseFilter cFilter;
        public FilterPadType Type;
        public FilterTypeItem(IFilterItem filter)
        {
            InitializeComponent();
            if (filter is ColorFilter)
            {
                colorFilter = (ColorFilter)filter;
                Type = FilterPadType.Color;
            }
            if (filter is ChooseFilter)
            {
                cFilter = (ChooseFilter)filter;
                Type = FilterPadType.Choose;
            }
            SetData();
            dict = FieldDictionary.GetDFLTList();
        }

        /// <summary>
        /// A color card shows a swatch built from the stored color string; a choose card hides the
        /// swatch.
        /// </summary>
        private void SetData()
        {
            switch (Type)
            {
                case FilterPadType.Color:
                    ColorBox.Visibility = Visibility.Visible;
                    ColorBox.Background = colorFilter.color.ToBrush();
                    Title.Content = "Color setter";
                    break;
                case FilterPadType.Choose:
                    ColorBox.Visibility = Visibility.Collapsed;
                    Title.Content = "Filter";
                    break;
            }
        }

        private void Edit_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ADDIFilterItem addWindow = null;
            switch (Type)
            {
                case FilterPadType.Color:
                    addWindow = new ADDIFilterItem(colorFilter, colorFilter.GetList(),dict, Type);
                    break;
                case FilterPadType.Choose:
                    addWindow = new ADDIFilterItem(cFilter, cFilter.GetList(),dict, Type);
                    break;
            }
            // A Type that matches neither case opens no dialog.
            if (addWindow == null) { return; }
            var xxx = addWindow.ShowDialog();
            if (xxx.HasValue && xxx.Value)
            {
                switch (Type)
                {
                    case FilterPadType.Color:
                        // In edit mode the window's filter is the instance passed in, so this
                        // stores the same object whose conditions were edited.
                        colorFilter = (ColorFilter)addWindow.filter;
                        break;

                    case FilterPadType.Choose:
                        cFilter = (ChooseFilter)addWindow.filter;
                        break;
                }
                SetData();
                WFEventManager.Event(this, Events.GridFilterchange);
            }
        }

        private void Delete_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The card removes itself only when hosted directly in a WrapPanel; otherwise nothing
            // happens and no event is raised.
            if (this.Parent is WrapPanel)
            {
                ((WrapPanel)this.Parent).Children.Remove(this);
                WFEventManager.Event(this, Events.GridFilterchange);
            }
        }
    }
}
