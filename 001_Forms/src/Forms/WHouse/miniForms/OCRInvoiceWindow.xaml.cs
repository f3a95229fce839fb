/*
 * Shows an invoice picture in a window and overlays one clickable polygon on each word found by
 * text recognition. A window built from an id fetches its picture record in Load. The bytes are
 * then decoded off the UI thread and scaled to at most 1200 pixels wide. LoadJWords then requests
 * recognition data and builds the polygons at the same scale. Handlers subscribed to the shared
 * event manager let other windows set envelope and RO values, highlight words, trigger a save, or
 * hide and show the window. The save buttons set a status, persist the picture, announce the count
 * and close.
 */
#pragma warning disable IDE0028 // Simplify collection initialization
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.Items;
using IxroVio.EvenManager;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace IxroVio.Forms.WHouse.miniForms {
    /// <summary>
    /// Interaction logic for OCRInvoiceWindow.xaml
    /// </summary>
    public partial class OCRInvoiceWindow : Window {
        /// <summary>
        /// Shared event manager instance; each constructor subscribes RiseAct, and the handler is
        /// removed on Closed and again in MClose.
        /// </summary>
        private WFEventManager _event = WFEventManager.Instance;
        public InvoicePic pic;
        /// <summary>
        /// Recognized words with their polygons; null until LoadJWords parses a response, and reset
        /// to null by MClose and SetNextImg, so highlight handlers check it first.
        /// </summary>
        public OCRDataBounds ocr;
        /// <summary>
        /// Bytes last passed to SetImage, reused by StartOCR_Click and Timer_Elapsed to run
        /// recognition on the picture currently shown.
        /// </summary>
        public byte[] imContent;
        /// <summary>
        /// Scale from source pixels to displayed size, set by SetImage; a 2400-pixel-wide image
        /// gives 0.5, and each word gets it through SetDelta before its polygon is built.
        /// </summary>
        public double delta = 1;
        /// <summary>
        /// Accumulated rotation in degrees, applied to cGrid by Rotate and Button_Click_1.
        /// </summary>
        double angle;
        private bool isImage;
        private string image; private bool v;
        private System.Windows.Controls.Image img;
        /// <summary>
        /// With no SynchronizingObject set, Elapsed is raised on a thread-pool thread rather than
        /// the UI thread.
        /// </summary>
        System.Timers.Timer timer = new System.Timers.Timer() { Interval = 3000, Enabled = false };

        /// <summary>
        /// SetReturnBtns reads pic.status, so pic is assigned before it runs; the window and
        /// scroller are sized from the work area with fixed margins.
        /// </summary>
        public OCRInvoiceWindow(InvoicePic _pic) {
            InitializeComponent();
            timer.Elapsed += Timer_Elapsed;
            pic = _pic;
            _event.RiseAction += RiseAct;
            // Removing the handler on close keeps the singleton from calling into a closed window.
            Closed += (s, e) => _event.RiseAction -= RiseAct;
            this.Height = SystemParameters.WorkArea.Height - 100;
            this.Width = SystemParameters.WorkArea.Width - 20;
            mScroll.Height = SystemParameters.WorkArea.Height - 250;
            mScroll.Width = SystemParameters.WorkArea.Width - 100;
            SetReturnBtns();
        }
        public long pic_id;
        /// <summary>
        /// pic stays null here, so SetReturnBtns leaves the XAML defaults and Load fetches the
        /// record by pic_id.
        /// </summary>
        public OCRInvoiceWindow(long _pic_id) {
            InitializeComponent();
            timer.Elapsed += Timer_Elapsed;
            pic_id = _pic_id;
            _event.RiseAction += RiseAct;
            Closed += (s, e) => _event.RiseAction -= RiseAct;
            this.Height = SystemParameters.WorkArea.Height - 100;
            this.Width = SystemParameters.WorkArea.Width - 20;
            mScroll.Height = SystemParameters.WorkArea.Height - 250;
            mScroll.Width = SystemParameters.WorkArea.Width - 100;
            SetReturnBtns();
        }

        /// <summary>
        /// LoadJWords is async void, so Stop runs as soon as its first await begins, not after
        /// recognition finishes.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e) {
            LoadJWords(imContent);
            timer.Stop();
        }

        /// <summary>
        /// Builds a record with id 0 and status 2 from the image; isImage makes RiseAct ignore
        /// SaveInvoiceClick, and the save button is hidden.
        /// </summary>
        public OCRInvoiceWindow(string image, bool v) {
            InitializeComponent();
            this.image = image; isImage = v;
            pic = new InvoicePic() { id = 0, image = image, status = 2, envelope_id = 0, ro_num = "" };
            _event.RiseAction += RiseAct;
            Closed += (s, e) => _event.RiseAction -= RiseAct;
            SaveBtn.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Dispatches events broadcast through the event manager; what data holds depends on the
        /// event.
        /// </summary>
        private void RiseAct(object sender, Events ev, object data) {
            switch (ev) {
                case Events.SetEnvelopeInvoice:
                    long en;
                    // Only fills an envelope id that is still 0; data "42" sets 42, a later "57"
                    // is ignored, and unparseable data leaves 0.
                    pic.envelope_id = pic.envelope_id == 0 ? (long.TryParse(data.ToString(), out en) ? en : 0) : pic.envelope_id;
                    break;
                case Events.SetROInvoice:
                    pic.ro_num = data.ToString();
                    break;
                case Events.SaveInvoiceClick:
                    // An image-only window never saves.
                    if (isImage) return;
                    long env;
                    pic.envelope_id = pic.envelope_id == 0 ? (long.TryParse(data.ToString(), out env) ? env : 0) : pic.envelope_id;
                    // Runs the save button handler with null arguments; it reads neither.
                    Button_Click(null, null);
                    break;
                case Events.FoundRoDetails:
                    GetFoundDetail(data);
                    break;
                case Events.FocusInvoiceRow:
                    FocusPolygon(data.ToString());
                    break;
                case Events.CloseInvoicePictur:
                    HideWindow();
                    break;
                case Events.OpenInvoicePictur:
                    ShowWindow();
                    break; 
            }
        }
        private void HideWindow() {
            this.Hide();
        }
        private void ShowWindow() {
            this.Show();
        }
        /// <summary>
        /// Resets every word polygon to faint grey, then paints green the first word that contains
        /// the search text. Both sides are trimmed, upper-cased and have hyphens turned into
        /// spaces. Text shorter than 3 characters only clears. Errors are swallowed.
        /// </summary>
        private async void FocusPolygon(string data) {
            try {
                SolidColorBrush col = new SolidColorBrush(Color.FromArgb(10, 155, 155, 155));
                if (ocr == null) return;
                foreach (var po in ocr.Words) {
                    await this.Dispatcher.BeginInvoke(new Action(() => {
                        ((Polygon)po.Polygon).Fill = col;
                    }));
                }
                if (data.Length < 3) return;
                // Example: data "ab-12" becomes "AB 12" and matches the word "xab-123", which
                // becomes "XAB 123".
                var ret = ocr.Words.FirstOrDefault(i => i.Word.Replace("-", " ").Trim().ToUpper().Contains(data.Replace("-", " ").Trim().ToUpper()));
                if (ret != null)
                    await this.Dispatcher.BeginInvoke(new Action(() => {
                        ((Polygon)ret.Polygon).Fill = new SolidColorBrush(Color.FromArgb(150, 118, 241, 90));
                    }));
            } catch { }
        }
        /// <summary>
        /// For each detail whose oem_number has at least 3 characters, finds the first word
        /// containing it and paints that word blue. Hyphens are removed here, not turned into
        /// spaces as in FocusPolygon. Only the matched details are sent on in FoundOCRDetails.
        /// </summary>
        private void GetFoundDetail(object data) {
            try {
                if (data is List<DetailItem>) {
                    var ret = new List<DetailItem>();
                    foreach (var i in (List<DetailItem>)data) {
                        if (i.oem_number.Length >= 3) {
                            // With no recognition data, the method returns at the first qualifying
                            // item, so no event is raised.
                            if (ocr == null) return;

                            var pos = ocr.Words.FirstOrDefault(m => m.Word.Replace("-", "").Trim().ToUpper().Contains(i.oem_number.Replace("-", "").Trim().ToUpper()));
                            if (pos != null) {
                                ret.Add(i);
                                // Local copy captured by the UI-thread lambda.
                                var pp = pos;
                                Dispatcher.BeginInvoke(new Action(() => {
                                    ((Polygon)pp.Polygon).Fill = new SolidColorBrush(Color.FromArgb(150, 72, 102, 205));
                                    ((Polygon)pp.Polygon).Stroke = new SolidColorBrush(Color.FromArgb(150, 72, 102, 205));
                                }));
                            }
                        }
                    }
                    if (ret.Count > 0) {
                        // Raised only when at least one detail matched a word.
                        WFEventManager.Event(this, Events.FoundOCRDetails, ret);
                    }
                }
            } catch { }
        }
        /// <summary>
        /// StartOCR is shown only when automatic recognition is off. A fetched record with id 0 or
        /// less leaves pic null, so nothing is shown and the loader set just before stays visible.
        /// </summary>
        public async void Load() {
            StartOCR.Visibility = WFSettings.Instance.EnableOCR ? Visibility.Collapsed : Visibility.Visible;
            SetLoader(1);
            if (pic == null) {
                var npic = await DataReader.GetInvoicePic(pic_id);
                if (npic.id > 0) pic = npic;
            }
            if (pic != null) {
                var cnt = await DataReader.ReadInvoiceFileFM(pic.image);
                SetImage(cnt);
                if (WFSettings.Instance.EnableOCR)
                    LoadJWords(cnt);
                else SetLoader(0);
            }
        }
        public async void LoadJWords(byte[] d) {
            try {
                // Clearing before showing keeps a single loader in the panel.
                SetLoader(0); SetLoader(1);
                // The words are read from data.responses[0].textAnnotations; when that is absent,
                // ocr keeps whatever it held before.
                var rp = await DataReader.GetOCRData(pic.image, d);
                if (rp["data"]["responses"][0]["textAnnotations"] != null) {
                    ocr = new OCRDataBounds(rp["data"]["responses"][0]["textAnnotations"]);
                }
                if (ocr != null) {
                    // Each polygon is created on the UI thread and awaited, so polygons are added
                    // in word order.
                    foreach (var po in ocr.Words) {
                        await this.Dispatcher.BeginInvoke(new Action(() => {
                            var p = new Polygon();
                            // SetDelta comes before Points is read, so the outline matches the
                            // scaled image rather than source pixels.
                            po.SetDelta(delta);
                            // Tag carries the word text that Polygon_MouseDown copies.
                            p.Tag = po.Word;
                            p.MouseDown += Polygon_MouseDown;
                            p.Cursor = Cursors.Hand;
                            p.Fill = new SolidColorBrush(Color.FromArgb(10, 155, 155, 155));
                            p.Stroke = new SolidColorBrush(Color.FromArgb(120, 0, 0, 0));
                            foreach (var pt in po.Points) {
                                p.Points.Add(pt);
                            }
                            Image.Children.Add(p);
                            // Keeping the polygon on the word lets FocusPolygon and GetFoundDetail
                            // recolour it later.
                            po.Polygon = p;
                        }));
                    }
                    // Announced with the raw bytes only after every polygon is in place.
                    WFEventManager.Event(this, Events.InvoceRecognized, d);
                }
            } catch { } SetLoader(0);
        }
        /// <summary>
        /// Decodes on a worker thread and shrinks anything wider than 1200 pixels. For example,
        /// 3000x2000 gives delta 0.4 and is shown at 1200x800. Clearing the canvas also drops the
        /// previous picture's polygons.
        /// </summary>
        private async void SetImage(byte[] file) {
            imContent = file;
            BitmapImage tm;
            try {
                tm = await Task.Run(() => {
                    return LoadImage(file);
                });
                var im = tm;
                if (im == null) return;
                double dwidth = im.PixelWidth;
                double dheight = im.PixelHeight;
                delta = 1;
                if (dwidth > 1200) {
                    delta = 1200 / dwidth;
                    dwidth *= delta;
                    dheight *= delta;
                }
                // Scaled size kept so HideWords can undo zooming.
                stWidth = dwidth; stHeigth = dheight;
                await this.Dispatcher.BeginInvoke(new Action(() => {
                    Image.Children.Clear();
                    img = new System.Windows.Controls.Image();
                    img.Source = im;
                    img.Width = dwidth;
                    img.Height = dheight;
                    Canvas.SetLeft(img, 0);
                    Canvas.SetTop(img, 0);
                    Image.Width = dwidth;
                    Image.Height = dheight;
                    // cGrid becomes a square on the larger side, 1200x1200 for 1200x800, which is
                    // the box Rotate turns about its centre.
                    cGrid.Height = dwidth > dheight ? dwidth : dheight;
                    cGrid.Width = dwidth > dheight ? dwidth : dheight;
                    Image.Children.Add(img);
                    cGrid.UpdateLayout();
                }));
            } catch { }
        }
        /// <summary>
        /// Returns null for null or empty input. The OnLoad cache reads all pixels during EndInit,
        /// so the stream can be disposed. Freeze lets a bitmap built on a worker thread be used on
        /// the UI thread.
        /// </summary>
        private static BitmapImage LoadImage(byte[] imageData) {
            if (imageData == null || imageData.Length == 0) return null;
            BitmapImage image = null;
            try {
                image = new BitmapImage();
                using (var mem = new MemoryStream(imageData)) {
                    mem.Position = 0;
                    image.BeginInit();
                    image.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriSource = null;
                    image.StreamSource = mem;
                    image.EndInit();
                    image.Freeze();
                }
            } catch {
            }
            return image;
        }
        private void CloseEvent() {
            Close();
        }
        /// <summary>
        /// Unsubscribes explicitly, drops recognition data and closes.
        /// </summary>
        public void MClose() {
            _event.RiseAction -= RiseAct;
            ocr = null;
            Close();
        }
        /// <summary>
        /// Title-bar buttons are Grids whose Tag picks the action: 1 closes, 2 toggles maximized, 3
        /// toggles minimized; any other sender or tag does nothing.
        /// </summary>
        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e) {
            try {
                int mode = 0;
                if (sender is Grid) { int.TryParse(((Grid)sender).Tag.ToString(), out int k); mode = k; }
                switch (mode) {
                    case 1: MClose(); break;
                    case 2:
                        if (WindowState == WindowState.Maximized) {
                            WindowState = WindowState.Normal;
                        }
                        else {
                            WindowState = WindowState.Maximized;
                        } break;
                    case 3:
                        if (WindowState == WindowState.Minimized) {
                            WindowState = WindowState.Normal;
                        }
                        else {
                            WindowState = WindowState.Minimized;
                        } break;
                }
            } catch { }
        }
        /// <summary>
        /// A left double-click toggles between maximized and normal; every left press then starts a
        /// window drag.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e) {
            if (e.ChangedButton == MouseButton.Left)
                if (e.ClickCount == 2) {
                    if (WindowState == WindowState.Normal) {
                        WindowState = WindowState.Maximized;
                    }
                    else {
                        WindowState = WindowState.Normal;
                    }
                }
            if (e.ChangedButton == MouseButton.Left)
                this.DragMove();
        }
        /// <summary>
        /// Paints the clicked word green, copies its text to the clipboard, and reports it through
        /// a balloon and a ClickOnWord event.
        /// </summary>
        private void Polygon_MouseDown(object sender, MouseButtonEventArgs e) {
            var tag = ((Polygon)sender).Tag.ToString();
            ((Polygon)sender).Fill = new SolidColorBrush(Color.FromArgb(150, 118, 241, 90));
            Clipboard.SetText(tag);

            WFEventManager.Event(this, Events.ShowErrorBaloon, tag + " copied to clipboard");
            WFEventManager.Event(this, Events.ClickOnWord, tag);
        }

        /// <summary>
        /// Keeps the scroller inside the window with fixed margins.
        /// </summary>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e) {
            mScroll.Height = this.Height - 150;
            mScroll.Width = this.Width - 10;
        }
        /// <summary>
        /// Saves with status 2. The window is hidden first, the picture is added to countedInvPic
        /// and written on a worker thread, then InvoiceCounted is raised and the window closes.
        /// </summary>
        private async void Button_Click(object sender, RoutedEventArgs e) {
            SaveBtn.Visibility = Visibility.Collapsed;
            this.Hide(); pic.status = 2;
            DefaultData.Instance.countedInvPic.Add(pic);
            await Task.Run(() => {
                DataReader.SaveInvoicePic(pic);
            });

            WFEventManager.Event(this, Events.InvoiceCounted, null);
            MClose();
        }
        /// <summary>
        /// 1 shows a Loader and any other value clears the panel. The work is posted through
        /// Dispatcher.BeginInvoke from a short thread; Join waits only for the posting, and the UI
        /// change runs later on the dispatcher.
        /// </summary>
        public void SetLoader(int x) {
            if (x == 1) {
                Thread th = new Thread(() => {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        Loader.Children.Clear();
                        var ld = new Loader();
                        Loader.Children.Add(ld);
                    }));
                });
                th.Start();
                th.Join();

            }
            else {
                Thread th = new Thread(() => {
                    this.Dispatcher.BeginInvoke(new Action(() => {
                        Loader.Children.Clear();
                    }));
                });
                th.Start();
                th.Join();
            }
        }
        /// <summary>
        /// Displayed image size from SetImage, restored by HideWords.
        /// </summary>
        double stWidth = 0, stHeigth = 0;
        private void Image_MouseWheel(object sender, MouseWheelEventArgs e) {
            try {
            } catch { }
        }

        /// <summary>
        /// Turns cGrid 90 degrees clockwise about its centre; from 270 the angle reaches 360 and is
        /// stored as 0.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e) {
            if (angle >= 360) angle = 0;

            var angl = angle + 90;

            var rt = new RotateTransform(angl, cGrid.Width / 2, cGrid.Height / 2);
            cGrid.RenderTransform = rt;
            angle = angl;
            if (angle >= 360) angle = 0;

            mScroll.UpdateLayout();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {

        }

        /// <summary>
        /// The toggle's checked state drives whether polygons are hidden.
        /// </summary>
        private void ToggleClick(object sender, MouseButtonEventArgs e) {
            if (sender is WFToggle) {
                var res = ((WFToggle)sender).Checked;
                IsPolHiden = res;
                HideWords(res);

            }
        }
        bool IsPolHiden = false;
        /// <summary>
        /// When checked, polygons are hidden and the zoom buttons shown. Polygon points stay in
        /// canvas coordinates while zoom resizes the image, so they would stop lining up.
        /// Unchecking restores the stored size, with 50 and 150 of extra room on cGrid.
        /// </summary>
        private void HideWords(bool ch) {
            ZoomIn.Visibility = ch ? Visibility.Visible : Visibility.Collapsed;
            ZoomOut.Visibility = ch ? Visibility.Visible : Visibility.Collapsed;
            foreach (var i in Image.Children) {
                if (i is Polygon) {
                    ((Polygon)i).Visibility = !ch ? Visibility.Visible : Visibility.Hidden;
                }
            }
            if (!ch) {
                img.Width = stWidth; img.Height = stHeigth;
                cGrid.Width = stWidth + 50; cGrid.Height = stHeigth + 150;
                Image.Width = stWidth; Image.Height = stHeigth;
            }
        }

        /// <summary>
        /// A Tag of "1" grows image, canvas and cGrid by 100 in each dimension; any other tag
        /// shrinks them by 100.
        /// </summary>
        private void ZoomOut_Click(object sender, RoutedEventArgs e) {
            if (((System.Windows.Controls.Button)sender).Tag.ToString() == "1") {
                img.Width += 100; img.Height += 100;
                cGrid.Width += 100; cGrid.Height += 100;
                Image.Width += 100; Image.Height += 100;
            }
            else {
                img.Width -= 100; img.Height -= 100;
                cGrid.Width -= 100; cGrid.Height -= 100;
                Image.Width -= 100; Image.Height -= 100;
            }
        }

        /// <summary>
        /// Drops always-on-top once the window takes focus.
        /// </summary>
        private void Window_GotFocus(object sender, RoutedEventArgs e) {
            Topmost = false;
        }

        private void ROtL_Click(object sender, RoutedEventArgs e) {
            Rotate(true);
        }

        private void ROtR_Click(object sender, RoutedEventArgs e) {
            Rotate();
        }
        /// <summary>
        /// Left subtracts 90 and right adds 90, wrapping first. From 0, left sets 360 and gives
        /// 270. From 270, right gives 360, which is stored as 0.
        /// </summary>
        private void Rotate(bool left = false) {
            if (angle >= 360 && !left) angle = 0;
            if (angle <= 0 & left) angle = 360;

            var angl = left ? angle - 90 : angle + 90;

            var rt = new RotateTransform(angl, cGrid.Width / 2, cGrid.Height / 2);
            cGrid.RenderTransform = rt;
            angle = angl;
            if (angle >= 360) angle = 0;

            mScroll.UpdateLayout();
        }

        /// <summary>
        /// Status 0 to 2 shows RetSlip and hides RetSlipDone, 3 also shows ReprocessRetSlip, and 4
        /// shows only ReprocessRetSlip. Other statuses leave the XAML defaults.
        /// </summary>
        private void SetReturnBtns() {
            if (pic == null) return;
            switch (pic.status) {
                case 0:
                case 1:
                case 2:
                    RetSlip.Visibility = Visibility.Visible;
                    RetSlipDone.Visibility = Visibility.Collapsed;
                    break;
                case 3:
                    RetSlip.Visibility = Visibility.Visible;
                    ReprocessRetSlip.Visibility = Visibility.Visible;
                    break;
                case 4:
                    RetSlip.Visibility = Visibility.Collapsed;
                    RetSlipDone.Visibility = Visibility.Collapsed;
                    ReprocessRetSlip.Visibility = Visibility.Visible;
                    break;
                default: break;
            }
        }
        /// <summary>
        /// Marks the picture status 3, saves it, shows the reprocess button and opens the search
        /// window modally.
        /// </summary>
        private async void RetSlip_Click(object sender, RoutedEventArgs e) {
            pic.status = 3;
            DefaultData.Instance.countedInvPic.Add(pic);
            await Task.Run(() => {
                DataReader.SaveInvoicePic(pic);
            });
            ReprocessRetSlip.Visibility = Visibility.Visible;
            var srch = new SrchInvoiceWindow(pic, true);
            srch.ShowDialog();
        }

        /// <summary>
        /// Marks status 4, saves, raises InvoiceCounted and closes, as the save button does.
        /// </summary>
        private async void RetSlipDone_Click(object sender, RoutedEventArgs e) {
            RetSlipDone.Visibility = Visibility.Collapsed;
            pic.status = 4;
            DefaultData.Instance.countedInvPic.Add(pic);
            await Task.Run(() => {
                DataReader.SaveInvoicePic(pic);
            });
            WFEventManager.Event(this, Events.InvoiceCounted, null);
            MClose();
        }

        private void LButton_Click(object sender, RoutedEventArgs e) {
            SetNextImg(false);
        }

        private void RButton_Click(object sender, RoutedEventArgs e) {
            SetNextImg();
        }
        /// <summary>
        /// Finds the current picture's index in InvPiclist by id and steps with wraparound. With 5
        /// items, next from index 4 gives 0 and previous from 0 gives 4. An id not in the list
        /// leaves x at Count, so next wraps to 0 and previous lands on the last item. The new
        /// picture is shown without recognition.
        /// </summary>
        private async void SetNextImg(bool v = true) {
            timer.Stop();
            try {
                int x = 0;
                foreach (var cas in DefaultData.Instance.InvPiclist) {
                    if (cas.id == pic.id) break;
                    x++;
                }
                if (v) x++; else x--;
                if (x < 0) x = DefaultData.Instance.InvPiclist.Count - 1;
                if (x > DefaultData.Instance.InvPiclist.Count - 1) x = 0;
                if (DefaultData.Instance.InvPiclist.Count > 0) {
                    pic = DefaultData.Instance.InvPiclist[x];
                    ocr = null;
                    SetLoader(1);
                    SetImage(await DataReader.ReadInvoiceFileFM(pic.image));
                }
            } catch (Exception ex) {
                // Errors while switching are shown in a message box instead of being swallowed.
                WMessageBox.Show(ex.Message, false, false, true);
            }
            SetLoader(0);
        }

        /// <summary>
        /// Announces AttachInvAnotherPic and closes.
        /// </summary>
        private void Attache_Click(object sender, RoutedEventArgs e) {
            WFEventManager.Event(this, Events.AttachInvAnotherPic, null);
            MClose();
        }

        /// <summary>
        /// Manual recognition on the current bytes; the button is hidden so it runs once per press.
        /// </summary>
        private void StartOCR_Click(object sender, RoutedEventArgs e) {
            StartOCR.Visibility = Visibility.Collapsed;
            LoadJWords(imContent);
        }

        /// <summary>
        /// Opens the search window for this picture modally.
        /// </summary>
        private void AttchPic_Click(object sender, RoutedEventArgs e) {
            var srch = new SrchInvoiceWindow(pic, true);
            srch.ShowDialog();
        }

        /// <summary>
        /// Outside OverTask mode, returning to normal caps the height at the work area.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e) {
            if (WindowState == WindowState.Normal && !WFSettings.Instance.OverTask)
                this.MaxHeight = SystemParameters.WorkArea.Height;

        }

        /// <summary>
        /// Suggests a random GUID file name with a JPG filter; any failure in export is ignored.
        /// </summary>
        private void mnuItem1_Click(object sender, RoutedEventArgs e) {
            try {
                System.Windows.Forms.SaveFileDialog fileDialog = new System.Windows.Forms.SaveFileDialog() {
                    Filter = "JPG Files (*.jpg)|*.jpg", FileName = Guid.NewGuid().ToString()
                };
                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    ToImageSource(Image, fileDialog.FileName);
                }
            } catch (Exception) {

            }
        }
        /// <summary>
        /// Renders the canvas at its actual size, truncated to whole pixels at 96 dpi. Measure and
        /// Arrange lay it out at the origin before rendering. The result is JPEG-encoded into a
        /// file that File.Create makes or overwrites. A zero-sized canvas makes the bitmap
        /// constructor throw.
        /// </summary>
        public static void ToImageSource(Canvas canvas, string filename) {
            System.Windows.Media.Imaging.RenderTargetBitmap rtb = new System.Windows.Media.Imaging.RenderTargetBitmap((int)canvas.ActualWidth, (int)canvas.ActualHeight, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
            canvas.Measure(new Size((int)canvas.ActualWidth, (int)canvas.ActualHeight));
            canvas.Arrange(new Rect(new Size((int)canvas.ActualWidth, (int)canvas.ActualHeight)));
            rtb.Render(canvas);
            System.Windows.Media.Imaging.JpegBitmapEncoder pngEncoder = new System.Windows.Media.Imaging.JpegBitmapEncoder();
            pngEncoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(rtb));
            using (System.IO.FileStream fileStream = System.IO.File.Create(filename)) {
                pngEncoder.Save(fileStream);
            }
        }
    }
}
