/*
 * Hosts a menu control in Menu and one of two content views, SWFlow or SMapFLow, in MainGrid.
 * Generate builds the menu, wires its events to the private handlers, then shows SWFlow. Each
 * handler forwards the event to whichever view is active, chosen by isMapView and null checks.
 * Menu button types 50 and 51 make GenerateM swap the view. The size handlers pass the available
 * size down to the views.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Schedule
{
    public partial class ScheduleFlow : UserControl
    {
        
        SMenu sm;
        SWFlow SMFlow;
        SMapFLow SmapFlow;
        /// <summary>
        /// Defaults to false, so SWFlow is the active view after Generate; GenerateM sets it to
        /// true for type 51 and false for type 50.
        /// </summary>
        Boolean isMapView;
        public ScheduleFlow()
        {
            InitializeComponent();
        }

        public async void Generate()
        {

            // The menu is built and subscribed through the dispatcher and awaited, so its events
            // are wired before the flow view below is created.
            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                sm = new SMenu();
                sm.srhcQuery += new SMenu.SearchQuery(Searchquery);
                sm.clickBTButton += new SMenu.ClickBTButton(ClickButton);
                sm.arrowClick += new SMenu.ArrowClick(ArrowClick);
                sm.setBtnFilter += new SMenu.SetBtnFilter(SetFilterBtns);
                sm.setGridView += new SMenu.SetGridView(SetGridView);
                sm.setBucketFilter += new SMenu.SetBucketFilter(SetBucketFilterVoid);
                Menu.Children.Add(sm);
            }));
         
            SMFlow = new SWFlow();
            MainGrid.Children.Add(SMFlow);
            // ActualWidth is zero until MainGrid has been laid out, so these widths only match the
            // grid if Generate runs after layout.
            SMFlow.Width = MainGrid.ActualWidth;
            SMFlow.mGRIG.Width = MainGrid.ActualWidth;
            SMFlow.Generate();
            SMFlow.SetFirstFound();
          
        }

        private void SetBucketFilterVoid(bool op, int id)
        {
            if (!isMapView && SMFlow != null)
            {
                SMFlow.SetBucketFilterVoid(id);
            }
            else
            {
                SmapFlow.SetBucketFilterVoid(id);
            }
        }

        public async void GenerateM(int type)
        {
            // Clearing removes the shown view; the matching branch then builds a fresh one and
            // nulls the other field so that the handlers route to the new view.
            MainGrid.Children.Clear();
            if (type == 50)
            {
                 SMFlow = new SWFlow();
                MainGrid.Children.Add(SMFlow);
                SMFlow.Generate();
                SMFlow.SetFirstFound();
                isMapView = false;
                SmapFlow = null;
            }else if (type == 51)
            {
                 SmapFlow = new SMapFLow();
                SmapFlow.MaxWidth = MainGrid.ActualWidth;
                SmapFlow.MaxHeight = MainGrid.MaxHeight;
                MainGrid.Children.Add(SmapFlow);
                SmapFlow.Generate();
                isMapView = true;
                SMFlow = null;
            }
        }

        /// <summary>
        /// The grid view exists only on SWFlow, so this request is ignored while the map view is
        /// active.
        /// </summary>
        private void SetGridView()
        {
            if (!isMapView && SMFlow != null)
                SMFlow.ShowGridView();
        }

        /// <summary>
        /// Arrow clicks, filter buttons and search queries are forwarded only to SWFlow; in map
        /// mode they are dropped.
        /// </summary>
        private void ArrowClick(object data, bool rigth)
        {
            if (!isMapView)
            {
                if (SMFlow != null)
                {
                    SMFlow.ArrowClick(data, rigth);
                }
            }
        }

        private void SetFilterBtns(bool op, bool comp)
        {
            if (!isMapView)
            {
                if (SMFlow != null)
                {
                    SMFlow.SetFilterBtns(op, comp);
                }
            }    
        }

        void ClickButton(int type)
        {
            if (SmapFlow != null)
            {
                // The date is copied into the current map view before any rebuild.
                SmapFlow.MDate = sm.MapDate;
            }
            // For types 50 and 51 the view is rebuilt first, and the same type is then also passed
            // to the newly active view's ClickButton below.
            if (type == 50 || type == 51)
            {
                GenerateM(type);
            }
            if (!isMapView && SMFlow != null)
            {
                SMFlow.ClickButton(type);
            }
            else
            {
                SmapFlow.ClickButton(type);
            }
        }

        void Searchquery(object data, bool search)
        {
            if (!isMapView)
            {
                if (SMFlow != null)
                {
                    SMFlow.Searchquery(data, search);
                }
            }
        }

        private void MainGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (SMFlow != null)
            {
                SMFlow.MaxWidth = MainGrid.ActualWidth;
            }
            if (SmapFlow != null)
            {
                SmapFlow.MaxWidth = MainGrid.ActualWidth;
                SmapFlow.MaxHeight = MainGrid.MaxHeight;

                // The map itself leaves 200 units of width beside it and takes the grid's rendered
                // height.
                SmapFlow.MAP.MaxWidth = MainGrid.ActualWidth - 200;
                SmapFlow.MAP.MaxHeight = MainGrid.ActualHeight; 
            }
         
          

        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Caps MainGrid at this control's rendered size so the grid cannot lay out larger than
            // the control.
            MainGrid.MaxWidth = this.ActualWidth;
            MainGrid.MaxHeight = this.ActualHeight;

         
        }
    }
}
