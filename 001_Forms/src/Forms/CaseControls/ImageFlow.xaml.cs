/*
 * Shows one attachment, either a photo or an MP4/MOV video, and lets the user step through
 * CaseNewFlow.NewOrder with wrap-around, rotate, invert, zoom and drag-scroll it, play attached
 * audio clips, edit its note, move it to another category and run menu actions. The current item
 * `it`, its index `x`, the decoded picture `ims` and the preview `angle` are shared by nearly
 * every handler. SetImage builds the download address from the item's type, env_id, reference and
 * file, and reloads the labels and audio list; the constructor, Loaded, window resizes and both
 * arrow handlers all call it. Rotation is only a RenderTransform until Save, which re-encodes
 * `ims` through GDI+, rotates the pixels, caches a thumbnail and sends the bytes.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Controls.mForms;
using IxroVio.Forms.WHouse.Items;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Carries a rotated image from ImageRotate to SaveBtn_Click, which passes data and format on
    /// to DataReader.SendRotateImage.
    /// </summary>
    public class BitmapToImage
    {
        /// <summary>
        /// Full-size rotated image bytes as produced by ImageConverter.
        /// </summary>
        public byte[] data { get; set; }
        /// <summary>
        /// Text after the last '.' of the source URI, e.g. "jpg" for ".../a.jpg".
        /// </summary>
        public string format { get; set; }
        /// <summary>
        /// Name of the RotateFlipType that was applied, e.g. "Rotate90FlipNone".
        /// </summary>
        public string angle { get; set; }
        /// <summary>
        /// Absolute URI of the image that was rotated.
        /// </summary>
        public string path { get; set; }
    }

    public partial class ImageFlow : UserControl
    {
        /// <summary>
        /// Attachment currently shown; the arrow handlers replace it with the entry of NewOrder at
        /// index x.
        /// </summary>
        private AddInfoItem it;

        /// <summary>
        /// Sorted copy of the list passed in, ordered by type; DeletePhoto removes the deleted
        /// entry from it.
        /// </summary>
        private List<AddInfoItem> addinfo;

        private WFItem env;

        /// <summary>
        /// Index of `it` in CaseNewFlow.NewOrder, set by SetX and moved by the arrow handlers.
        /// </summary>
        private int x;

        /// <summary>
        /// Pointer position in hScroll at mouse-down, the anchor for drag scrolling.
        /// </summary>
        private System.Windows.Point scrollMousePoint = new System.Windows.Point(0.0, 0.0);

        /// <summary>
        /// hScroll vertical offset at mouse-down; drag scrolling adds the pointer travel to it.
        /// </summary>
        private double hOff;

        /// <summary>
        /// ImageSViwer offsets at mouse-down, used as the base for two-axis image dragging.
        /// </summary>
        private double hOffIMG;

        private double wOffIMG;

        private System.Windows.Point scrollMousePointIMG = new System.Windows.Point(0.0, 0.0);

        /// <summary>
        /// Raised with ImageFlowAction.Back when the user leaves the viewer or deletes the picture.
        /// </summary>
        public ImFlowButtonClick imfClick;

        public bool firstClick;

        /// <summary>
        /// Preview rotation in degrees; 1080 is a multiple of 360, so it means no turn, and it
        /// keeps the value positive for up to twelve left turns, so angle % 360 stays in 0..270 for
        /// SaveBtn_Click.
        /// </summary>
        public int angle = 1080;

        /// <summary>
        /// Scale factor for Ctrl+wheel zoom, changed in steps of 0.1.
        /// </summary>
        private double _zoomValue = 1.0;

        /// <summary>
        /// Ticks once a second while a video plays to refresh the position/duration label.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();

        /// <summary>
        /// Ticks once a second to show video download progress until it passes 98%.
        /// </summary>
        private DispatcherTimer dtimer = new DispatcherTimer();

        private MediaPlayer mediaPlayer;

        /// <summary>
        /// Last decoded picture; ImageRotate, the invert toggle and its undo all read from it.
        /// </summary>
        private BitmapImage ims = new BitmapImage();

        public ImageFlow(AddInfoItem _item, List<AddInfoItem> add_info, WFItem _env)
        {
            InitializeComponent();
            it = _item;
            timer.Interval = TimeSpan.FromSeconds(1.0);
            timer.Tick += timer_Tick;
            dtimer.Interval = TimeSpan.FromSeconds(1.0);
            dtimer.Tick += dtimer_Tick;
            // Stable ordering by type; the original list is left untouched.
            addinfo = add_info.OrderBy((AddInfoItem p) => p.type).ToList();
            env = _env;
            // Fills the move-to combo with the first category so it is filled before the panel is
            // opened.
            SetComboMove(1);
            // Must run after `it` is set, since SetX looks for it.id in NewOrder.
            SetX();
            if (it.have_audio)
            {
                audio_gr.Visibility = Visibility.Visible;
            }
            else
            {
                audio_gr.Visibility = Visibility.Hidden;
            }
            if (!string.IsNullOrEmpty(it.note))
            {
                noteTxt.Text = it.note;
            }
            // If MediaPlayer can't be created the field stays null; PlayA_Click checks for that,
            // while the other audio handlers rely on their catch blocks.
            try
            {
                mediaPlayer = new MediaPlayer();
            }
            catch
            {
            }
            ((Panel)Application.Current.MainWindow.Content).SizeChanged += SizeChagedWF;
            // Removes the window-size subscription on unload so the closed control is no longer
            // held and reloaded by window resizes.
            Unloaded += (s, e) => ((Panel)Application.Current.MainWindow.Content).SizeChanged -= SizeChagedWF;
        }

        /// <summary>
        /// Video.DownloadProgress runs from 0 to 1, so it is scaled to a percentage; at 0.99 the
        /// value 99 passes the 98 test, the loader hides and polling stops.
        /// </summary>
        private void dtimer_Tick(object sender, EventArgs e)
        {
            if (Video.DownloadProgress * 100.0 > 98.0)
            {
                ShowLoader(0);
                imProgres.Height = 0.0;
                dtimer.Stop();
            }
            imProgres.Content = (Video.DownloadProgress * 100.0).ToString() + "%";
        }

        /// <summary>
        /// Shows position and total length as "mm:ss / mm:ss" once the media reports a duration,
        /// and clears the label when no video is set.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            if (Video.Source != null)
            {
                if (Video.NaturalDuration.HasTimeSpan)
                {
                    lblStatus.Content = $"{Video.Position.ToString("mm\\:ss")} / {Video.NaturalDuration.TimeSpan.ToString("mm\\:ss")}";
                }
            }
            else
            {
                lblStatus.Content = "";
            }
        }

        /// <summary>
        /// Asks for a description in a dialog titled with the item's category label and sends the
        /// item only on OK; upl is passed on as 1 or 0.
        /// </summary>
        private void SendMitch(bool upl = false)
        {
            AddDescPic addDescPic = new AddDescPic(GetLab());
            addDescPic.ShowDialog();
            if (addDescPic.res == DialogResult.OK)
            {
                DataReader.SendOneMitch(it, addDescPic.text, upl ? 1 : 0);
            }
        }

        /// <summary>
        /// Any change to the main window's content size reloads the item so the image and video
        /// height follow the window.
        /// </summary>
        private void SizeChagedWF(object sender, SizeChangedEventArgs e)
        {
            SetImage();
        }

        /// <summary>
        /// Walks NewOrder until the id matches, leaving x at that index; if no entry matches, x
        /// ends equal to the list count.
        /// </summary>
        public void SetX()
        {
            if (CaseNewFlow.NewOrder != null)
            {
                foreach (AddInfoItem item in CaseNewFlow.NewOrder)
                {
                    if (item.id == it.id)
                    {
                        break;
                    }
                    x++;
                }
            }
        }

        /// <summary>
        /// Attaches the context-menu handler, then removes and re-adds the resize handler so it is
        /// subscribed once even though the constructor already added it.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CMenu.mClick += ImageMenuClick;
            ((Panel)Application.Current.MainWindow.Content).SizeChanged -= SizeChagedWF;
            ((Panel)Application.Current.MainWindow.Content).SizeChanged += SizeChagedWF;
            SetImage();
        }

        /// <summary>
        /// Resets the viewer and loads `it`: videos stream into the Video element with both timers
        /// running, other files load as a BitmapImage into IMG; afterwards it fills the note and
        /// date labels and reloads the audio list.
        /// </summary>
        public async void SetImage()
        {
            // Height of the main window's content; media height is this minus a fixed margin and
            // width is fixed at 900.
            double acheight = ((Panel)Application.Current.MainWindow.Content).ActualHeight;
            setLabel();
            try
            {
                // Stops the clock and clears the old video before the new item is chosen, so
                // nothing from the previous item keeps playing.
                timer.Stop();
                Video.Source = null;
                IMG.Width = 900.0;
                IMG.Height = acheight - 317.0;
                Video.Height = acheight - 317.0;
                Video.Width = 900.0;
                // Only the file name is tested for a video extension, in any case; every other
                // file is treated as an image.
                if (it.file.ToUpper().Contains(".MP4") || it.file.ToUpper().Contains(".MOV"))
                {
                    timer.Start();
                    ShowLoader(1);
                    dtimer.Start();
                    VideoPad.Visibility = Visibility.Visible;
                    imProgres.Height = 30.0;
                    Video.Visibility = Visibility.Visible;
                    IMG.Visibility = Visibility.Hidden;
                    // Download address pattern URI/dl/type/env_id/reference/file, shared with
                    // ImageRotate and SaveBtn_Click.
                    Video.Source = new Uri(DefaultData._instance.URI + "/dl/" + it.type + "/" + it.env_id + "/" + it.reference + "/" + it.file, UriKind.RelativeOrAbsolute);
                    Video.Play();
                }
                else
                {
                    lblStatus.Content = "";
                    VideoPad.Visibility = Visibility.Hidden;
                    Video.Visibility = Visibility.Hidden;
                    IMG.Visibility = Visibility.Visible;
                    // loadImage returns as soon as the download has started; progress and
                    // completion come through its event handlers, and a failure yields null, which
                    // leaves IMG empty.
                    BitmapImage image = await loadImage(DefaultData._instance.URI + "/dl/" + it.type + "/" + it.env_id + "/" + it.reference + "/" + it.file);
                    ims = image;
                    IMG.Source = ims;
                    GC.Collect();
                }
            }
            catch (Exception ex)
            {
                WMessageBox.Show("Image show \r\n" + ex.Message);
            }
            // An empty note shows "(No notes)"; any other text is shown as is.
            labelNote.Text = ((!(it.note != "")) ? "(No notes)" : it.note);
            labelDate.Content = it.updated.ToString();
            ReadAudio();
        }

        /// <summary>
        /// Maps the item's type code to a label: 0 looks up the precondition name by prec_id, 1 the
        /// detail line by reference, 2, 4, 5 and 6 are fixed words, and any other code, including
        /// 3, gives "Unknown".
        /// </summary>
        public string GetLab()
        {
            string text = "";
            switch (it.type)
            {
                case 0:
                    text = env.GetPrec(it.prec_id);
                    break;
                case 1:
                    text = env.GetDetailName(it.reference);
                    break;
                case 2:
                    text = "Supplement";
                    break;
                case 4:
                    text = "Invoice";
                    break;
                case 5:
                    text = "Complete";
                    break;
                case 6:
                    text = "Parts";
                    break;
                default:
                    text = "Unknown";
                    break;
            }
            return text;
        }

        /// <summary>
        /// Header text is "&lt;year make model&gt; | &lt;category label&gt;".
        /// </summary>
        public void setLabel()
        {
            string arg = GetLab();
            labelYearMakeModel.Content = $"{env.GetYMM()} | {arg}";
        }

        /// <summary>
        /// Sets up a BitmapImage that downloads from url; the download goes on after return, with
        /// bmi_DownloadProgress and dwnldComplete driving the progress label, and a bad url returns
        /// null.
        /// </summary>
        public async Task<BitmapImage> loadImage(string url)
        {
            try
            {
                BitmapImage bmi = new BitmapImage();

                imProgres.Height = 30.0;
                bmi.BeginInit();
                bmi.UriSource = new Uri(url);
                bmi.DownloadProgress += bmi_DownloadProgress;
                bmi.DownloadCompleted += dwnldComplete;
                bmi.EndInit();
                return bmi;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Encodes the WPF image as BMP into memory and reads it back as a GDI+ Bitmap; the second
        /// Bitmap copies the pixels so the result no longer depends on the stream disposed at the
        /// end of the using block.
        /// </summary>
        public static async Task<System.Drawing.Bitmap> BitmapImage2Bitmap(BitmapImage bitmapImage)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                BitmapEncoder encoder = new BmpBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                encoder.Save(stream);

                System.Drawing.Bitmap bitmap = new
                System.Drawing.Bitmap(stream);


                Bitmap bm = new Bitmap(bitmap);


                return bm;
            }
        }

        /// <summary>
        /// Moves a progress report onto the UI thread; above 98% it hides the loader, otherwise it
        /// writes the percentage into the label.
        /// </summary>
        private void progreChanged(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage)
        {
            Task.Run(delegate
            {
                base.Dispatcher.BeginInvoke((Action)delegate
                {
                    ShowLoader(1);
                    if (progressPercentage > 98.0)
                    {
                        ShowLoader(0);
                    }
                    else
                    {
                        Label label = imProgres;
                        double? num = progressPercentage;
                        label.Content = num.ToString() + "%";
                    }
                    imProgres.UpdateLayout();
                });
            });
        }

        /// <summary>
        /// Draws the source scaled into a new bitmap of exactly width × height, so the aspect ratio
        /// is not kept.
        /// </summary>
        public Bitmap ResizeBitmap(Bitmap bmp, int width, int height)
        {
            Bitmap bitmap = new Bitmap(width, height);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.DrawImage(bmp, 0, 0, width, height);
            }
            return bitmap;
        }


        /// <summary>
        /// Works on `ims`, the picture on screen: rotates it, writes a 300×226 thumbnail to the
        /// image cache under the name derived from the download address, and returns the full-size
        /// bytes with the file extension and rotation name; any exception returns null.
        /// </summary>
        public async Task<BitmapToImage> ImageRotate(string url, RotateFlipType rotation)
        {
            try
            {
                Bitmap bmm = await BitmapImage2Bitmap(ims);

                // RotateFlip changes bmm in place, so both the full image and the thumbnail come
                // out rotated.
                bmm.RotateFlip(rotation);

                Bitmap thumb = ResizeBitmap(bmm, 300, 226);

                ImageConverter converter = new ImageConverter();
                byte[] data = (byte[])converter.ConvertTo(bmm, typeof(byte[]));
                byte[] thumbData = (byte[])converter.ConvertTo(thumb, typeof(byte[]));

                bmm = null;
                thumb = null;

                var thumbFileName = ImageCacheHelper.GetNameThumb(DefaultData._instance.URI + "/dl/" +
                    it.type + "/" + it.env_id + "/" + it.reference + "/" + it.file);
                var thumbFile = Path.Combine(DefaultData.Instance.cFolder, WFSettings.Instance.FolderCache,
                    ImageCacheHelper.GetNameThumb(DefaultData._instance.URI + "/dl/" +
                    it.type + "/" + it.env_id + "/" + it.reference + "/" + it.file));

                ImageCacheHelper.SaveFileToCache(thumbData, thumbFileName);

                // The extension is whatever follows the last '.' of the whole URI, so a file name
                // without a dot gives the text after a dot earlier in the address.
                String[] path = ims.UriSource.AbsoluteUri.Split('.');
                var formatImage = path[path.Length - 1];

                BitmapToImage bt = BitmapToImageAr(data, formatImage,
                    rotation.ToString(), ims.UriSource.AbsoluteUri.ToString());

                data = null;
                thumbData = null;
                return bt;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Download finished: hide the loader and collapse the progress label.
        /// </summary>
        private void dwnldComplete(object sender, EventArgs e)
        {
            ShowLoader(0);
            imProgres.Height = 0.0;
        }

        /// <summary>
        /// Progress is a whole percent from 0 to 100; above 98 the loader and label are hidden
        /// early, but the text is still updated.
        /// </summary>
        private void bmi_DownloadProgress(object sender, DownloadProgressEventArgs e)
        {
            ShowLoader(1);
            if (e.Progress > 98)
            {
                ShowLoader(0);
                imProgres.Height = 0.0;
            }
            imProgres.Content = $"{e.Progress}%";
        }

        /// <summary>
        /// 1 shows the loader and resets the progress text to "0%"; any other value hides it.
        /// </summary>
        public void ShowLoader(int x)
        {
            if (x == 1)
            {
                imLoader.Visibility = Visibility.Visible;
                imProgres.Content = "0%";
            }
            else
            {
                imLoader.Visibility = Visibility.Hidden;
            }
            base.Dispatcher.BeginInvoke((Action)delegate
            {
            });
        }

        /// <summary>
        /// Runs the context-menu command for the shown item; Note and MoveTo only reveal their
        /// panels, Result raises an OpenResult event with the envelope id, and Share does nothing.
        /// </summary>
        private void ImageMenuClick(object sender, CaseFlow.CaseButons type)
        {
            switch (type)
            {
                case CaseFlow.CaseButons.Note:
                    NoteFlow.Visibility = Visibility.Visible;
                    break;
                case CaseFlow.CaseButons.MoveTo:
                    MoveToFlow.Visibility = Visibility.Visible;
                    break;
                case CaseFlow.CaseButons.AttachToInv:
                    AttachToInvoice();
                    break;
                case CaseFlow.CaseButons.PostInvoice:
                    PostInvoice();
                    break;
                case CaseFlow.CaseButons.DeletePhoto:
                    DeletePhoto();
                    break;
                case CaseFlow.CaseButons.Result:
                    WFEventManager.Event(this, Events.OpenResult, env.Envelope_id);
                    break;
                case CaseFlow.CaseButons.SendMitchell:
                    SendMitch(false);
                    break;
                case CaseFlow.CaseButons.SendMitchellUpload:
                    SendMitch(true);
                    break;
                case CaseFlow.CaseButons.Share:
                    break;
            }
        }

        private void PostInvoice()
        {
            if (it != null && env != null)
            {
                // Opens a non-modal window to add a part invoice for this file.
                AddPartInvoice addPartInvoice = new AddPartInvoice(env, it.file);
                addPartInvoice.Show();
            }
        }

        private void AttachToInvoice()
        {
            if (it != null && env != null)
            {
                // Prepares a new invoice-picture record for this file, stamped with the current
                // user, company, time and envelope, and lets the user pick an invoice for it in a
                // modal search window.
                SrchInvoiceWindow srchInvoiceWindow = new SrchInvoiceWindow(new InvoicePic
                {
                    date = DateTime.Now,
                    status = 0,
                    user_id = SessionInfo.Instance.user_id,
                    image = it.file,
                    envelope_id = env.Envelope_id,
                    ro_num = env.env_no,
                    id = 0L,
                    company_id = SessionInfo.Instance.company_id
                }, env.Envelope_id);
                srchInvoiceWindow.ShowDialog();
            }
        }

        /// <summary>
        /// After confirmation, deletes on the server, then from DefaultData's store and the local
        /// list, and finally asks the host to go back, since the shown item no longer exists.
        /// </summary>
        public async void DeletePhoto()
        {
            if (WMessageBox.Show("Are you sure want to delete pic " + it.file, showCancel: true) == DialogResult.OK)
            {
                await DataReader.DeleteAddInfo(it);
                DefaultData.Instance.DelAddInfo(it);
                AddInfoItem addInfoItem = addinfo.FirstOrDefault((AddInfoItem i) => i.id == it.id);
                if (addInfoItem != null)
                {
                    addinfo.Remove(addInfoItem);
                }
                imfClick?.Invoke(this, ImageFlowAction.Back, null);
            }
        }

        /// <summary>
        /// Back button: hands control to the host through imfClick.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            imfClick?.Invoke(this, ImageFlowAction.Back, null);
            GC.Collect();
        }

        /// <summary>
        /// Closes the note panel without saving.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            NoteFlow.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Saves the edited note for this image to the server and closes the panel.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            NoteFlow.Visibility = Visibility.Hidden;
            if (it != null)
            {
                DataReader.SetImageNote(it.env_id, it.id, noteTxt.Text);
            }
        }

        /// <summary>
        /// Previous item: clears the preview rotation and inversion, resets angle, steps x back
        /// with wrap-around (x = 0 with 5 items becomes 4), then loads the new item; any error is
        /// ignored.
        /// </summary>
        private void LeftBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A zero-degree transform clears any preview rotation left from the previous item.
                RotateTransform renderTransform = new RotateTransform(0.0, IMG.Width / 2.0, IMG.Height / 2.0);
                IMG.RenderTransform = renderTransform;
                // setCheck and Checked = false return the invert toggle to unchecked so the next
                // image is shown normally.
                if (tg_bnt_Invers.Checked)
                {
                    tg_bnt_Invers.setCheck();
                    tg_bnt_Invers.Checked = false;
                }
                angle = 1080;
                if (x != 0)
                {
                    x--;
                }
                else
                {
                    x = CaseNewFlow.NewOrder.Count - 1;
                }
                it = CaseNewFlow.NewOrder[x];
                SetImage();
                if (it.have_audio)
                {
                    audio_gr.Visibility = Visibility.Visible;
                }
                else
                {
                    audio_gr.Visibility = Visibility.Hidden;
                }
                UpdateLayout();
                GC.Collect();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Next item: same reset as the previous-item handler, stepping x forward and wrapping from
        /// the last index back to 0.
        /// </summary>
        private void RightBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                RotateTransform renderTransform = new RotateTransform(0.0, IMG.Width / 2.0, IMG.Height / 2.0);
                IMG.RenderTransform = renderTransform;
                if (tg_bnt_Invers.Checked)
                {
                    tg_bnt_Invers.setCheck();
                    tg_bnt_Invers.Checked = false;
                }

                angle = 1080;

                if (x != CaseNewFlow.NewOrder.Count - 1)
                {
                    x++;
                }
                else
                {
                    x = 0;
                }
                it = CaseNewFlow.NewOrder[x];
                SetImage();
                if (it.have_audio)
                {
                    audio_gr.Visibility = Visibility.Visible;
                }
                else
                {
                    audio_gr.Visibility = Visibility.Hidden;
                }
                UpdateLayout();
                GC.Collect();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Rebuilds the audio combo for the current item: the clear and each add are queued on the
        /// dispatcher in order, and each entry's Tag holds the URL URI/audio/envelope_id/filename
        /// used by the play handlers; load errors leave the list as cleared.
        /// </summary>
        public async void ReadAudio()
        {
            try
            {
                base.Dispatcher.BeginInvoke((Action)delegate
                {
                    audilList.Items.Clear();
                });
                foreach (AudioItem item in await DataReader.ReadAudioItems(it.id))
                {
                    base.Dispatcher.BeginInvoke((Action)delegate
                    {
                        ComboBoxItem e = new ComboBoxItem
                        {
                            Content = item.filename,
                            Tag = DefaultData.Instance.URI + "/audio/" + item.envelope_id + "/" + item.filename
                        };
                        audilList.Items.Add(e);
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        public event EventHandler MediaEnded;

        /// <summary>
        /// When a clip ends, reopening and stopping it puts playback back at the start and swaps
        /// the pause button for play.
        /// </summary>
        public void MediaEnded1()
        {
            try
            {
                ComboBoxItem comboBoxItem = (ComboBoxItem)audilList.SelectedItem;
                mediaPlayer.Open(new Uri((string)comboBoxItem.Tag));
                mediaPlayer.Stop();
                playA.Visibility = Visibility.Visible;
                pauseA.Visibility = Visibility.Hidden;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Plays the clip selected in the combo from its Tag URL; with nothing selected the cast or
        /// Uri throws and the catch leaves the buttons unchanged.
        /// </summary>
        private void PlayA_Click(object sender, RoutedEventArgs e)
        {
            if (mediaPlayer != null)
            {
                try
                {
                    ComboBoxItem comboBoxItem = (ComboBoxItem)audilList.SelectedItem;
                    mediaPlayer.Open(new Uri((string)comboBoxItem.Tag));
                    mediaPlayer.Play();
                    playA.Visibility = Visibility.Hidden;
                    pauseA.Visibility = Visibility.Visible;
                    // The end handler is added on each successful play.
                    mediaPlayer.MediaEnded += MediaPlayer_MediaEnded;
                }
                catch
                {
                }
            }
        }

        private void MediaPlayer_MediaEnded(object sender, EventArgs e)
        {
            MediaEnded1();
        }

        /// <summary>
        /// Pauses and shows play again; Play continues from the paused position only if the source
        /// is not reopened first.
        /// </summary>
        private void PauseA_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mediaPlayer.Pause();
                playA.Visibility = Visibility.Visible;
                pauseA.Visibility = Visibility.Hidden;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads the newly chosen clip into the player without starting it.
        /// </summary>
        private void audilList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBoxItem comboBoxItem = (ComboBoxItem)audilList.SelectedItem;
                mediaPlayer.Open(new Uri((string)comboBoxItem.Tag));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stops playback and re-enables both buttons even if Stop threw.
        /// </summary>
        private void StopA_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                mediaPlayer.Stop();
                playA.Visibility = Visibility.Visible;
                pauseA.Visibility = Visibility.Hidden;
            }
            catch
            {
            }
            playA.IsEnabled = true;
            pauseA.IsEnabled = true;
        }

        /// <summary>
        /// Closes the move-to panel without changes.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            MoveToFlow.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Moves the attachment: the last checked radio picks the new type code (0, 1, 2, 4 or 5,
        /// and 0 if none is checked), the chosen combo entry supplies reference and prec_id, and
        /// the server update runs in the background without waiting.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            int num = 0;
            if (rPrec.IsChecked.Value)
            {
                num = 0;
            }
            if (rEst.IsChecked.Value)
            {
                num = 1;
            }
            if (rSup.IsChecked.Value)
            {
                num = 2;
            }
            if (rInv.IsChecked.Value)
            {
                num = 4;
            }
            if (rCom.IsChecked.Value)
            {
                num = 5;
            }
            // Nothing is changed unless a target is selected, so an empty combo leaves the item as
            // it was.
            if (combMoveTo.SelectedIndex < 0)
            {
                return;
            }
            it.type = num;
            CombPrecTag combPrecTag = (CombPrecTag)((ComboBoxItem)combMoveTo.Items[combMoveTo.SelectedIndex]).Tag;
            it.reference = combPrecTag.referecne;
            it.prec_id = combPrecTag.prec_id;
            Task.Run(() => DataReader.MoveAttachTo(it));
            MoveToFlow.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Refills the target combo when the category radio changes; the combo codes are 1–5 here,
        /// unlike the type codes used when the move is applied.
        /// </summary>
        private void RPrec_Click(object sender, RoutedEventArgs e)
        {
            int ind = 0;
            if (rPrec.IsChecked.Value)
            {
                ind = 1;
            }
            if (rEst.IsChecked.Value)
            {
                ind = 2;
            }
            if (rSup.IsChecked.Value)
            {
                ind = 3;
            }
            if (rInv.IsChecked.Value)
            {
                ind = 4;
            }
            if (rCom.IsChecked.Value)
            {
                ind = 5;
            }
            SetComboMove(ind);
        }

        /// <summary>
        /// Fills the move-to combo for a category: 1 lists the preconditions, 2 the detail lines,
        /// and 3–6 a single fixed entry whose tag carries only the type code; the first entry is
        /// selected and the combo is disabled when empty.
        /// </summary>
        public void SetComboMove(int ind)
        {
            combMoveTo.Items.Clear();
            combMoveTo.IsEnabled = true;
            switch (ind)
            {
                case 1:
                    foreach (PrecItem item in env.prec_list)
                    {
                        CombPrecTag tag2 = new CombPrecTag(item.idx, 0, item.prec_id);
                        ComboBoxItem newItem2 = new ComboBoxItem
                        {
                            Tag = tag2,
                            Content = item.desc
                        };
                        combMoveTo.Items.Add(newItem2);
                    }
                    break;
                case 2:
                    foreach (DetailItem item2 in env.det_list)
                    {
                        CombPrecTag tag = new CombPrecTag(item2.db_reference, 1);
                        ComboBoxItem newItem = new ComboBoxItem
                        {
                            Tag = tag,
                            Content = item2.line_description
                        };
                        combMoveTo.Items.Add(newItem);
                    }
                    break;
                case 3:
                    {
                        CombPrecTag tag4 = new CombPrecTag(0, 2);
                        ComboBoxItem newItem4 = new ComboBoxItem
                        {
                            Tag = tag4,
                            Content = "supplement"
                        };
                        combMoveTo.Items.Add(newItem4);
                        break;
                    }
                case 4:
                    {
                        CombPrecTag tag3 = new CombPrecTag(0, 4);
                        ComboBoxItem newItem3 = new ComboBoxItem
                        {
                            Tag = tag3,
                            Content = "invoice"
                        };
                        combMoveTo.Items.Add(newItem3);
                        break;
                    }
                case 5:
                    {
                        CombPrecTag tag5 = new CombPrecTag(0, 5);
                        ComboBoxItem newItem5 = new ComboBoxItem
                        {
                            Tag = tag5,
                            Content = "complete"
                        };
                        combMoveTo.Items.Add(newItem5);
                        break;
                    }
                case 6:
                    {
                        CombPrecTag tag6 = new CombPrecTag(0, 6);
                        ComboBoxItem newItem6 = new ComboBoxItem
                        {
                            Tag = tag6,
                            Content = "parts"
                        };
                        combMoveTo.Items.Add(newItem6);
                        break;
                    }
            }
            try
            {
                // Setting index 0 on an empty combo may throw, which the catch absorbs; the count
                // check after it then disables the combo.
                combMoveTo.SelectedIndex = 0;
            }
            catch
            {
            }
            if (combMoveTo.Items.Count == 0)
            {
                combMoveTo.IsEnabled = false;
            }
        }

        /// <summary>
        /// Stores the offset and pointer position at press time; MouseMove scrolls relative to
        /// these.
        /// </summary>
        private void ScrollViewer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            hOff = hScroll.VerticalOffset;
            scrollMousePoint = e.GetPosition(hScroll);
        }

        /// <summary>
        /// Dragging moves content with the pointer: pressed at y=200 with offset 50, moving to
        /// y=150 gives offset 100; Ctrl turns dragging off because Ctrl+wheel is zoom.
        /// </summary>
        private void ScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl) && e.LeftButton == MouseButtonState.Pressed)
            {
                hScroll.ScrollToVerticalOffset(hOff + (scrollMousePoint.Y - e.GetPosition(hScroll).Y));
            }
        }

        /// <summary>
        /// Ctrl+wheel zooms by 0.1 per event (three steps up from 1.0 give 1.3); without Ctrl the
        /// wheel delta scrolls hScroll directly, one unit of delta per pixel.
        /// </summary>
        private void IMG_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            try
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    if (e.Delta > 0)
                    {
                        _zoomValue += 0.1;
                    }
                    else
                    {
                        _zoomValue -= 0.1;
                    }
                    ScaleTransform layoutTransform = new ScaleTransform(_zoomValue, _zoomValue);
                    // A LayoutTransform changes the measured size, so the surrounding scroll
                    // viewer grows its scroll range with the zoom.
                    IMG.LayoutTransform = layoutTransform;
                    e.Handled = true;
                }
                else
                {
                    hScroll.ScrollToVerticalOffset(hScroll.VerticalOffset - (double)e.Delta);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Saves ImageSViwer's offsets and the press position for two-axis dragging of the picture.
        /// </summary>
        private void IMGScrollViewer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            hOffIMG = ImageSViwer.VerticalOffset;
            wOffIMG = ImageSViwer.HorizontalOffset;
            scrollMousePointIMG = e.GetPosition(hScroll);
        }

        /// <summary>
        /// Each offset is its value at press time plus the pointer travel since then, so the
        /// picture follows the drag on both axes.
        /// </summary>
        private void IMGScrollViewer_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                ImageSViwer.ScrollToVerticalOffset(hOffIMG + (scrollMousePointIMG.Y - e.GetPosition(ImageSViwer).Y));
                ImageSViwer.ScrollToHorizontalOffset(wOffIMG + (scrollMousePointIMG.X - e.GetPosition(ImageSViwer).X));
            }
        }

        /// <summary>
        /// Clicking the video restarts it from the beginning.
        /// </summary>
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (Video.Source != null)
                {
                    Video.Position = new TimeSpan(0L);
                    Video.Play();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Packs the rotated bytes, extension, rotation name and source URI into a BitmapToImage.
        /// </summary>
        private BitmapToImage BitmapToImageAr(byte[] data, string format, string rot, string path)
        {
            BitmapToImage bitmapToImage = new BitmapToImage();
            bitmapToImage.data = data;
            bitmapToImage.format = format;
            bitmapToImage.angle = rot;
            bitmapToImage.path = path;
            return bitmapToImage;
        }

        /// <summary>
        /// Saves the GDI+ bitmap as BMP into memory and decodes it as a WPF image; the rewind is
        /// needed because Save leaves the stream at its end, and the stream is left open for the
        /// BitmapImage to read.
        /// </summary>
        public static async Task<BitmapImage> ConvertBitmap2BmImage(System.Drawing.Bitmap src)
        {
            MemoryStream mStream = new MemoryStream();
            src.Save(mStream, ImageFormat.Bmp);

            BitmapImage data = new BitmapImage();

            data.BeginInit();
            mStream.Seek(0, SeekOrigin.Begin);
            data.StreamSource = mStream;
            data.EndInit();
            
            return data;
        }

        /// <summary>
        /// Rotate left preview: takes 90 from angle and turns IMG about its centre; pixels are not
        /// changed until Save.
        /// </summary>
        private void Image_MouseDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                IMG.Visibility = Visibility.Visible;
                angle -= 90;
                RotateTransform renderTransform = new RotateTransform(angle, IMG.RenderSize.Width / 2.0, IMG.RenderSize.Height / 2.0);
                IMG.RenderTransform = renderTransform;
            }
            catch (Exception ex)
            {
                WMessageBox.Show("Image rotating error Error \r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Rotate right preview: adds 90 to angle; one click from 1080 gives 1170, and 1170 % 360 =
        /// 90 becomes Rotate90FlipNone on Save.
        /// </summary>
        private void Image_MouseDown_2(object sender, MouseButtonEventArgs e)
        {
            try
            {
                IMG.Visibility = Visibility.Visible;
                angle += 90;
                RotateTransform renderTransform = new RotateTransform(angle, IMG.RenderSize.Width / 2.0, IMG.RenderSize.Height / 2.0);
                IMG.RenderTransform = renderTransform;
            }
            catch (Exception ex)
            {
                WMessageBox.Show("Image rotating error Error \r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Turns the preview angle into a clockwise RotateFlipType (one left turn: 990 % 360 = 270,
        /// giving Rotate270FlipNone), rotates and sends the image, then resets angle; a null result
        /// from ImageRotate makes bt.data throw, which the catch reports.
        /// </summary>
        private async void SaveBtn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RotateFlipType rfType = RotateFlipType.RotateNoneFlipNone;
                if (angle % 360 == 90)
                {
                    rfType = RotateFlipType.Rotate90FlipNone;
                }
                if (angle % 360 == 180)
                {
                    rfType = RotateFlipType.Rotate180FlipNone;
                }
                if (angle % 360 == 270)
                {
                    rfType = RotateFlipType.Rotate270FlipNone;
                }
                if (angle % 360 == 0)
                {
                    rfType = RotateFlipType.RotateNoneFlipNone;
                }

                string url = DefaultData._instance.URI + "/dl/" + it.type + "/" + it.env_id +
                    "/" + it.reference + "/" + it.file;
                BitmapToImage bt =
                    await ImageRotate(url, rfType);
                DataReader.SendRotateImage(it, bt.data, it.file, bt.format);
                angle = 1080;
            }
            catch (Exception ex)
            {
                WMessageBox.Show("Image save error Error \r\n" + ex.Message);
            }
        }

        /// <summary>
        /// Inverts colour channels in place, keeping alpha: (10, 200, 30) becomes (245, 55, 225);
        /// the returned bitmap is the same object that was passed in.
        /// </summary>
        public async Task<Bitmap> Invert(Bitmap bitmap)
        {
            int w = bitmap.Width - 1, h = bitmap.Height - 1;
            for(int x1 = 0; x1 <= w; x1++)
            {
                for(int y1 = 0; y1 <= h; y1++)
                {
                    System.Drawing.Color pixel = bitmap.GetPixel(x1, y1);
                    var color = System.Drawing.Color.FromArgb(pixel.A, 255 - pixel.R, 255 - pixel.G, 255 - pixel.B);
                    bitmap.SetPixel(x1, y1, color);
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Unchecked restores the original `ims`; checked converts `ims` to GDI+, inverts it on a
        /// worker thread and builds and shows the result on the UI thread.
        /// </summary>
        private async void tg_bnt_Invers_MouseDown(object sender, MouseButtonEventArgs e)
        {
            SetLoader(1);
            if (!tg_bnt_Invers.Checked)
            {
                try
                {
                    // Setting null first makes the image element take the source again even when
                    // it is the same object.
                    IMG.Source = null;
                    IMG.Source = ims;
                }
                catch (Exception)
                {
                }
            }
            else
            {
                try
                {
                    Bitmap mt = await BitmapImage2Bitmap(ims);
                    await Task.Run(async () =>
                    {
                        Bitmap InvBit = await Invert(mt);

                        // The WPF image is created inside the dispatcher call so that it belongs
                        // to the UI thread that displays it.
                        await Dispatcher.BeginInvoke(new Action(async () =>
                        {
                            BitmapImage InvBitBit = await ConvertBitmap2BmImage(InvBit);
                            IMG.Source = null;
                            IMG.Source = InvBitBit;
                        }));
                    });
                }
                catch (Exception)
                {
                    SetLoader(0);
                    IMG.Source = ims;
                }
            }



            SetLoader(0);
        }

        /// <summary>
        /// 1 puts a fresh Loader control in the Loader panel and any other value empties it; the
        /// helper thread only queues the change, so Join returns before the change is applied.
        /// </summary>
        public void SetLoader(int x)
        {
            if (x == 1)
            {
                Thread thread = new Thread((ThreadStart)delegate
                {
                    base.Dispatcher.BeginInvoke((Action)delegate
                    {
                        Loader.Children.Clear();
                        IxroVio.Forms.Controls.Loader element = new IxroVio.Forms.Controls.Loader();
                        Loader.Children.Add(element);
                    });
                });
                thread.Start();
                thread.Join();
            }
            else
            {
                Thread thread2 = new Thread((ThreadStart)delegate
                {
                    base.Dispatcher.BeginInvoke((Action)delegate
                    {
                        Loader.Children.Clear();
                    });
                });
                thread2.Start();
                thread2.Join();
            }
        }

        /// <summary>
        /// Exports what IMG currently shows, including any inversion, as a JPEG; the preview
        /// rotation is a RenderTransform and is not part of the saved pixels.
        /// </summary>
        private void mnuItem1_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog
                {
                    Filter = "JPG Files (*.jpg)|*.jpg",
                    FileName = it.file
                };
                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    JpegBitmapEncoder jpegBitmapEncoder = new JpegBitmapEncoder();
                    jpegBitmapEncoder.Frames.Add(BitmapFrame.Create(IMG.Source as BitmapSource));
                    using (FileStream stream = new FileStream(saveFileDialog.FileName, FileMode.Create))
                    {
                        jpegBitmapEncoder.Save(stream);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Signature of imfClick: the sender, the requested action, and an optional payload (null
        /// for Back).
        /// </summary>
        public delegate void ImFlowButtonClick(object sender, ImageFlowAction data, object obj);
    }
}
