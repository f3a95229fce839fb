using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Controls.mForms;
using IxroVio.Helpers;
using IxroVio.Properties;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace IxroVio.Forms.ListControls
{
    public partial class ListPage : ContentControl, IDisposable
    {
        private Grid pdata;

        private List<CStatus> statList;
        private double hOff = 0;
        private System.Windows.Point scrollMousePoint = new System.Windows.Point(0, 0);

        NewSchPad SEARCH;
        CaseFlow cflow = null;

        public ListPage()
        {
            InitializeComponent();
            statList = DefaultData.Instance.StatList.GetByRoles(SessionInfo.Instance.roles, 1);
        }

        public bool InListStatus(int stat)
        {
            foreach (CStatus cs in statList)
            {
                if (cs.id == stat)
                    return true;
            }

            return false;
        }

        void SearchQuery(object data, bool search, bool global)
        {
            if (search)
            {
                string cmp = (string)data;
                foreach (ListItem lt in workFlow.Children)
                {
                    if ((lt.env.Year + " " + lt.env.Make + " " + lt.env.Model).ToUpper().IndexOf(cmp.ToUpper()) > -1 || lt.env.Vin.ToUpper().IndexOf(cmp.ToUpper()) > -1 || lt.env.claim.ToUpper().IndexOf(cmp.ToUpper()) > -1)
                    {
                        try { lt.Visibility = System.Windows.Visibility.Visible; } catch { }
                    }
                    else
                    {
                        try { lt.Visibility = System.Windows.Visibility.Collapsed; } catch { }
                    }
                }
            }
            else
            {
                foreach (ListItem lt in workFlow.Children)
                {
                    try { lt.Visibility = System.Windows.Visibility.Visible; } catch { }
                }
            }
        }

        bool Disposing = false;
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Disposing = false;
            Gnrt();
        }

        public void Gnrt()
        {
            var data = DefaultData.Instance;

            LBTList bttest = new LBTList();
            SEARCH = new NewSchPad();

            DefaultData dt = DefaultData.Instance;
            NewBTEstList old = new NewBTEstList();

            foreach (Persons rp in dt.estim)
            {
                old.wList.Children.Add(new PersonItem(rp, false));
                SEARCH.nbtESTL.Content = $"Estimators ({old.wList.Children.Count})";
            }

            NewBTEstList oldbt = new NewBTEstList();

            foreach (Persons rp in dt.bodytech)
            {
                oldbt.wList.Children.Add(new PersonItem(rp, false));
                SEARCH.nbtBTL.Content = $"Bodytechs ({oldbt.wList.Children.Count})";
            }

            NewBTEstList oldpnt = new NewBTEstList();

            foreach (Persons rp in dt.painters)
            {
                oldpnt.wList.Children.Add(new PersonItem(rp, false));
                SEARCH.nbtPNTL.Content = $"Painters ({oldpnt.wList.Children.Count})";
            }

            SEARCH.nbtESTL.Content = $"Estimators ({old.wList.Children.Count})";
            SEARCH.nbtESTL.Tag = $"Estimators ({old.wList.Children.Count})";
            SEARCH.nbtBTL.Content = $"Bodytechs ({oldbt.wList.Children.Count})";
            SEARCH.nbtBTL.Tag = $"Bodytechs ({oldbt.wList.Children.Count})";
            SEARCH.nbtPNTL.Content = $"Painters ({oldpnt.wList.Children.Count})";
            SEARCH.nbtPNTL.Tag = $"Painters ({oldpnt.wList.Children.Count})";

            SEARCH.CheckButtons();

            SEARCH.NewBTESTMenu.Children.Add(oldbt);
            SEARCH.NewBTESTMenu.Children.Add(old);
            SEARCH.NewBTESTMenu.Children.Add(oldpnt);

            SEARCH.clickBTButton += new NewSchPad.ClickBTButton(ClickBTButton);
            SEARCH.srhcQuery += new NewSchPad.SearchQuery(SearchQuery);
            SEARCH.toggleSet += new NewSchPad.ToggleSet(ToggleSet);
            SEARCH.arrowClick += new NewSchPad.ArrowClick(arrowClick);
            SEARCH.messageClick += new NewSchPad.MessageClick(MessageShow);
            BtnsSrch.Children.Add(SEARCH);
            AddFilters();
        }

        private void ToggleSet(object data, bool search)
        {
            foreach (var item in workFlow.Children)
            {
                if (item is ListItem && true)
                {
                    var lt = (ListItem)item;
                    if (lt.env.Status > 8 && lt.env.Status < 15)
                    {
                        lt.Visibility = search ? System.Windows.Visibility.Visible : System.Windows.Visibility.Visible;
                    }
                    else
                    {
                        lt.Visibility = search ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
                    }
                }
            }
        }

        public void MessageShow(object data)
        {
            var msg = new ChatFlow();
            xChat.Children.Add(msg);
        }

        private void arrowClick(object data, bool rigth)
        {
            if (rigth)
            {
                hScroll.ScrollToVerticalOffset(hScroll.VerticalOffset + 50);
            }
            else
            {
                hScroll.ScrollToVerticalOffset(hScroll.VerticalOffset - 50);
            }
        }

        private void ClickBTButton(int type)
        {
            try
            {
                SEARCH.nbtBTL.Foreground = "#007FFB".ToBrush();
                SEARCH.nbtESTL.Foreground = "#007FFB".ToBrush();
                SEARCH.nbtPNTL.Foreground = "#007FFB".ToBrush();

                foreach (var x in SEARCH.NewBTESTMenu.Children)
                {
                    if (x is NewBTEstList)
                    {
                        ((NewBTEstList)x).mGrid.Height = 0;
                    }
                }

                switch (type)
                {
                    case 1:
                        var nbt = (NewBTEstList)SEARCH.NewBTESTMenu.Children[0];
                        nbt.mGrid.Height = double.NaN;
                        SEARCH.nbtBTL.Foreground = "#333333".ToBrush();
                        break;
                    case 2:
                        var nest = (NewBTEstList)SEARCH.NewBTESTMenu.Children[1];
                        nest.mGrid.Height = double.NaN;
                        SEARCH.nbtESTL.Foreground = "#333333".ToBrush();
                        break;
                    case 3:
                        var npnt = (NewBTEstList)SEARCH.NewBTESTMenu.Children[2];
                        npnt.mGrid.Height = double.NaN;
                        SEARCH.nbtPNTL.Foreground = "#333333".ToBrush();
                        break;
                }
            }
            catch { }
        }

        public void SetBTHide(LEstList est, LBTList bt)
        {
            if (SessionInfo.Instance.roles.Contains(3) || SessionInfo.Instance.roles.Contains(13) || SessionInfo.Instance.roles.Contains(14))
            {
                est.HeaderBtn_MouseDown(null, null);
                bt.HeaderBtn_MouseDown(null, null);
            }
        }

        public async Task<bool> AdditemsNew()
        {
            await Task.Run(async () =>
            {
                var data = DefaultData.Instance;

                data.items.Sort(delegate (WFItem x, WFItem y)
                {
                    return y.transmit_date.CompareTo(x.transmit_date);
                });

                for (int i = 0; i < data.items.Count; i++)
                {
                    if (Disposing)
                    {
                        return;
                    }
                    await this.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        if (InListStatus(data.items[i].Status))
                        {
                            ListItem xTemp = new ListItem(data.items[i]);
                            xTemp.IClick += new ListItem.ItemClick(Showcase);
                            workFlow.Children.Add(xTemp);
                        }
                    }));
                    System.Threading.Thread.Sleep(10);
                }
                await SetPics();
            });

            await DataReader.ReadMessges(0);

            await Task.Run(() => 
            {
                List<long> lstm = DefaultData.Instance.GetCasesDM();
                int cnt = 0;

                this.Dispatcher.Invoke(new Action(() =>
                {
                    cnt = workFlow.Children.Count;
                }));

                for (int i = 0; i < cnt; i++)
                {
                    int idx = i;
                    this.Dispatcher.BeginInvoke(new Action(()=> 
                    { 
                        if (workFlow.Children[idx] is ListItem && lstm.Contains(((ListItem)workFlow.Children[idx]).env.Envelope_id))
                        {
                            ((ListItem)workFlow.Children[idx]).dn_msges.Visibility = System.Windows.Visibility.Visible;
                        }

                    }));
                }
            });

            return true;
        }

        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public System.Drawing.Bitmap stringToImage(string inputString)
        {

            using (var ms = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(inputString)))
            {
                return new System.Drawing.Bitmap(ms);
            }
        }

        async Task<bool> SetPics()
        {
            int x = 0;
            int cnt = 0;

            await this.Dispatcher.BeginInvoke(new Action(() =>
            {
                cnt = workFlow.Children.Count;
            }));

            for (int i = 0; i < cnt; i++)
            {
                await this.Dispatcher.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        if(workFlow.Children.Count < i)
                        {
                            return;
                        }

                        System.Drawing.Image img;
                        if (ImageCacheHelper.GetImageFromCache(ImageCacheHelper.GetNameImage(((ListItem)workFlow.Children[i]).env.imageUrl.Replace(".jpg", "_m")), out img, false))
                        {
                            System.Windows.Media.ImageSource bimg = ImageCacheHelper.GetImageStream(img);
                            ((ListItem)workFlow.Children[x]).CarImage.Source = bimg;
                        }
                        else
                        {
                            using (var carBmp = IxroVio.Properties.Resources.car)
                            {
                                IntPtr hBmp = carBmp.GetHbitmap();
                                try
                                {
                                    ((ListItem)workFlow.Children[x]).CarImage.Source =
                                    Imaging.CreateBitmapSourceFromHBitmap(hBmp, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                                }
                                finally
                                {
                                    DeleteObject(hBmp);
                                }
                            }
                        }

                    }
                    catch { }
                }));
                System.Threading.Thread.Sleep(10);
                x++;
            }
            return true;
        }

        public void Showcase(object sender, object data)
        {
            var dt = (WFItem)data;
            pdata = pageData;
            cflow = new CaseFlow(dt);
            cflow.bClick += new CaseFlow.ButtonCaseClick(CaseButtonClick);
            ListMainPage.Children.Clear();
            ListMainPage.Children.Add(cflow);
            cflow.GetImages();
        }

        public void CaseButtonClick(object sender, CaseFlow.CaseButons type, object data)
        {
            switch (type)
            {
                case CaseFlow.CaseButons.Back:
                    ListMainPage.Children.Clear();
                    ListMainPage.Children.Add(pdata);
                    break;
                case CaseFlow.CaseButons.Result:
                    var s = (CaseFlow)sender;
                    WFEventManager.Event(this, Events.OpenResult, s.env.Envelope_id);
                    break;
                default:
                    break;
            }
        }

        public void Dispose()
        {

            //Clear Items
            foreach (ListItem vm in workFlow.Children)
            {
                vm.IClick -= new ListItem.ItemClick(Showcase);
                vm.Dispose();
            }

            Disposing = true;

            if(SEARCH != null)
            {
                SEARCH.clickBTButton -= new NewSchPad.ClickBTButton(ClickBTButton);
                SEARCH.srhcQuery -= new NewSchPad.SearchQuery(SearchQuery);
                SEARCH.toggleSet -= new NewSchPad.ToggleSet(ToggleSet);
                SEARCH.arrowClick -= new NewSchPad.ArrowClick(arrowClick);
                SEARCH.messageClick -= new NewSchPad.MessageClick(MessageShow);
                SEARCH = null;
            }

            if(cflow != null)
            {
                cflow.bClick -= new CaseFlow.ButtonCaseClick(CaseButtonClick);
            }

            //Clear Search items
            BtnsSrch.Children.Clear();

            //Clear List
            workFlow.Children.Clear();
            GC.Collect();
        }

        private void hScroll_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            hOff = hScroll.VerticalOffset;
            scrollMousePoint = e.GetPosition(hScroll);
        }

        private void hScroll_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                hScroll.ScrollToVerticalOffset(hOff + (scrollMousePoint.Y - e.GetPosition(hScroll).Y));
            }
        }
    }
}
