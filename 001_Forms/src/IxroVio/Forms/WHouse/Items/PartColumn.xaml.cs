/*
 * Shows one warehouse status column whose WFdata panel holds PartColItem cards, with a header
 * button that collapses the column to a narrow strip. When a card from another column is dropped
 * here, the code first checks the server with DataReader.Ping. It then moves the card into WFdata,
 * sets the part's type from the column's status_id and saves it through DataReader and DefaultData
 * before recolouring the rows. A column for which GetBindedColumn is true first requires an
 * unbound part to be bound to a case, chosen in BindCaseWindow.
 */
using IxroVio.Data.DataInfo;
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.miniForms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse.Items
{
    /// <summary>
    /// Lógica de interacción para PartColumn.xaml
    /// </summary>
    public partial class PartColumn : UserControl
    {
        public int index { get; set; }
        private string _title { get; set; }
        /// <summary>
        /// True while collapsed; Collapse reads it to pick the layout.
        /// </summary>
        public bool c_stat { get; set; } 
        public PartcolumnItem col { get; set; }
        /// <summary>
        /// Setting Title updates both the expanded and the collapsed header.
        /// </summary>
        public string Title 
        { 
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                Header.Content = _title;
                cHeader.Content = _title;
            }
        }
        public PartColumn(PartcolumnItem _col)
        {
            InitializeComponent();
            c_stat = false;
            col = _col;
            // Grid_Drop parses the source panel's Tag as an integer, so the status id stored here
            // marks the panel as a column.
            WFdata.Tag = col.status_id;
            Header.Content = col.Name;
            cHeader.Content = col.Name;
            // c_stat starts false, so this applies the expanded layout.
            Collapse();
        }
        private void BtnColapse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (c_stat)
            {
                c_stat = false;
            }
            else
            {
                c_stat = true;
            }
            Collapse();
        }
        public void Collapse()
        {
            if (c_stat)
            {
                CollapsedTitle.Visibility = Visibility.Visible;

                // Collapsed, the column is a fixed 40 by 300 strip; NaN in the other branch
                // returns both sizes to automatic.
                mCol.Width = 40;
                mCol.Height = 300;
                cColapsed.Visibility = Visibility.Collapsed;
            }
            else
            {
                CollapsedTitle.Visibility = Visibility.Collapsed;

                mCol.Width = double.NaN;
                mCol.Height = double.NaN;
                cColapsed.Visibility = Visibility.Visible;
            }
        }
        public void SortColumn()
        {
            int count = 1;
            // Counting from 1, odd rows get #979797 and even rows #7F7F7F; the foreach cast
            // expects only PartColItem children in WFdata.
            foreach (PartColItem str in WFdata.Children)
            {
                string color = "#979797";
                if (count % 2 == 0) color = "#7F7F7F";
                str.mBorder.Background = color.ToBrush();
                count++;
            }
        }
        private void MCol_Loaded(object sender, RoutedEventArgs e)
        {
        }
        bool GetBindedColumn()
        {
            // Only status 2 counts as a column that needs a bound case.
            if(col.status_id == 2 || col.status_id == 2)
            {
                return true;
            }
            return false;
        }
        async void SetPartStat(PartColItem pi)
        {
            // Each listed status sets the part type, saves through DataReader, then updates
            // DefaultData; a status_id outside 0 to 5 changes and saves nothing.
            switch (col.status_id)
            {
                case 0:
                    pi.part.type = 0;//Available
                    await DataReader.SavePart(pi.part);
                    DefaultData.Instance.SavePart(pi.part);
                break;
                case 1:
                    pi.part.type = 1;//Reserved
                    await DataReader.SavePart(pi.part);
                    DefaultData.Instance.SavePart(pi.part);
                break;
                case 2:
                    pi.part.type = 0;//Sold
                    await DataReader.SavePart(pi.part);
                    DefaultData.Instance.SavePart(pi.part);
                break;
                case 3:
                    pi.part.type = 3;//Customsized
                    await DataReader.SavePart(pi.part);
                    DefaultData.Instance.SavePart(pi.part);
                break;
                case 4:
                    pi.part.type = 4;//Damaged
                    await DataReader.SavePart(pi.part);
                    DefaultData.Instance.SavePart(pi.part);
                break;
                case 5:
                    pi.part.type = 5;//Returned
                    await DataReader.SavePart(pi.part);
                    DefaultData.Instance.SavePart(pi.part);
                break;
            }
        }

        /// <summary>
        /// Returns false when the dialog leaves env_id at 0, which cancels the move; otherwise it
        /// saves the binding and shows it on the card.
        /// </summary>
        async Task<bool> BindCase(PartColItem pi)
        {
            long env = 0;
            BindCaseWindow BSelWFE = new BindCaseWindow();
            BSelWFE.ShowDialog();
            env = BSelWFE.env_id;
            if (env == 0)
                return false;
            pi.part.envelope_id = env;
            await DataReader.SavePart(pi.part);
            pi.SetEnv(env);
            return true;
        }
        public async void Grid_Drop(object sender, DragEventArgs e)
        {
            try
            {
                
                // A failed ping shows an error balloon and leaves everything as it was.
                if(!(await DataReader.Ping()))
                {
                    WFEventManager.Event(this, Events.ShowErrorBaloon, "DC not responding!");
                    return;
                }
                // BeginInvoke is awaited only until the async lambda reaches its first await, so
                // the border reset below can run before the move finishes.
                await Dispatcher.BeginInvoke(new Action(async() =>
                {
                    if (e.Data.GetData(DataFormats.Locale) is PartColItem)
                    {
                        PartColItem ob = (PartColItem)e.Data.GetData(DataFormats.Locale);
                        StackPanel par = ((StackPanel)(ob.Parent));
                        // Dropping a part onto the column it already belongs to does nothing.
                        if(ob.part.GetStatus() == col.status_id)
                        { return; }
                        int parid;
                        if (!int.TryParse(par.Tag.ToString(), out parid))
                            return;
                        // Only an unbound part dropped on a binding column asks for a case;
                        // cancelling the dialog keeps the card in its old column.
                        if (GetBindedColumn())
                        {
                            if (ob.part.envelope_id==0)
                            {
                                if(!await BindCase(ob))
                                    return;
                            }
                        }

                        // The card is removed from its old panel before it is added here, because
                        // a WPF element can have only one parent.
                        par.Children.Remove(ob);
                        WFdata.Children.Add(ob);
                        // SetPartStat is not awaited, so the rows are recoloured while the save is
                        // still running.
                        SetPartStat(ob);
                        SortColumn();
                        return;
                    }
                }), System.Windows.Threading.DispatcherPriority.Normal);

            }
            catch
            {
            }
            // Resets the border colour, also after errors that the empty catch swallows.
            mBorder.BorderBrush = "#26292f".ToBrush();
        }
        private void NewPartClick(object sender, RoutedEventArgs e)
        {
        }

        private void WFdata_LayoutUpdated(object sender, EventArgs e)
        {
        }
    }
}
