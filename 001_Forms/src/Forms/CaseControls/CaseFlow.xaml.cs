/*
 * Shows one case record as a WPF control. On load it fills the labels, owner plates, count plates
 * and the two person lists from env, and starts loading a thumbnail that is shown once the
 * download completes or fails. GetImages then fetches the extra items, stores them on env and
 * sorts them into image panels by type, because SetImages reads env.add_info. Clicking an image
 * swaps MainFlow's content for an ImageFlow, and its Back action puts the saved grid in main back.
 * Menu clicks are handled here or passed on through bClick.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Windows.Media.Color;
using Ellipse = System.Windows.Shapes.Ellipse;
using Image = System.Windows.Controls.Image;
using Point = System.Windows.Point;
using UserControl = System.Windows.Controls.UserControl;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Interaction logic for CaseFlow.xaml
    /// </summary>
    public partial class CaseFlow : UserControl, IDisposable
    {
        /// <summary>
        /// Holds SavedFlow so the case view can be put back into MainFlow after an ImageFlow is
        /// closed with Back.
        /// </summary>
        public Grid main;
        /// <summary>
        /// MeniClick handles only SMSDialog and DisableNotify itself and forwards every other value
        /// through bClick with env as data; Back is raised by Button_Click with null data.
        /// </summary>
        public enum CaseButons { Back, Result, Export, ExportAndSend, DisableNotify, Merge, Delete, DeletePhoto, Note,
            Share, MoveTo, SMSDialog, MergeCase, Reexport, CHOWUSER, CHINS, MitchellMSG, MitchellJOBSTATUS, SendMitchell,
            SendMitchellUpload, CloseCase, OpenCase, ExportCCC, CaseFolder, AttachToInv, PostInvoice, Refresh, AddFille, EditCaseData, SetCCCJobId
        }
        CaseMenu CMenu;
        public Data.WFItem env { get; set; }
        public List<Data.AddInfoItem> add_info { get; set; }
        /// <summary>
        /// Drag-scroll state: the pointer position and vertical offset captured on mouse down,
        /// which CFlow_MouseMove measures against.
        /// </summary>
        Point scrollMousePoint = new Point(0, 0);
        double hOff;
        public ButtonCaseClick bClick;
        public CaseFlow(Data.WFItem env)
        {
            InitializeComponent();
            this.env = env;
            this.main = SavedFlow;
        }
        public delegate void ButtonCaseClick(object sender, CaseButons type, object data);
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            bClick?.Invoke(this, CaseButons.Back, null) ;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CMenu = new CaseMenu(env.isReview);
            CMenu.mClick += MeniClick;
            LMenu.Children.Add(CMenu);
            labelClaim.Text = env.claim;
            labelDate.Text = env.transmit_date.ToString();
            // ins_name is used as a numeric id; text that does not parse as an int, such as "ABC",
            // shows "Unknown".
            if (int.TryParse(env.ins_name, out int x))
                this.labelIns.Text = Data.DefaultData.Instance.GetInsName(x);
            else
                this.labelIns.Text = "Unknown";
            labelPlate.Text = env.plate;
            labelVin.Text = env.Vin;
            labelYearMakeModel.Content = env.Year.ToString()+" "+env.Make+" "+env.Model;
            if(env.isCustomerFiles)
                this.cst_ph.Visibility = Visibility.Visible;
            if (env.isCustomerWA)
                this.cst_wa.Visibility = Visibility.Visible;
            if (env.isScanFiles)
                this.snap_s.Visibility = Visibility.Visible;
            try
            {
                // The thumbnail URL is the base URI plus imageUrl with ".jpg" replaced by "_m", so
                // "cases/7.jpg" becomes URI + "cases/7_m". If building the image throws, the car
                // resource is shown instead and no download handlers are attached.
                ims = new BitmapImage(new Uri(Data.DefaultData._instance.URI +
                    env.imageUrl.Replace(".jpg", "_m")));
                // Both outcomes go to the same handler, which picks between the downloaded image
                // and the car picture.
                ims.DownloadCompleted += Mdownload;
                ims.DownloadFailed += Mdownload;
            }
            catch
            {
                this.mImg.Source = ListControls.ListItem.FromBitmap(Properties.Resources.car);
            }
            foreach (Data.OwnerInfo oi in env.owners)
            {
                OwnerPlate op = new OwnerPlate(oi);
                this.plateOwners.Children.Add(op);
            }
            // Five plates take their counts from the pesic fields in a fixed order; the customer
            // plate gets a zero count and the extra flag.
            CPesicPlate pp = new CPesicPlate("PRECONDITIONS", env.pesic.p);
            panelPesicX.Children.Add(pp);
            pp = new CPesicPlate("ESTIMATE LINES", env.pesic.e);
            panelPesicX.Children.Add(pp);
            pp = new CPesicPlate("SUPPLEMENTS", env.pesic.s);
            panelPesicX.Children.Add(pp);
            pp = new CPesicPlate("INVOICES", env.pesic.i);
            panelPesicX.Children.Add(pp);
            pp = new CPesicPlate("COMPLETE REPAIR", env.pesic.c);
            panelPesicX.Children.Add(pp);
            pp = new CPesicPlate("CUSTOMER'S", 0, true);
            panelPesicX.Children.Add(pp);
            foreach (var p in env.BtEstList)
            {
                // Type 1 entries go to EstList and type 2 to BtList; entries of any other type are
                // not shown.
                if (p.type == 1)
                {
                    CaseBtEstItem bi = new CaseBtEstItem(p, env);
                    this.EstList.Children.Add(bi);
                    bi.removeBTEst += RemoveBtEst;
                }
                if (p.type == 2)
                {
                    CaseBtEstItem bi = new CaseBtEstItem(p, env);
                    this.BtList.Children.Add(bi);
                    bi.removeBTEst += RemoveBtEst;
                }
            }
        }

        public BitmapImage ims;
        private void Mdownload(object sender, EventArgs e)
        {
            // An image less than 10 units tall is treated like a failed download and replaced by
            // the car picture.
            if (ims.Height < 10)
            {
                this.mImg.Source = ListControls.ListItem.FromBitmap(Properties.Resources.car);
            }
            else
                this.mImg.Source = ims;
        }
        private void RemoveBtEst(object sender, Data.Persons person, bool isFilter)
        {
            try
            {
                // The item is removed from the view before DelPerson runs, so it stays removed
                // even if that call throws; any exception, from the cast or the delete, is
                // swallowed.
                CaseBtEstItem x = (CaseBtEstItem)sender;
                if (x.Parent == EstList)
                    this.EstList.Children.Remove(x);
                if (x.Parent == this.BtList)
                    this.BtList.Children.Remove(x);
                Data.DefaultData.Instance.DelPerson(person, env.Envelope_id);
            }
            catch { }
        }
        public async void GetImages()
        {
            // The results are stored on both the control and env, because SetImages and ImageFlow
            // read env.add_info.
            Data.AddData ad = await Data.DataReader.ReadAddItems(env.Envelope_id);
            this.add_info = ad.addList;
            env.add_info= add_info;
            env.prec_list= ad.plist;
            env.det_list = ad.dlist;
            PartsNotifyPlat pnp = new PartsNotifyPlat(env);
            // The parts plate is added only when the plate reports isExist.
            if (pnp.isExist)
                PartsNotifPlat.Children.Add(pnp);
            SetImages();
        }
        public void SetImages()
        {
            ImagesPanel ip = new ImagesPanel("PRECONDITIONS");
            ImagesPanel ep = new ImagesPanel("ESTIMATE LINES");
            ImagesPanel sp = new ImagesPanel("SUPPLEMENTS");
            ImagesPanel ip1 = new ImagesPanel("INVOICES");
            ImagesPanel crp = new ImagesPanel("COMPLETE REPAIR");
            ip.iClick += ImageClick;
            ep.iClick += ImageClick;
            sp.iClick += ImageClick;
            ip1.iClick += ImageClick;
            crp.iClick += ImageClick;
            // Types map to panels as 0 preconditions, 1 estimate lines, 2 supplements, 4 invoices
            // and 5 complete repair; items of other types, including 3, go nowhere.
            foreach (var p in env.add_info)
            {
                if (p.type==0)
                    ip.SetImage(p);
                if(p.type==1)
                    ep.SetImage(p);
                if(p.type==2)
                    sp.SetImage(p);
                if(p.type==4)
                    ip1.SetImage(p);
                if(p.type==5)
                    crp.SetImage(p);
            }
            // A panel is added only if it received at least one image, and panels appear in the
            // fixed order above.
            if(ip.panelImg.Children.Count > 0)
                picList.Children.Add(ip);
            if(ep.panelImg.Children.Count > 0)
                picList.Children.Add(ep);
            if(sp.panelImg.Children.Count > 0)
                picList.Children.Add(sp);
            if (ip1.panelImg.Children.Count > 0)
                picList.Children.Add(ip1);
            if (crp.panelImg.Children.Count > 0)
                picList.Children.Add(crp);
        }
        private void ImageClick(object sender, object data)
        {
            int id = 0;
            // If the data does not parse, id stays 0, and the id != 0 check then stops any item
            // from matching.
            int.TryParse(data.ToString(), out id);
            foreach (Data.AddInfoItem p in env.add_info)
            {
                if(p.id==id && id != 0)
                {
                    // The viewer gets the clicked item and the whole add_info list. If several
                    // items share the id, the loop leaves the last match's viewer in MainFlow.
                    ImageFlow imf = new ImageFlow(p, add_info, env);
                    imf.imfClick += ImFlowClick;
                    this.MainFlow.Children.Clear();
                    this.MainFlow.Children.Add(imf);
                }
            }
        }
        private void ImFlowClick(object sender, ImageFlowAction data, object obj)
        {
            // Only Back is handled: it restores the saved case grid, and other actions are ignored
            // here.
            if (data == ImageFlowAction.Back)
            {
                this.MainFlow.Children.Clear();
                this.MainFlow.Children.Add(this.main);
            }

        }
        public void MeniClick(object sender, CaseButons type)
        {
            if(type == CaseButons.SMSDialog)
            {
                ChatFlow cf = new ChatFlow(env.Envelope_id);
                xChat.Children.Add(cf);
            }
            else if (type == CaseButons.DisableNotify)
            {
                // Toggles review: sends 0 when review is on and 1 when it is off, then flips the
                // local flag to match.
                if (env.isReview)
                {
                    Data.DataReader.SetReviewAbility(env.Envelope_id, 0);
                    env.isReview = false;
                }
                else
                {
                    Data.DataReader.SetReviewAbility(env.Envelope_id, 1);
                    env.isReview = true;
                }
            }
            else
                bClick?.Invoke(this, type, env);
        }

        /// <summary>
        /// Detaches the thumbnail handlers, clears the image source, and unhooks and disposes the
        /// image panels in picList. It also unhooks the menu and the EstList items.
        /// </summary>
        public void Dispose()
        {
            if (this.ims != null)
            {
                this.ims.DownloadCompleted -= Mdownload;
                this.ims.DownloadFailed -= Mdownload;
            }
            this.mImg.Source = null;
            foreach (var x in this.picList.Children)
            {
                if (x is ImagesPanel)
                {
                    ((ImagesPanel)x).iClick -= ImageClick;
                    ((ImagesPanel)x).Dispose();
                }
            }
            CMenu.mClick -= MeniClick;
            foreach (var x in this.EstList.Children)
            {
                if (x is CaseBtEstItem)
                    ((CaseBtEstItem)x).removeBTEst-= RemoveBtEst;
            }
        }
        private void CFlow_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.hScroll.ScrollToVerticalOffset(hOff + (scrollMousePoint.Y - e.GetPosition(hScroll).Y));
        }
        private void CFlow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The offset and position are captured on every mouse down, so each drag is measured
            // from where it began.
            hOff = this.hScroll.VerticalOffset;
            scrollMousePoint = e.GetPosition(this.hScroll);
        }
    }
}
