/*
 * Handles several panels of a case screen. It gathers checked part rows into a list that is cached
 * on the server and shown as a QR code, and it resets filters and reloads case data. It sorts
 * invoice rows when header labels are clicked, uploads chosen files as document entries, redraws
 * image galleries when an upload notification arrives, and filters part rows and image pads.
 * Fields such as whs, dateBool, noBool, totalBool, AddFileName, k, add_info and env carry state
 * between handlers. The sort methods fill and order whs, and AddInvList then rebuilds InvList from
 * it on the UI thread.
 */
using AutoUpdaterDotNET;
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.Items;
using IxroVio.Helpers;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace IxroVio.Forms.CaseControls
{
  /// <summary>
  /// Interaction logic for CaseNewFlow.xaml
  /// </summary>
  public partial class CaseNewFlow : ContentControl
  {


    #region Transmit
    /// <summary>
    /// Walks every CaseFlowPartRow in PartEstList and every PartInvToolItem inside its InvList,
    /// turning each checked item into a TMPart. The list is stored through
    /// DataReader.SetTransferPartsToCache, and the returned guid is wrapped in a small JSON object
    /// and shown as a QR code in a dialog. Because the method is async void, every exception is
    /// caught here and reported as a message instead of reaching the caller.
    /// </summary>
    private async void SetTransmitPartQrCode()
    {
      try
      {
        List<TMPart> tMParts = new List<TMPart>();

        foreach (var el in PartEstList.Children)
        {
          if (el is CaseFlowPartRow)
          {
            CaseFlowPartRow crt = (CaseFlowPartRow)el;
            foreach (var el2 in crt.InvList.Children)
            {
              if (el2 is PartInvToolItem)
              {
                var gr = (PartInvToolItem)el2;
                // IsChecked is a nullable bool, so both the indeterminate (null) state and false
                // skip the item.
                if (gr.CheckRow.IsChecked != null)
                {
                  if (gr.CheckRow.IsChecked == true)
                  {

                    // Items backed by a warehouse material record take OEM, invoice number and
                    // invoice id from its string data, using "" whenever GetStringData returns
                    // false. Quantity is fixed at "1" and source is "1".
                    if (gr.whpart != null)
                    {
                      tMParts.Add(new TMPart()
                      {
                        dbRef = gr.whpart.reference.ToString(),
                        db_ref = gr.whpart.reference.ToString(),
                        description = gr.whpart.description.ToString(),
                        oem = gr.whpart.GetStringData(WHMaterialItemVars.OEM_NUM, out var OemNum) ? OemNum : "",
                        inv = gr.whpart.GetStringData(WHMaterialItemVars.INVOICE_NUM, out var InvNum) ? InvNum : "",
                        invId = gr.whpart.GetStringData(WHMaterialItemVars.INVOICE_ID, out var InvId) ? InvId : "",
                        inv_id = gr.whpart.GetStringData(WHMaterialItemVars.INVOICE_ID, out var Invid) ? Invid : "",
                        measureType = "1",
                        measure_type = "1",
                        qty = "1",
                        source = "1"
                      });
                    }
                    else
                    {
                      // Otherwise the values come from the row's item, quantity is copied from it,
                      // and source is "0", so the two origins stay distinguishable. The camelCase
                      // and snake_case field pairs receive identical values in both branches.
                      tMParts.Add(new TMPart()
                      {
                        dbRef = gr.item.db_ref.ToString(),
                        db_ref = gr.item.db_ref.ToString(),
                        description = gr.item.description.ToString(),
                        oem = gr.item.oem_number.ToString(),
                        inv = gr.item.inv_no.ToString(),
                        invId = gr.item.invoice_id.ToString(),
                        inv_id = gr.item.invoice_id.ToString(),
                        measureType = "1",
                        measure_type = "1",
                        qty = gr.item.qty.ToString(),
                        source = "0"
                      });
                    }
                  }

                }


              }
            }
          }
        }



        // Nothing is sent when no item is checked. SetLoader(0) after this block runs on both
        // paths.
        if (tMParts.Count > 0)
        {
          SetLoader(1);
          string guid = await DataReader.SetTransferPartsToCache(SessionInfo.Instance.user_id, env.Envelope_id, env.env_no, tMParts);
          // A null or empty guid from the cache call counts as a failed save.
          if (string.IsNullOrEmpty(guid))
          {
            WMessageBox.Show("Error saving list");
          }
          else
          {
            // The QR payload is a JSON object holding only the guid; for a guid abc the text is
            // {"guid":"abc"}.
            CustomerFileViewWindow will = new CustomerFileViewWindow(QRHelper.GetQRCode("{\"guid\":\"" + guid + "\"}"));
            will.ShowDialog();
          }

        }
        else
        {
          WMessageBox.Show("Parts not selected");
        }
        SetLoader(0);
      }
      catch (Exception)
      {
        // Resetting here keeps SetLoader(1) paired with SetLoader(0) even when the send throws.
        SetLoader(0);
        WMessageBox.Show("Error saving list");
      }
    }

    private void TransmittParts_Click(object sender, RoutedEventArgs e)
    {
      // Fire-and-forget call; the async method reports its own errors.
      SetTransmitPartQrCode();
    }

    #endregion

    #region Information

    /// <summary>
    /// Clears the table and returns the text, assignment, operation and labor filters to their
    /// first entries. It then reloads with ReWrData followed by RefreshDet, awaiting each in turn.
    /// </summary>
    private async void RefreshBtn_Click(object sender, RoutedEventArgs e)
    {
      SetLoader(1);
      STackTAble.Children.Clear();
      Filter.Text = "";
      AssgnFilter.SelectedIndex = 0;
      // Only set when the combo box has items, so an empty list keeps no selection.
      if (OperFilter.Items.Count > 0)
      {
        OperFilter.SelectedIndex = 0;
      }
      if (LaborFilter.Items.Count > 0)
      {
        LaborFilter.SelectedIndex = 0;
      }
      await ReWrData();
      await RefreshDet();

      SetLoader(0);
    }
    /// <summary>
    /// Performs the same reset and reload as RefreshBtn_Click, then also reloads the parts list
    /// after the details.
    /// </summary>
    private async void RefreshPartBtn_Click(object sender, RoutedEventArgs e)
    {
      SetLoader(1);
      STackTAble.Children.Clear();
      Filter.Text = "";
      AssgnFilter.SelectedIndex = 0;
      if (OperFilter.Items.Count > 0)
      {
        OperFilter.SelectedIndex = 0;
      }
      if (LaborFilter.Items.Count > 0)
      {
        LaborFilter.SelectedIndex = 0;
      }
      await ReWrData();
      await RefreshDet();
      await RefreshParts();
      SetLoader(0);
    }
    private async void RefreshOrderBtn_Click(object sender, RoutedEventArgs e)
    {
      SetLoader(1);

      SetLoader(0);
    }

    /// <summary>
    /// LoadInvoces is called synchronously between the loader calls.
    /// </summary>
    private void RefreshInv1Btn_Click(object sender, RoutedEventArgs e)
    {
      SetLoader(1);
      LoadInvoces();
      SetLoader(0);
    }

    /// <summary>
    /// Stores the envelope id in CaseDetailWindow.upd_id before raising UpdCaseDet, so handlers of
    /// that event can read which case to refresh. The event, Dispose and GC.Collect are queued on
    /// the dispatcher, so they run after this handler has returned and called SetLoader(0).
    /// </summary>
    private void UpdtCd_MouseDown(object sender, RoutedEventArgs e)
    {
      SetLoader(1);
      CaseDetailWindow.upd_id = env.Envelope_id;
      Dispatcher.BeginInvoke(new Action(() =>
      {
        WFEventManager.Event(null, Events.UpdCaseDet);
        Dispose();
        GC.Collect();
      }));
      SetLoader(0);
    }



    /// <summary>
    /// Rebuilds InvList in the order held by whs, queued on the dispatcher. The rows are the same
    /// controls that were in the panel, re-added in sorted order.
    /// </summary>
    private void AddInvList()
    {
      Dispatcher.BeginInvoke(new Action(() =>
      {
        InvList.Children.Clear();
        foreach (WHInvoiceRow crt in whs)
        {
          InvList.Children.Remove(crt);
          InvList.Children.Add(crt);
        }
      }));

    }

    /// <summary>
    /// Returns false as soon as any row lacks a Date.Tag key; an empty list returns true. Sorting
    /// runs only when every row has a key.
    /// </summary>
    private bool ChkTagDate(List<WHInvoiceRow> lab)
    {
      foreach (WHInvoiceRow l in lab)
      {
        if (l.Date.Tag == null)
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Same check as ChkTagDate, applied to the Total.Tag keys.
    /// </summary>
    private bool ChkTagTotal(List<WHInvoiceRow> lab)
    {
      foreach (WHInvoiceRow l in lab)
      {
        if (l.Total.Tag == null)
        {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// The flag f selects the direction. When false, whs is rebuilt from the current InvList rows,
    /// a date key is written into each row's Date.Tag, and the rows are sorted ascending. When
    /// true, the existing whs is re-sorted descending. Each call flips dateBool, so successive
    /// clicks alternate.
    /// </summary>
    private void DateSort(bool f)
    {



      if (!f)
      {
        whs.Clear();
        // The flag is set before the keys are built, so the next click takes the descending branch
        // even if parsing below throws.
        dateBool = true;
        foreach (var c in InvList.Children)
        {
          if (c is WHInvoiceRow)
          {
            whs.Add((WHInvoiceRow)c);
          }
        }



        foreach (var elem in whs)
        {


          string t = elem.Date.Content.ToString();
          // The label is split on dots and the first two parts are swapped, so a.b.c becomes
          // b.a.c. Convert.ToDateTime below parses that key under the current culture. A label
          // with fewer than two dots throws IndexOutOfRangeException, which the click handler
          // swallows.
          string[] arr = t.Split('.');


          string newdt = arr[1] + "." + arr[0] + "." + arr[2];
          elem.Date.Tag = newdt;


        }

        if (ChkTagDate(whs))
        {
          // An unparsable key throws from Convert.ToDateTime; the exception reaches
          // lb_total1_MouseDown, AddInvList is then skipped, and the panel keeps its order.
          whs = whs.OrderBy(x => Convert.ToDateTime(x.Date.Tag.ToString())).ToList();
        }

      }
      else
      {
        // The descending branch reuses the rows and keys from the previous ascending click instead
        // of re-reading InvList.
        if (ChkTagDate(whs))
        {
          whs = whs.OrderByDescending(x => Convert.ToDateTime(x.Date.Tag.ToString())).ToList();
        }

        dateBool = false;
      }


    }

    /// <summary>
    /// Uses the same toggle scheme as DateSort, keyed on the invoice number label text. The
    /// comparison is by string, so "10" sorts before "9".
    /// </summary>
    private void NoSort(bool f)
    {

      if (!f)
      {

        noBool = true;
        whs.Clear();
        foreach (var c in InvList.Children)
        {
          if (c is WHInvoiceRow)
          {
            whs.Add((WHInvoiceRow)c);
          }
        }


        whs = whs.OrderBy(x => x.InvNo.Content.ToString()).ToList();

      }
      else
      {
        whs = whs.OrderByDescending(x => x.InvNo.Content.ToString()).ToList();
        noBool = false;
      }
    }

    private void TotalSort(bool f)
    {




      if (!f)
      {
        whs.Clear();
        totalBool = true;
        foreach (var c in InvList.Children)
        {
          if (c is WHInvoiceRow)
          {
            whs.Add((WHInvoiceRow)c);
          }
        }


        foreach (var elem in whs)
        {
          var t = elem.Total.Content.ToString();
          if (elem.Total.Content.ToString().Contains("Total: "))
          {
            // Seven is the length of "Total: ", so "Total: 125.50" yields the key "125.50".
            var totStr = t.Substring(7, t.Count() - 7);
            elem.Total.Tag = totStr;
          }
          else
          {
            var totStr = t;
            elem.Total.Tag = totStr;
          }
        }
        if (ChkTagTotal(whs))
        {
          whs = whs.OrderBy(x => Convert.ToDouble(x.Total.Tag.ToString())).ToList();
        }

      }
      else
      {
        if (ChkTagTotal(whs))
        {
          whs = whs.OrderByDescending(x => Convert.ToDouble(x.Total.Tag.ToString())).ToList();
        }

        totalBool = false;
      }
    }

    /// <summary>
    /// Header labels carry their column number in Tag: 1 is date, 2 is invoice number and 3 is
    /// total. A non-numeric tag leaves i at 0, and nothing happens. Each case passes the current
    /// toggle flag, so repeated clicks alternate direction, and then the panel is rebuilt.
    /// Exceptions from key parsing are swallowed here.
    /// </summary>
    private void lb_total1_MouseDown(object sender, MouseButtonEventArgs e)
    {
      try
      {
        int i;
        int.TryParse(((Label)sender).Tag.ToString(), out i);
        switch (i)
        {
          case 1:
            DateSort(dateBool);
            AddInvList();
            break;
          case 2:
            NoSort(noBool);
            AddInvList();
            break;
          case 3:
            TotalSort(totalBool);
            AddInvList();
            break;
        }
      }
      catch (Exception)
      {

      }

    }
    #endregion

    #region Document

    /// <summary>
    /// Hides the upload panel and discards the pending file list.
    /// </summary>
    private void Button_Click_3(object sender, RoutedEventArgs e)
    {
      MoveToFlow.Visibility = Visibility.Hidden;
      AddFileName.Clear();
    }

    /// <summary>
    /// Uploads a pending file as an AddInfoItem. The category comes from the radio buttons, checked
    /// in order, so the last checked one wins and type stays 0 when none is checked. The codes
    /// rPrec 0, rEst 1, rSup 2, rInv 4, rCom 5, rPar 6 and rCust 15 match AutoSetPRec.
    /// </summary>
    private async void Button_Click_4(object sender, RoutedEventArgs e)
    {


      try
      {
        int itemiD = 0;
        if (rPrec.IsChecked.Value == true)
        {
          itemiD = 0;
        }
        if (rEst.IsChecked.Value == true)
        {
          itemiD = 1;
        }
        if (rSup.IsChecked.Value == true)
        {
          itemiD = 2;
        }
        if (rInv.IsChecked.Value == true)
        {
          itemiD = 4;
        }
        if (rCom.IsChecked.Value == true)
        {
          itemiD = 5;
        }
        if (rPar.IsChecked.Value == true)
        {
          itemiD = 6;
        }
        if (rCust.IsChecked.Value == true)
        {
          itemiD = 15;
        }

        AddInfoItem it = new AddInfoItem();

        // With more than two entries in AddFileName, each click uploads entry k, previews entry
        // k+1 and advances k, and the panel closes after the last entry. Otherwise the entry at
        // index 1 is uploaded and the panel closes.
        if (AddFileName.Count > 2)
        {
          if (k < AddFileName.Count)
          {
            if (k < AddFileName.Count - 1)
            {
              img.Source = ImageCacheHelper.GetImageSrcFromPath(AddFileName[k + 1], 150);
              imgName.Content = AddFileName[k].Split('\\')[AddFileName[k].Split('\\').Count() - 1];
            }

            it.type = itemiD;
            it.note = String.IsNullOrEmpty(addPicComm.Text) ? "" : addPicComm.Text;
            it.env_id = env.Envelope_id;

            // The target comes from combMoveTo, whose Tag is the CombPrecTag built by
            // SetComboMove. With no selection the index is -1, which throws into the catch below.
            var it2 = (CombPrecTag)((ComboBoxItem)combMoveTo.Items[combMoveTo.SelectedIndex]).Tag;
            it.reference = it2.referecne;
            it.prec_id = it2.prec_id;


            byte[] fileBytes = File.ReadAllBytes(AddFileName[k]);
            FileInfo finf = new FileInfo(AddFileName[k]);
            // The upload name is envelope id, reference and a millisecond timestamp plus the
            // original extension. For envelope 42, reference 7 and a .jpg file it becomes
            // "42-7-<timestamp>.jpg", and customer files (type 15) get an "image-" prefix.
            string fileName = $"{env.Envelope_id}-{it.reference}-{DateTime.Now.ToString("yyyyMMdd_HHmmssfff")}{finf.Extension}";
            if (itemiD == 15)
            {
              fileName = "image-" + fileName;
            }
            it.file = fileName;
            it.user_id = SessionInfo.Instance.user_id;

            // SendPicToDC runs on a thread-pool thread so the UI stays responsive. A false result
            // becomes an exception so the single catch reports it.
            if (!await Task.Run(() => DataReader.SendPicToDC(it, fileName, fileBytes)))
              throw new Exception("The file was not uploaded");
            // This check runs before k is incremented, so the panel closes on the upload of the
            // final entry.
            if (k == AddFileName.Count - 1)
            {
              MoveToFlow.Visibility = Visibility.Hidden;
              AddFileName.Clear();
            }
            k++;

          }
          else
          {
            MoveToFlow.Visibility = Visibility.Hidden;
            AddFileName.Clear();
          }

        }
        else
        {

          // Single-file path: the name shown is the text after the last backslash of entry 1.
          imgName.Content = AddFileName[1].Split('\\')[AddFileName[1].Split('\\').Count() - 1];


          it.type = itemiD;
          it.note = String.IsNullOrEmpty(addPicComm.Text) ? "" : addPicComm.Text;
          it.env_id = env.Envelope_id;
          var it2 = (CombPrecTag)((ComboBoxItem)combMoveTo.Items[combMoveTo.SelectedIndex]).Tag;
          it.reference = it2.referecne;
          it.prec_id = it2.prec_id;
          byte[] img = File.ReadAllBytes(AddFileName[1]);

          FileInfo finf = new FileInfo(AddFileName[1]);
          string fileName = $"{env.Envelope_id}-{it.reference}-{DateTime.Now.ToString("yyyyMMdd_HHmmssfff")}{finf.Extension}";
          if (itemiD == 15)
          {
            fileName = "image-" + fileName;
          }
          it.file = fileName;
          it.user_id = SessionInfo.Instance.user_id;
          if (!await Task.Run(() => DataReader.SendPicToDC(it, fileName, img)))
            throw new Exception("The file was not uploaded");
          MoveToFlow.Visibility = Visibility.Hidden;
          AddFileName.Clear();

        }


      }
      catch
        (Exception ex)
      {
        // Any failure shows one generic message and leaves the panel open, with AddFileName and k
        // as they were, so the user can retry.
        WMessageBox.Show("Error uploading file");
      }


    }

    /// <summary>
    /// Applies an upload notification only when the data is a JToken whose envelope_id is positive
    /// and equals the current envelope. The addinfo JSON is mapped to an AddInfoItem, appended to
    /// add_info, NewOrder is recomputed with GetOrder, and the galleries are redrawn. It returns
    /// true even when the notification is ignored, and false only on an exception.
    /// </summary>
    private async Task<bool> ImageUploaded(object data)
    {
      try
      {

        var ret = new AddData();

        if (data is JToken)
        {
          var jdata = (JToken)data;
          var envID = JSONHelper.GetLong(jdata["envelope_id"]);
          if (envID > 0 && envID == env.Envelope_id)
          {
            var jAdddata = Newtonsoft.Json.JsonConvert.DeserializeObject<UploadImageData.Addinfo>(jdata["addinfo"].ToString());
            AddInfoItem addInfoItem = new AddInfoItem()
            {
              id = jAdddata.Id,
              type = jAdddata.InfoType,
              note = jAdddata.Note,
              reference = jAdddata.Reference,
              updated = jAdddata.Updated,
              prec_id = jAdddata.prec_id,
              user_id = jAdddata.UserId,
              file = jAdddata.FileName,
              env_id = jAdddata.EnvelopeId
            };
            string imgUri = DefaultData._instance.URI + "/dl/" + addInfoItem.type.ToString() + "/" + addInfoItem.env_id.ToString() + "/" + addInfoItem.reference.ToString() + "/" + addInfoItem.file;

            add_info.Add(addInfoItem);
            NewOrder = GetOrder();
            // DrawImage is started from the thread pool and marshals its drawing onto the
            // dispatcher itself.
            await Task.Run(async () =>
            {
              await DrawImage();
            });
          }
        }
        return true;
      }
      catch
      {
        return false;
      }
    }
    /// <summary>
    /// Chooses the gallery to redraw from upperline. 2 draws preconditions, 4 calls DrawAddInfo(4),
    /// 8 calls DrawAddInfo(1), 6 calls DrawAddInfo(6) and 3 calls DrawAddInfo(2); any other value
    /// draws nothing. Each queued Action is an async lambda, so the awaited operation completes
    /// when the lambda reaches its first incomplete await, not when drawing ends.
    /// </summary>
    public async Task DrawImage()
    {
      switch (upperline)
      {
        case 2:
          await Dispatcher.BeginInvoke(new Action(async () =>
          {
            await DrawPrecondition();
          }));

          break;
        case 4:
          await Dispatcher.BeginInvoke(new Action(async () =>
          {
            await DrawAddInfo(4);
          }));

          break;
        case 8:
          await Dispatcher.BeginInvoke(new Action(async () =>
          {
            await DrawAddInfo(1);
          }));

          break;
        case 6:
          await Dispatcher.BeginInvoke(new Action(async () =>
          {
            await DrawAddInfo(6);
          }));

          break;
        case 3:
          await Dispatcher.BeginInvoke(new Action(async () =>
          {
            await DrawAddInfo(2);
          }));

          break;

      }

    }
    /// <summary>
    /// Loads the item's image through ImageCacheHelper.LoadOneImage, then appends the item to
    /// add_info and recomputes NewOrder. It returns false on any exception; a failure before the
    /// Add leaves add_info unchanged.
    /// </summary>
    public async Task<bool> GetToCacheFile(AddInfoItem addInfoItem, BitmapImage bmi)
    {
      try
      {
        var encoderJpg = new JpegBitmapEncoder();
        encoderJpg.Frames.Add(BitmapFrame.Create((BitmapSource)bmi));

        var gmap = await ImageFlow.BitmapImage2Bitmap(bmi);

        System.Drawing.ImageConverter converter = new System.Drawing.ImageConverter();
        byte[] bytes = (byte[])converter.ConvertTo(gmap, typeof(byte[]));
        await ImageCacheHelper.LoadOneImage(env, addInfoItem);
        add_info.Add(addInfoItem);
        NewOrder = GetOrder();
        return true;
      }
      catch (Exception ex)
      {
        return false;
      }

    }
    /// <summary>
    /// Checks the radio button for an item type code and fills the target combo. Type codes 0, 1,
    /// 2, 4, 5, 6 and 15 map to SetComboMove indices 1 through 6 and 15, and other codes change
    /// nothing.
    /// </summary>
    private void AutoSetPRec(int x)
    {
      switch (x)
      {
        case 0: { rPrec.IsChecked = true; SetComboMove(1); } break;
        case 1: { rEst.IsChecked = true; SetComboMove(2); } break;
        case 2: { rSup.IsChecked = true; SetComboMove(3); } break;
        case 4: { rInv.IsChecked = true; SetComboMove(4); } break;
        case 5: { rCom.IsChecked = true; SetComboMove(5); } break;
        case 6: { rPar.IsChecked = true; SetComboMove(6); } break;
        case 15: { rCust.IsChecked = true; SetComboMove(15); } break;
      }
    }

    /// <summary>
    /// Here the indices are 1 to 6 and 15, not the type codes used by Button_Click_4. When no
    /// button is checked, ind stays 0, which SetComboMove leaves as an empty, disabled list.
    /// </summary>
    private void RPrec_Click(object sender, RoutedEventArgs e)
    {
      int ind = 0;
      if (rPrec.IsChecked.Value == true)
      {
        ind = 1;
      }
      if (rEst.IsChecked.Value == true)
      {
        ind = 2;
      }
      if (rSup.IsChecked.Value == true)
      {
        ind = 3;
      }
      if (rInv.IsChecked.Value == true)
      {
        ind = 4;
      }
      if (rCom.IsChecked.Value == true)
      {
        ind = 5;
      }
      if (rPar.IsChecked.Value == true)
      {
        ind = 6;
      }
      if (rCust.IsChecked.Value == true)
      {
        ind = 15;
      }
      SetComboMove(ind);
    }

    /// <summary>
    /// Rebuilds the upload targets. Index 1 adds one entry per precondition, tagged with its idx
    /// and prec_id, and index 2 adds one entry per detail line, tagged with its db_reference. The
    /// other known indices add a single fixed entry with reference 0 and the type code, and unknown
    /// indices add nothing.
    /// </summary>
    public void SetComboMove(int ind)
    {
      combMoveTo.Items.Clear();
      combMoveTo.IsEnabled = true;
      switch (ind)
      {
        case 1:
          {
            foreach (PrecItem prItem in env.prec_list)
            {
              CombPrecTag toCombPrec = new CombPrecTag(prItem.idx, 0, prItem.prec_id);

              combMoveTo.Items.Add(new ComboBoxItem()
              {
                Tag = toCombPrec,
                Content = prItem.desc
              });
            }

            break;
          }
        case 2:
          {
            foreach (DetailItem detItem in env.det_list)
            {
              CombPrecTag toCombPrec = new CombPrecTag(detItem.db_reference, 1);

              combMoveTo.Items.Add(new ComboBoxItem()
              {
                Tag = toCombPrec,
                Content = detItem.line_description
              });
            }

            break;
          }
        case 3:
          {
            CombPrecTag toCombPrec = new CombPrecTag(0, 2);

            combMoveTo.Items.Add(new ComboBoxItem()
            {
              Tag = toCombPrec,
              Content = "supplement"
            });
            break;
          }
        case 4:
          {
            CombPrecTag toCombPrec = new CombPrecTag(0, 4);

            combMoveTo.Items.Add(new ComboBoxItem()
            {
              Tag = toCombPrec,
              Content = "invoice"
            });

            break;
          }
        case 5:
          {
            CombPrecTag toCombPrec = new CombPrecTag(0, 5);

            combMoveTo.Items.Add(new ComboBoxItem()
            {
              Tag = toCombPrec,
              Content = "complete"
            });

            break;
          }
        case 6:
          {
            CombPrecTag toCombPrec = new CombPrecTag(0, 6);

            combMoveTo.Items.Add(new ComboBoxItem()
            {
              Tag = toCombPrec,
              Content = "parts"
            });

            break;
          }
        case 15:
          {
            CombPrecTag toCombPrec = new CombPrecTag(0, 15);

            combMoveTo.Items.Add(new ComboBoxItem()
            {
              Tag = toCombPrec,
              Content = "customer file"
            });

            break;
          }
      }
      // Selects the first target; the try block absorbs any failure when the list is empty.
      try { combMoveTo.SelectedIndex = 0; } catch { }

      if (combMoveTo.Items.Count == 0)
      {
        combMoveTo.IsEnabled = false;
      }
    }

    #endregion

    #region FilterTab

    /// <summary>
    /// Stores the custom-hours filter index in fCSTMHRS and reapplies SortFilter with the current
    /// text and fUid.
    /// </summary>
    private void CstmHrsFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      fCSTMHRS = CstmHrsFilter.SelectedIndex;
      SortFilter(Filter.Text, fUid);
    }



    /// <summary>
    /// Empty text makes every WrapPanel and Label in temp_grid visible. Otherwise a panel stays
    /// visible when any ImagePad label contains the text, compared through ToUpper, so "door"
    /// matches "Front Door". Labels are matched by their Tag, and labels without a Tag keep their
    /// visibility.
    /// </summary>
    private void srchText_TextChanged(object sender, TextChangedEventArgs e)
    {
      if (srchText.Text == "")
      {
        hdLabel.Content = "Start typing for search";
        foreach (var el in temp_grid.Children)
        {
          if (el is WrapPanel)
          {
            WrapPanel wrl = (WrapPanel)el;
            foreach (var el2 in wrl.Children)
            {
              wrl.Visibility = Visibility.Visible;
            }
          }
          if (el is Label)
          {
            ((Label)el).Visibility = Visibility.Visible;
          }
        }
      }
      else
      {
        hdLabel.Content = "";
        foreach (var el in temp_grid.Children)
        {

          if (el is WrapPanel)
          {
            WrapPanel wrl = (WrapPanel)el;
            foreach (var el2 in wrl.Children)
            {
              if (el2 is ImagePad)
              {
                // Breaking on the first match keeps the panel visible; a later non-matching pad in
                // the same panel would otherwise collapse it again.
                if (((ImagePad)el2).Lbl.Content.ToString().ToUpper().Contains(srchText.Text.ToUpper()))
                {
                  wrl.Visibility = Visibility.Visible;
                  break;
                }
                else
                {
                  wrl.Visibility = Visibility.Collapsed;
                }
              }
            }
          }
          if (el is Label)
          {
            var lab = (Label)el;

            if (lab.Tag != null)
            {
              if (lab.Tag.ToString().ToUpper().Contains(srchText.Text.ToUpper()))
              {
                lab.Visibility = Visibility.Visible;
              }
              else
              {
                lab.Visibility = Visibility.Collapsed;
              }
            }
          }


        }
      }

    }

    /// <summary>
    /// Index 0 shows every part row, 1 shows rows with a positive recQty, and 2 shows the rest. The
    /// guards cover calls made before PartEstList exists or while the selection is cleared.
    /// </summary>
    private void PartsRecFilter_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (PartEstList == null) { return; }
      if (PartsRecFilter.SelectedItem == null) { return; }
      foreach (var el in PartEstList.Children)
      {
        if (el is CaseFlowPartRow)
        {

          CaseFlowPartRow crt = (CaseFlowPartRow)el;

          switch (PartsRecFilter.SelectedIndex)
          {
            case 0:
              {
                crt.Visibility = Visibility.Visible;
                break;
              }
            case 1:
              {
                if (crt.recQty > 0)
                {
                  crt.Visibility = Visibility.Visible;
                }
                else
                {
                  crt.Visibility = Visibility.Collapsed;
                }

                break;
              }
            case 2:
              {
                if (crt.recQty > 0)
                {
                  crt.Visibility = Visibility.Collapsed;
                }
                else
                {
                  crt.Visibility = Visibility.Visible;
                }

                break;
              }
          }



        }
      }
    }
    #endregion


    /// <summary>
    /// Hides the EstGal marker on every ImagePad, in every WrapPanel of temp_grid, whose Tag is an
    /// AddInfoItem with the same id. Matching is by id, so every pad sharing that id is affected.
    /// </summary>
    public void UnselectedImages(AddInfoItem addInfo)
    {
      foreach (var el in temp_grid.Children)
      {
        if (el is WrapPanel)
        {

          WrapPanel wrl = (WrapPanel)el;
          foreach (var el2 in wrl.Children)
          {
            if (el2 is ImagePad)
            {
              ImagePad img = (ImagePad)el2;
              if (img.Tag is AddInfoItem)
              {
                AddInfoItem item = (AddInfoItem)img.Tag;
                if (addInfo.id == item.id)
                {
                  img.EstGal.Visibility = Visibility.Hidden;
                }
              }
            }
          }
        }
      }
    }
  }
}
