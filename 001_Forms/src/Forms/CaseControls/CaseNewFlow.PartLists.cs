/*
 * Builds the part panels of the case flow view from the shared env_data for the current envelope
 * env. PartEstimate_SelectedRow and PartList_SelectedRow first walk the invoices linked to the
 * envelope, either by the same Envelope_id or by the same repair order number env_no when that is
 * non-empty, and add rows for purchased or received materials. They then scan invoices of other
 * envelopes for materials that no part, estimate line or supplement line accounts for, and put
 * those at the top of PartEstList. Each of the three list builders ends with the same pass over
 * PartEstList that attaches matching schedule parts to each row. The first two send every control
 * change through Dispatcher.Invoke, while PartSchList_SelectedRow touches the panels directly.
 * Button_Click_62 loads picked file paths into AddFileName for the move-to-flow preview.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using DocumentFormat.OpenXml.Packaging;
using IxroVio.Data;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.Items;
using IxroVio.Helpers;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Windows.Media.Effects;
using Forms = System.Windows.Forms;
using AutoUpdaterDotNET;
using Image = System.Drawing.Image;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Логика взаимодействия для CaseNewFlow.xaml
    /// </summary>
    public partial class CaseNewFlow : ContentControl
    {
        /// <summary>
        /// Pairs an envelope id with a cid value; only these two properties are defined here.
        /// </summary>
        public class Jstr
        {
            public Int64 envelope_id { get; set; }
            public int cid { get; set; }
        }
        /// <summary>
        /// These lists and the NextImg below are static, so they are shared by every CaseNewFlow
        /// instance: a value set through one view is seen by all others in the process.
        /// </summary>
        public static List<AddInfoItem> addInfos = new List<AddInfoItem>();
        public static List<CustomerFilesData> CFdate = new List<CustomerFilesData>();
        public static NextImg next = new NextImg();
        public static List<AddInfoItem> dicOrd = new List<AddInfoItem>();
        public static List<AddInfoItem> NewOrder = new List<AddInfoItem>();
        public static List<AddInfoItem> ds = new List<AddInfoItem>();
        public static List<CaseFlowPartRow> staticPartRowList = new List<CaseFlowPartRow>();
        /// <summary>
        /// Rebuilds PartEstList from scratch; h_stats goes to SetTransfered on each row made for
        /// this envelope's own materials. It reads env_data, env and invlist, and routes every UI
        /// change through Dispatcher.Invoke.
        /// </summary>
        public void PartEstimate_SelectedRow(List<StatUSHistory> h_stats)
        {
            Dispatcher.Invoke(() =>
            {
                PartEstList.Children.Clear();
            });
            bool spr = false;

            // An invoice belongs to this envelope when its envelope_id matches or its ro_num
            // equals env_no; the IsNullOrEmpty check means an unset env_no never matches by repair
            // order number.
            if (env_data.invoices.Any(i => i.envelope_id == env.Envelope_id || (i.ro_num == env.env_no && !string.IsNullOrEmpty(env.env_no))))
            {
                foreach (WHInvoice inv in env_data.invoices.Where(i => i.envelope_id == env.Envelope_id || (i.ro_num == env.env_no && !string.IsNullOrEmpty(env.env_no))))
                {
                    // Only invoice types 1 and 2 are handled, and the same type filter is applied
                    // to parts and materials throughout the file.
                    if (inv.type == 1 || inv.type == 2)
                    {
                        foreach (WHMaterialItem name in inv.materials)
                        {
                            // A detail matches a material by a non-empty db_reference or a
                            // non-empty line_description, so one material can yield several rows
                            // when several details match it.
                            foreach (DetailItem d in env_data.parts.Where(i => ((i.db_reference == name.db_reference && !string.IsNullOrEmpty(i.db_reference)) || (i.line_description == name.line_description && !string.IsNullOrEmpty(i.line_description))) && (i.type == 1 || i.type == 2)))
                            {
                                // A material with neither purchase nor recieved above zero adds no
                                // row.
                                if (name.purchase > 0 || name.recieved > 0)
                                {
                                    // sp collects every material of the same invoice that matches
                                    // this detail, so SetRecieve sees all of them and not only the
                                    // one that led here.
                                    List<WHMaterialItem> sp = inv.materials.Where(m => (m.db_reference == d.db_reference.ToString() && !string.IsNullOrEmpty(m.db_reference)) || (m.line_description == d.line_description && !string.IsNullOrEmpty(m.line_description))).ToList();
                                    // The colour is fixed before spr flips, so the dispatched
                                    // lambda captures this row's own shade; rows alternate
                                    // #4F4F4F, #585858, #4F4F4F and so on.
                                    string colorp = spr ? "#585858" : "#4F4F4F";
                                    spr = spr ? false : true;


                                    Dispatcher.Invoke(() =>
                                    {
                                        CaseFlowPartRow pr = new CaseFlowPartRow(d);
                                        pr.mBorder.Background = colorp.ToBrush();
                                        pr.SetRecieve(invlist, sp, false);
                                        pr.SetTransfered(h_stats);
                                        PartEstList.Children.Add(pr);
                                    });

                                }
                            }
                        }
                    }
                }
            }
            // Second pass, over invoices of other envelopes: a material from them is shown only
            // when nothing in this case accounts for it.
            foreach (WHInvoice inv in env_data.invoices.Where(i => !(i.ro_num == env.env_no && !string.IsNullOrEmpty(env.env_no)) && i.envelope_id != env.Envelope_id))
            {
                if (inv.type == 1 || inv.type == 2)
                {
                    foreach (WHInvoiceItem p in inv.materials)
                    {
                        // chex ends up true when the material is matched somewhere; isLine marks a
                        // material whose description appears only as a supplement line without
                        // est_part.
                        bool chex = false;
                        bool isLine = false;
                        if (!chex)
                        {
                            // A part whose oem_number contains any of the material's OEM numbers
                            // is a match; the descending order only changes which number is tried
                            // first, not the outcome.
                            foreach (WHLineOem o in p.oem_numbers.OrderByDescending(i => i.part_no))
                            {

                                WHPart y = env_data.parts.FirstOrDefault(i => i.oem_number is not null && i.oem_number.Contains(o.oem_num));
                                if (y is not null)
                                {
                                    chex = true;
                                    break;
                                }
                            }
                            // Without an OEM match, a part whose line_description equals the
                            // material's line_desc also counts.
                            if (!chex)
                            {
                                chex = env_data.parts.Any(i => i.line_description == p.line_desc);
                            }

                            if (chex)
                            {
                                // Matched by a part: go to the next material without touching the
                                // UI or flipping spr.
                                continue;
                            }
                            else
                            {
                                // Next the estimate: a line with the same description and an
                                // est_part is a match, and the material is skipped just like a
                                // part match.
                                if (env_data.estimate.lines.Any(i => i.line_desc == p.line_desc))
                                {
                                    EstimateLine line = env_data.estimate.lines.FirstOrDefault(i => i.line_desc == p.line_desc);
                                    if (line.est_part is not null)
                                    {
                                        chex = true;
                                        continue;
                                    }
                                    else
                                    {
                                        // The estimate line has no est_part, so supplements are
                                        // searched; the first supplement line with an est_part
                                        // sets chex and ends the search. isLine stays false on
                                        // this path.
                                        foreach (SupplementsList sup in env_data.supplements)
                                        {
                                            EstimateLine line_sup = sup.EstimateWListlines.FirstOrDefault(i => i.line_desc == p.line_desc);
                                            if (line_sup is not null)
                                            {
                                                if (line_sup.est_part is not null)
                                                {
                                                    chex = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Only the first supplement holding a line with this
                                    // description decides: an est_part makes it a match, otherwise
                                    // the material is flagged as an estimate line.
                                    foreach (SupplementsList sup in env_data.supplements)
                                    {
                                        EstimateLine line = sup.EstimateWListlines.FirstOrDefault(i => i.line_desc == p.line_desc);
                                        if (line is not null)
                                        {
                                            if (line.est_part is not null)
                                            {
                                                chex = true;
                                                break;
                                            }
                                            else
                                            {
                                                isLine = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // chex can still be true here after a supplement match, and then nothing
                        // is added to PartEstList.
                        Dispatcher.Invoke(() =>
                        {
                            ListPartItems p_a = new ListPartItems(p);
                            p_a.MGrid.Background = spr ? "#979797".ToBrush() : "#7F7F7F".ToBrush();
                            if (!chex)
                            {
                                // An unmatched material gets a red row, or a green one labelled
                                // Estimate line when isLine is set, inserted at index 0 so these
                                // rows sit above the envelope's own rows.
                                p_a.MGrid.Background = "#FFB03E3E".ToBrush();
                                CaseFlowPartRow pr = new CaseFlowPartRow(p);
                                pr.mBorder.Background = "#FFB03E3E".ToBrush();
                                if (isLine)
                                {
                                    pr.mBorder.Background = "#FF48632E".ToBrush();
                                    pr.Alt.Text = "Estimate line";
                                }
                                // SetNotInEstimatePartInvoice is called only when invlist holds an
                                // invoice whose id equals the material's invoice_id.
                                if (invlist.FirstOrDefault(i => i.id == p.invoice_id) is WHInvoice iten)
                                {
                                    pr.SetNotInEstimatePartInvoice(iten, p);
                                }
                                pr.SetRecieve(invlist, new List<WHMaterialItem>(), true);
                                PartEstList.Children.Insert(0, pr);
                            }
                        });

                        // spr flips for each material that reaches this point, whether or not a
                        // row was added.
                        spr = spr ? false : true;
                    }
                }
            }

            // Final pass: the count is read once and each row is handled in its own
            // Dispatcher.Invoke, so Count is checked again in case the panel shrank in between.
            int x = 0;
            Dispatcher.Invoke(() =>
            {
                x = PartEstList.Children.Count;
            });
            int i = 0;
            while (i < x)
            {
                Dispatcher.Invoke(() =>
                {
                    if (PartEstList.Children.Count > i)
                    {
                        if (PartEstList.Children[i] is CaseFlowPartRow)
                        {
                            CaseFlowPartRow cr = (CaseFlowPartRow)PartEstList.Children[i];
                            // A row not yet received that has a detail with matching schedule
                            // parts is recoloured #FF8BA448; a received row keeps its colour but
                            // still gets the parts.
                            if (!cr.Recieved)
                            {

                                if (cr.detail is not null)
                                {
                                    // A part of type 1 or 2 matches when its db_ref equals the
                                    // detail's db_reference, when its oem_number contains the
                                    // detail's non-empty oem_number (for example "A1, B2" contains
                                    // "B2"), or when both line descriptions are non-empty and
                                    // equal.
                                    List<WHPart> parts = env_data.parts.Where(ix => (ix.type == 1 || ix.type == 2) && (ix.db_ref == cr.detail.db_reference || (!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(cr.detail.oem_number) && ix.oem_number.Contains(cr.detail.oem_number)) || (ix.line_description == cr.detail.line_description && !string.IsNullOrEmpty(ix.line_description) && !string.IsNullOrEmpty(cr.detail.line_description)))).ToList();
                                    if (parts.Count > 0)
                                    {
                                        cr.mBorder.Background = "#FF8BA448".ToBrush();
                                        cr.SetSchPart(parts);
                                    }
                                }

                            }
                            else
                            {
                                if (cr.detail is not null)
                                {
                                    List<WHPart> parts = env_data.parts.Where(ix => (ix.type == 1 || ix.type == 2) && (ix.db_ref == cr.detail.db_reference || (!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(cr.detail.oem_number) && ix.oem_number.Contains(cr.detail.oem_number)) || (ix.line_description == cr.detail.line_description && !string.IsNullOrEmpty(ix.line_description) && !string.IsNullOrEmpty(cr.detail.line_description)))).ToList();
                                    if (parts.Count > 0)
                                    {
                                        cr.SetSchPart(parts);
                                    }
                                }
                            }

                        }
                    }
                });
                i++;
            }
        }
        /// <summary>
        /// Rebuilds PartList and refreshes the not-in-estimate rows of PartEstList from the same
        /// invoice data as PartEstimate_SelectedRow; rows of other types in PartEstList stay in
        /// place.
        /// </summary>
        public void PartList_SelectedRow()
        {
            Dispatcher.Invoke(() =>
            {
                PartList.Children.Clear();
                // the not-in-estimate rows that this method lays in the estimate panel are laid anew below
                foreach (CaseFlowPartRow r in PartEstList.Children.OfType<CaseFlowPartRow>().Where(x => x.RowType == CasePartRowType.Unknown).ToList())
                {
                    PartEstList.Children.Remove(r);
                }
            });


            bool spr = false;


            // Envelope invoices: each type 1 or 2 material with a non-zero purchase or recieved
            // becomes a PartList row, shaded alternately #4F4F4F and #585858.
            if (env_data.invoices.Any(i => i.envelope_id == env.Envelope_id || (i.ro_num == env.env_no && !string.IsNullOrEmpty(env.env_no))))
            {
                foreach (WHInvoice inv in env_data.invoices.Where(i => i.envelope_id == env.Envelope_id || (i.ro_num == env.env_no && !string.IsNullOrEmpty(env.env_no))))
                {
                    if (inv.type == 1 || inv.type == 2)
                    {
                        foreach (WHMaterialItem p in inv.materials)
                        {
                            if (p.type == 1 || p.type == 2)
                            {
                                ListPartItems p_a = new ListPartItems(p);
                                p_a.MGrid.Background = spr ? "#585858".ToBrush() : "#4F4F4F".ToBrush();

                                // spr flips only for materials that are shown, so the shading
                                // alternates across the visible rows.
                                if (p.purchase == 0 && p.recieved == 0)
                                {
                                    continue;
                                }
                                spr = spr ? false : true;
                                PartList.Children.Add(p_a);
                            }
                        }
                    }
                }
            }
            // Materials from other envelopes' invoices are matched as in PartEstimate_SelectedRow,
            // except that OEM numbers are tried in stored order.
            foreach (WHInvoice inv in env_data.invoices.Where(i => !(i.ro_num == env.env_no && !string.IsNullOrEmpty(env.env_no)) && i.envelope_id != env.Envelope_id))
            {
                if (inv.type == 1 || inv.type == 2)
                {
                    foreach (WHInvoiceItem p in inv.materials)
                    {
                        bool chex = false;
                        bool isLine = false;
                        if (!chex)
                        {
                            foreach (WHLineOem o in p.oem_numbers)
                            {
                                WHPart y = env_data.parts.Where(i => i.oem_number is not null && i.oem_number.Contains(o.oem_num)).FirstOrDefault();
                                if (y is not null)
                                {
                                    chex = true;
                                    break;
                                }
                            }
                            if (!chex)
                            {
                                chex = env_data.parts.Any(i => i.line_description == p.line_desc);
                            }

                            if (chex)
                            {
                                // A part match skips the material entirely, so it appears in
                                // neither panel.
                                continue;
                            }
                            else
                            {
                                if (env_data.estimate.lines.Any(i => i.line_desc == p.line_desc))
                                {
                                    EstimateLine line = env_data.estimate.lines.Where(i => i.line_desc == p.line_desc).FirstOrDefault();
                                    if (line.est_part is not null)
                                    {
                                        chex = true;
                                        continue;
                                    }
                                    else
                                    {
                                        foreach (SupplementsList sup in env_data.supplements)
                                        {
                                            EstimateLine line_sup = sup.EstimateWListlines.Where(i => i.line_desc == p.line_desc).FirstOrDefault();
                                            if (line_sup is not null)
                                            {
                                                if (line_sup.est_part is not null)
                                                {
                                                    chex = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                }
                                else
                                {
                                    foreach (SupplementsList sup in env_data.supplements)
                                    {
                                        EstimateLine line = sup.EstimateWListlines.Where(i => i.line_desc == p.line_desc).FirstOrDefault();
                                        if (line is not null)
                                        {
                                            if (line.est_part is not null)
                                            {
                                                chex = true;
                                                break;
                                            }
                                            else
                                            {
                                                isLine = true;
                                                break;
                                            }
                                        }
                                    }

                                }
                            }
                        }
                        // An unmatched material gets a red PartList row and a row at the top of
                        // PartEstList; a material matched through a supplement reaches here with
                        // chex true and gets only a grey PartList row.
                        Dispatcher.Invoke(() =>
                        {
                            ListPartItems p_a = new ListPartItems(p);
                            p_a.MGrid.Background = spr ? "#979797".ToBrush() : "#7F7F7F".ToBrush();
                            if (!chex)
                            {
                                p_a.MGrid.Background = "#FFB03E3E".ToBrush();
                                CaseFlowPartRow pr = new CaseFlowPartRow(p);
                                pr.mBorder.Background = "#FFB03E3E".ToBrush();
                                if (isLine)
                                {
                                    pr.mBorder.Background = "#FF48632E".ToBrush();
                                    pr.Alt.Text = "Estimate line";
                                }

                                WHInvoice iten = invlist.Where(i => i.id == p.invoice_id).FirstOrDefault();
                                if (iten is not null)
                                {
                                    pr.SetNotInEstimatePartInvoice(iten, p);
                                }
                                pr.SetRecieve(invlist, new List<WHMaterialItem>(), true);
                                PartEstList.Children.Insert(0, pr);
                            }
                            PartList.Children.Add(p_a);
                        });

                        spr = spr ? false : true;
                    }
                }
            }
            // Same schedule-part pass as at the end of PartEstimate_SelectedRow.
            int x = 0;
            Dispatcher.Invoke(() =>
            {
                x = PartEstList.Children.Count;
            });
            int i = 0;
            while (i < x)
            {
                Dispatcher.Invoke(() =>
                {
                    if (PartEstList.Children.Count > i)
                    {
                        if (PartEstList.Children[i] is CaseFlowPartRow)
                        {
                            CaseFlowPartRow cr = (CaseFlowPartRow)PartEstList.Children[i];
                            if (!cr.Recieved)
                            {

                                if (cr.detail is not null)
                                {
                                    List<WHPart> parts = env_data.parts.Where(ix => (ix.type == 1 || ix.type == 2) && (ix.db_ref == cr.detail.db_reference || (!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(cr.detail.oem_number) && ix.oem_number.Contains(cr.detail.oem_number)) || (ix.line_description == cr.detail.line_description && !string.IsNullOrEmpty(ix.line_description) && !string.IsNullOrEmpty(cr.detail.line_description)))).ToList();
                                    if (parts.Count > 0)
                                    {
                                        cr.mBorder.Background = "#FF8BA448".ToBrush();
                                        cr.SetSchPart(parts);
                                    }
                                }

                            }
                            else
                            {
                                if (cr.detail is not null)
                                {
                                    List<WHPart> parts = env_data.parts.Where(ix => (ix.type == 1 || ix.type == 2) && (ix.db_ref == cr.detail.db_reference || (!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(cr.detail.oem_number) && ix.oem_number.Contains(cr.detail.oem_number)) || (ix.line_description == cr.detail.line_description && !string.IsNullOrEmpty(ix.line_description) && !string.IsNullOrEmpty(cr.detail.line_description)))).ToList();
                                    if (parts.Count > 0)
                                    {
                                        cr.SetSchPart(parts);
                                    }
                                }
                            }

                        }
                    }
                });
                i++;
            }
        }
        /// <summary>
        /// Rebuilds PartSchList with one row for each type 1 or 2 part, each given its receive
        /// state from env_data.invoices and its date, then runs the schedule-part pass over
        /// PartEstList. Clear and the final pass touch the panels without Dispatcher.Invoke, so
        /// this method has to run on the thread that owns them.
        /// </summary>
        public void PartSchList_SelectedRow()
        {
            PartSchList.Children.Clear();

            foreach (WHPart scp in env_data.parts.Where(i => i.type == 1 || i.type == 2))
            {
                string colorp = "#4F4F4F";
                Dispatcher.Invoke(() =>
                {
                    // The shade comes from the current child count: 0 rows gives #7F7F7F, 1 gives
                    // #4F4F4F, 2 gives #7F7F7F, and so on.
                    if ((PartSchList.Children.Count % 2) == 0)
                    {
                        colorp = "#7F7F7F";
                    }
                    CaseFlowPartRow schp = new CaseFlowPartRow(scp);
                    schp.mBorder.Background = colorp.ToBrush();
                    schp.SetRecieveSch(env_data.invoices);
                    schp.SetRecSchDate();
                    PartSchList.Children.Add(schp);
                });
            }
            // Same schedule-part matching as in the two methods above, here done without
            // dispatching.
            int x = PartEstList.Children.Count;
            int i = 0;
            while (i < x)
            {
                if (PartEstList.Children.Count > i)
                {
                    if (PartEstList.Children[i] is CaseFlowPartRow)
                    {
                        CaseFlowPartRow cr = (CaseFlowPartRow)PartEstList.Children[i];
                        if (!cr.Recieved)
                        {

                            if (cr.detail is not null)
                            {
                                List<WHPart> parts = env_data.parts.Where(ix => (ix.type == 1 || ix.type == 2) && (ix.db_ref == cr.detail.db_reference || (!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(cr.detail.oem_number) && ix.oem_number.Contains(cr.detail.oem_number)) || (ix.line_description == cr.detail.line_description && !string.IsNullOrEmpty(ix.line_description) && !string.IsNullOrEmpty(cr.detail.line_description)))).ToList();
                                if (parts.Count > 0)
                                {
                                    cr.mBorder.Background = "#FF8BA448".ToBrush();
                                    cr.SetSchPart(parts);
                                }
                            }

                        }
                        else
                        {
                            if (cr.detail is not null)
                            {
                                List<WHPart> parts = env_data.parts.Where(ix => (ix.type == 1 || ix.type == 2) && (ix.db_ref == cr.detail.db_reference || (!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(cr.detail.oem_number) && ix.oem_number.Contains(cr.detail.oem_number)) || (ix.line_description == cr.detail.line_description && !string.IsNullOrEmpty(ix.line_description) && !string.IsNullOrEmpty(cr.detail.line_description)))).ToList();
                                if (parts.Count > 0)
                                {
                                    cr.SetSchPart(parts);
                                }
                            }
                        }

                    }
                }
                i++;
            }
        }
        /// <summary>
        /// Values start at 1, so default(CaseNewFlowMItem), which is 0, matches none of the named
        /// members.
        /// </summary>
        public enum CaseNewFlowMItem
        {
            OVERVIEW = 1,
            PRECONDITIONS = 2,
            SUPPLEMENTS = 3,
            INVOICES = 4,
            COMPLETE = 5,
            NOTIFICATIONS = 6,
            HISTORY = 7
        }
        public delegate void CloseEvent();

        /// <summary>
        /// Lets the user pick several files and shows the first one in the move-to-flow panel.
        /// AddFileName is cleared first; a cancelled dialog leaves FileNames empty, so the panel is
        /// not shown.
        /// </summary>
        private async void Button_Click_62(object sender, RoutedEventArgs e)
        {
            try
            {
                AddFileName.Clear();
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Multiselect = true;
                openFileDialog.ShowDialog();
                if (openFileDialog.FileNames.Count() > 0)
                {
                    // Index 0 holds an empty entry, so the picked paths start at 1, and k = 1
                    // points to the first of them.
                    AddFileName.Add("");
                    foreach (string path in openFileDialog.FileNames)
                    {
                        AddFileName.Add(path);
                    }
                    k = 1;
                    MoveToFlow.Visibility = Visibility.Visible;
                    // The preview is built from the first path at size 200; the label shows the
                    // text after the last backslash, so scans\door.jpg gives door.jpg.
                    img.Source = ImageCacheHelper.GetImageSrcFromPath(AddFileName[1], 200);
                    imgName.Content = AddFileName[1].Split('\\')[AddFileName[1].Split('\\').Count() - 1];
                    MoveToFlow.UpdateLayout();
                }
            }
            catch
            {
                // Any failure while loading empties the list and hides the panel, so no
                // half-filled state stays visible.
                AddFileName.Clear();
                MoveToFlow.Visibility = Visibility.Hidden;
            }
        }
    }
}
