/*
 * Rebuilds the parts panels of a WPF case view and handles a few related UI tasks. When an event
 * arrives with a status of -1, the two transfer handlers rebuild the parts panels.
 * Estimate_SetTransfered_Call rebuilds PartEstList from the estimate details, then adds rows for
 * storage items that match no detail. Parts_SetTransfered_Call rebuilds PartList and swaps out
 * only those unmatched rows, tracked in notInEstimateRows. Both then tag estimate rows with
 * matching schedule parts, and SetSchedule_Transfered rebuilds PartSchList. Every handler runs at
 * once when called on the dispatcherIntin thread and otherwise queues the same work there. The
 * rest covers a file picker preview, precondition image panels, two height converters and an
 * integer Tag reader.
 */
using IxroVio.Data;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Forms.WHouse.Items;
using IxroVio.Helpers;
using IxroVio.PrintForms;

using iTextSharp.text;
using iTextSharp.text.pdf;

using Microsoft.Win32;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Speech.Recognition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Serialization;

using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using Color = System.Windows.Media.Color;
using Control = System.Windows.Controls.Control;
using DataGrid = System.Windows.Controls.DataGrid;
using Label = System.Windows.Controls.Label;
using ListView = System.Windows.Controls.ListView;
using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;

namespace IxroVio.Forms.CaseControls
{
    public partial class CaseNewFlow3 : ContentControl, IDisposable
    {
        /// <summary>
        /// Plain data holder pairing an envelope_id with a cid; its public get/set properties allow
        /// it to be filled property by property, for example by a serializer.
        /// </summary>
        public class Jstr
        {
            public long envelope_id { get; set; }
            public int cid { get; set; }
        }
        /// <summary>
        /// Parameterless, void-returning delegate type for close notifications.
        /// </summary>
        public delegate void CloseEvent();
        /// <summary>
        /// The static lists and the NextImg instance are shared by every CaseNewFlow3 instance and
        /// outlive any single control.
        /// </summary>
        public static List<AddInfoItem> addInfos = new List<AddInfoItem>();
        public static List<CustomerFilesData> CFdate = new List<CustomerFilesData>();
        /// <summary>
        /// AddPObj reads next.AddInfo and appends each shown item's id to next.ListNextImg, so this
        /// shared object gathers ids across calls.
        /// </summary>
        public static NextImg next = new NextImg();
        public static List<AddInfoItem> dicOrd = new List<AddInfoItem> { };
        public static List<AddInfoItem> NewOrder = new List<AddInfoItem> { };

        public static List<AddInfoItem> ds = new List<AddInfoItem> { };
        public static List<CaseFlowPartRow> staticPartRowList = new List<CaseFlowPartRow>();
        /// <summary>
        /// Per-instance list of the rows inserted into PartEstList for storage items whose part_ref
        /// matches no estimate detail; Parts_SetTransfered_Call removes exactly these rows before
        /// inserting fresh ones, so repeated calls don't stack copies.
        /// </summary>
        private readonly List<CaseFlowPartRow> notInEstimateRows = new List<CaseFlowPartRow>();


        #region Overview
        /// <summary>
        /// Only e.st == -1 triggers work; other values do nothing. Off the dispatcher thread the
        /// work is queued with BeginInvoke and the method returns before the panels change, so
        /// callers can't rely on the UI being updated on return.
        /// </summary>
        public void Estimate_SetTransfered_Call(object sender, IxroVio.Forms.CaseControls.MiniForms.CaseItemsView.RecieveArgs e)
        {
            bool spr = false;
            // CheckAccess is true only on the thread that owns the dispatcher, the only thread
            // allowed to touch these panels.
            if (dispatcherIntin.CheckAccess())
            {
                if (e.st == -1)
                {
                    // h_stats is emptied first so each rebuild starts fresh; every new estimate
                    // row below then receives this same collection through SetTransfered.
                    env_data.h_stats.Clear();
                    PartEstList.Children.Clear();
                    // The tracked rows were children of the panel just cleared, so the list is
                    // emptied with it to keep the two in step.
                    notInEstimateRows.Clear();
                    foreach (DetailItem d in env_data.details2)
                    {
                        // Warehouse material for this detail must match the envelope id, the RO
                        // number and the detail's db_reference together; the result goes to
                        // SetRecieve with the false flag used for estimate rows.
                        List<WHMaterialItem> sp = env_data.storage.Where(ix => ix.envelope_id == env.Envelope_id && ix.ro_number == env.env_no && ix.part_ref == d.db_reference).ToList();
                        string colorp = "#FF48632E";
                        CaseFlowPartRow a = new CaseFlowPartRow(d);
                        a.mBorder.Background = colorp.ToBrush();
                        a.SetRecieve(invlist, sp, false);
                        a.SetTransfered(env_data.h_stats);
                        PartEstList.Children.Add(a);
                    }
                    // Storage items belong to this case by envelope id, or by ro_num when env_no
                    // is non-empty; the empty check stops an envelope without a number from
                    // matching items whose ro_num is also null. Items with status 1 are excluded.
                    foreach (WHInvoiceItem p in env_data.storage.Where(ix => (ix.envelope_id == env.Envelope_id || (ix.ro_num == env.env_no && !string.IsNullOrEmpty(env.env_no))) && ix.status != 1))
                    {
                        // chex is true when an estimate detail already shows this item through its
                        // db_reference; only items with no such detail get a row of their own
                        // below.
                        bool chex = env_data.details2.Any(ix => ix.db_reference == p.part_ref);
                        // isLine compares part_number with o_part_ref and the descriptions
                        // case-insensitively after trimming, so " Bumper Cover" and "bumper cover"
                        // count as the same line.
                        bool isLine = env_data.details2.Any(ix => ix.part_number == p.o_part_ref && ix.line_description.ToLower().Trim() == p.description.ToLower().Trim());

                        ListPartItems a = new ListPartItems(p);

                        a.MGrid.Background = spr ? "#979797".ToBrush() : "#7F7F7F".ToBrush();
                        if (!chex)
                        {
                            a.MGrid.Background = "#FFB03E3E".ToBrush();
                            // Unmatched items get a red row; if they still look like an estimate
                            // line by number and description, the row is turned green and labelled
                            // "Estimate line" instead.
                            CaseFlowPartRow a2 = new CaseFlowPartRow(p);
                            a2.mBorder.Background = "#FFB03E3E".ToBrush();

                            if (isLine)
                            {
                                a2.mBorder.Background = "#FF48632E".ToBrush();
                                a2.Alt.Text = "Estimate line";
                            }

                            // The invoice is found by invoice_id in invlist; when none matches,
                            // the row is still added, just without invoice details.
                            WHInvoice i = invlist.FirstOrDefault(ix => ix.id == p.invoice_id);
                            if (i != null)
                            {
                                a2.SetNotInEstimatePartInvoice(i, p);
                            }

                            a2.SetRecieve(invlist, new List<WHMaterialItem>(), true);
                            // Inserting at index 0 puts unmatched rows above the estimate rows, in
                            // reverse order: items A then B end up as B, A, followed by the
                            // estimate rows.
                            PartEstList.Children.Insert(0, a2);
                            notInEstimateRows.Add(a2);
                        }
                    }

                    // x is taken once after all rows are placed; the Count check inside still
                    // guards each index before it is read.
                    int x = PartEstList.Children.Count;
                    for (int i = 0; i < x; i++)
                    {
                        if (PartEstList.Children.Count > i)
                        {
                            // Only CaseFlowPartRow children take part in schedule matching; any
                            // other child is passed over.
                            if (PartEstList.Children[i] is CaseFlowPartRow)
                            {
                                CaseFlowPartRow cr = (CaseFlowPartRow)PartEstList.Children[i];
                                // Rows not yet received are highlighted with #FF8BA448 when
                                // schedule parts match; received rows get the same parts attached
                                // but keep their colour.
                                if (!cr.Recieved)
                                {
                                    // Rows with a null detail have nothing to match against and
                                    // are skipped.
                                    if (cr.detail != null)
                                    {
                                        // A type 1 or 2 part matches on equal db_ref, or when its
                                        // oem_number contains the detail's as a substring (both
                                        // non-empty), or on equal non-empty line_description.
                                        // Because && binds tighter than ||, the last three tests
                                        // form one clause. Example: part OEM "12345-A" contains
                                        // detail OEM "12345", so it matches.
                                        var q = env_data.parts.Where(ix => (ix.type == 1 || ix.type == 2) && (ix.db_ref == cr.detail.db_reference || (!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(cr.detail.oem_number) && ix.oem_number.Contains(cr.detail.oem_number)) || ix.line_description == cr.detail.line_description && !String.IsNullOrEmpty(ix.line_description) && !String.IsNullOrEmpty(cr.detail.line_description))).ToList();
                                        if (q.Count > 0)
                                        {
                                            cr.mBorder.Background = "#FF8BA448".ToBrush();
                                            cr.SetSchPart(q);
                                        }
                                    }
                                }
                                else
                                {
                                    if (cr.detail != null)
                                    {
                                        var q = env_data.parts.Where(ix => (ix.type == 1 || ix.type == 2) && (ix.db_ref == cr.detail.db_reference || (!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(cr.detail.oem_number) && ix.oem_number.Contains(cr.detail.oem_number)) || ix.line_description == cr.detail.line_description && !String.IsNullOrEmpty(ix.line_description) && !String.IsNullOrEmpty(cr.detail.line_description))).ToList();
                                        if (q.Count > 0)
                                        {
                                            cr.SetSchPart(q);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // The queued delegate captures e and reads env_data, env and invlist when it runs
                // on the UI thread, not when the event was raised.
                dispatcherIntin.BeginInvoke(new Action(delegate
                {
                    if (e.st == -1)
                    {
                        env_data.h_stats.Clear();
                        PartEstList.Children.Clear();
                        notInEstimateRows.Clear();
                        foreach (DetailItem d in env_data.details2)
                        {
                            List<WHMaterialItem> sp = env_data.storage.Where(ix => ix.envelope_id == env.Envelope_id && ix.ro_number == env.env_no && ix.part_ref == d.db_reference).ToList();
                            string colorp = "#FF48632E";
                            CaseFlowPartRow a = new CaseFlowPartRow(d);
                            a.mBorder.Background = colorp.ToBrush();
                            a.SetRecieve(invlist, sp, false);
                            a.SetTransfered(env_data.h_stats);
                            PartEstList.Children.Add(a);
                        }
                        foreach (WHInvoiceItem p in env_data.storage.Where(ix => (ix.envelope_id == env.Envelope_id || (ix.ro_num == env.env_no && !string.IsNullOrEmpty(env.env_no))) && ix.status != 1))
                        {
                            bool chex = env_data.details2.Any(ix => ix.db_reference == p.part_ref);
                            bool isLine = env_data.details2.Any(ix => ix.part_number == p.o_part_ref && ix.line_description.ToLower().Trim() == p.description.ToLower().Trim());

                            ListPartItems a = new ListPartItems(p);

                            a.MGrid.Background = spr ? "#979797".ToBrush() : "#7F7F7F".ToBrush();
                            if (!chex)
                            {
                                a.MGrid.Background = "#FFB03E3E".ToBrush();
                                CaseFlowPartRow a2 = new CaseFlowPartRow(p);
                                a2.mBorder.Background = "#FFB03E3E".ToBrush();

                                if (isLine)
                                {
                                    a2.mBorder.Background = "#FF48632E".ToBrush();
                                    a2.Alt.Text = "Estimate line";
                                }

                                WHInvoice i = invlist.FirstOrDefault(ix => ix.id == p.invoice_id);
                                if (i != null)
                                {
                                    a2.SetNotInEstimatePartInvoice(i, p);
                                }

                                a2.SetRecieve(invlist, new List<WHMaterialItem>(), true);
                                PartEstList.Children.Insert(0, a2);
                                notInEstimateRows.Add(a2);
                            }
                        }

                        int x = PartEstList.Children.Count;
                        for (int i = 0; i < x; i++)
                        {
                            if (PartEstList.Children.Count > i)
                            {
                                if (PartEstList.Children[i] is CaseFlowPartRow)
                                {
                                    CaseFlowPartRow cr = (CaseFlowPartRow)PartEstList.Children[i];
                                    if (!cr.Recieved)
                                    {
                                        if (cr.detail != null)
                                        {
                                            var q = env_data.parts.Where(ix => (ix.type == 1 || ix.type == 2) && (ix.db_ref == cr.detail.db_reference || (!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(cr.detail.oem_number) && ix.oem_number.Contains(cr.detail.oem_number)) || ix.line_description == cr.detail.line_description && !String.IsNullOrEmpty(ix.line_description) && !String.IsNullOrEmpty(cr.detail.line_description))).ToList();
                                            if (q.Count > 0)
                                            {
                                                cr.mBorder.Background = "#FF8BA448".ToBrush();
                                                cr.SetSchPart(q);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (cr.detail != null)
                                        {
                                            var q = env_data.parts.Where(ix => (ix.type == 1 || ix.type == 2) && (ix.db_ref == cr.detail.db_reference || (!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(cr.detail.oem_number) && ix.oem_number.Contains(cr.detail.oem_number)) || ix.line_description == cr.detail.line_description && !String.IsNullOrEmpty(ix.line_description) && !String.IsNullOrEmpty(cr.detail.line_description))).ToList();
                                            if (q.Count > 0)
                                            {
                                                cr.SetSchPart(q);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Refreshes the storage-driven views while the estimate rows already in PartEstList stay
        /// in place. PartList is rebuilt with one item per storage entry, the unmatched rows are
        /// swapped out, and schedule matching runs again over the whole panel, so estimate rows
        /// receive SetSchPart again. Only e.st == -1 does anything; off-thread calls are queued.
        /// </summary>
        public void Parts_SetTransfered_Call(object sender, IxroVio.Forms.CaseControls.MiniForms.CaseItemsView.RecieveArgs e)
        {
            bool spr = false;
            if (dispatcherIntin.CheckAccess())
            {
                if (e.st == -1)
                {
                    PartList.Children.Clear();
                    // Removes the previously inserted unmatched rows by reference before new ones
                    // are built; without this, each call would add another copy above the estimate
                    // rows.
                    foreach (CaseFlowPartRow r in notInEstimateRows) PartEstList.Children.Remove(r);
                    notInEstimateRows.Clear();
                    foreach (WHInvoiceItem p in env_data.storage.Where(ix => (ix.envelope_id == env.Envelope_id || (ix.ro_num == env.env_no && !string.IsNullOrEmpty(env.env_no))) && ix.status != 1))
                    {
                        bool chex = env_data.details2.Any(ix => ix.db_reference == p.part_ref);
                        bool isLine = env_data.details2.Any(ix => ix.part_number == p.o_part_ref && ix.line_description.ToLower().Trim() == p.description.ToLower().Trim());

                        ListPartItems a = new ListPartItems(p);

                        a.MGrid.Background = spr ? "#979797".ToBrush() : "#7F7F7F".ToBrush();
                        // Matched and unmatched items both go into PartList; unmatched ones are
                        // marked red there and also get a red or green row at the top of
                        // PartEstList.
                        if (!chex)
                        {
                            a.MGrid.Background = "#FFB03E3E".ToBrush();
                            CaseFlowPartRow a2 = new CaseFlowPartRow(p);
                            a2.mBorder.Background = "#FFB03E3E".ToBrush();

                            if (isLine)
                            {
                                a2.mBorder.Background = "#FF48632E".ToBrush();
                                a2.Alt.Text = "Estimate line";
                            }

                            WHInvoice i = invlist.FirstOrDefault(ix => ix.id == p.invoice_id);
                            if (i != null)
                            {
                                a2.SetNotInEstimatePartInvoice(i, p);
                            }

                            a2.SetRecieve(invlist, new List<WHMaterialItem>(), true);
                            PartEstList.Children.Insert(0, a2);
                            notInEstimateRows.Add(a2);
                        }
                        // Added after the match check, so PartList keeps the storage query's
                        // order, unlike the reversed rows in PartEstList.
                        PartList.Children.Add(a);
                    }

                    // Same schedule matching as in Estimate_SetTransfered_Call, run over the
                    // refreshed PartEstList, including the newly inserted rows.
                    int x = PartEstList.Children.Count;
                    for (int i = 0; i < x; i++)
                    {
                        if (PartEstList.Children.Count > i)
                        {
                            if (PartEstList.Children[i] is CaseFlowPartRow)
                            {
                                CaseFlowPartRow cr = (CaseFlowPartRow)PartEstList.Children[i];
                                if (!cr.Recieved)
                                {
                                    if (cr.detail != null)
                                    {
                                        var q = env_data.parts.Where(ix => (ix.type == 1 || ix.type == 2) && (ix.db_ref == cr.detail.db_reference || (!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(cr.detail.oem_number) && ix.oem_number.Contains(cr.detail.oem_number)) || ix.line_description == cr.detail.line_description && !String.IsNullOrEmpty(ix.line_description) && !String.IsNullOrEmpty(cr.detail.line_description))).ToList();
                                        if (q.Count > 0)
                                        {
                                            cr.mBorder.Background = "#FF8BA448".ToBrush();
                                            cr.SetSchPart(q);
                                        }
                                    }
                                }
                                else
                                {
                                    if (cr.detail != null)
                                    {
                                        var q = env_data.parts.Where(ix => (ix.type == 1 || ix.type == 2) && (ix.db_ref == cr.detail.db_reference || (!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(cr.detail.oem_number) && ix.oem_number.Contains(cr.detail.oem_number)) || ix.line_description == cr.detail.line_description && !String.IsNullOrEmpty(ix.line_description) && !String.IsNullOrEmpty(cr.detail.line_description))).ToList();
                                        if (q.Count > 0)
                                        {
                                            cr.SetSchPart(q);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Queued copy of the same rebuild for calls made off the dispatcher thread.
                dispatcherIntin.BeginInvoke(new Action(delegate
                {
                    if (e.st == -1)
                    {
                        PartList.Children.Clear();
                        foreach (CaseFlowPartRow r in notInEstimateRows) PartEstList.Children.Remove(r);
                        notInEstimateRows.Clear();
                        foreach (WHInvoiceItem p in env_data.storage.Where(ix => (ix.envelope_id == env.Envelope_id || (ix.ro_num == env.env_no && !string.IsNullOrEmpty(env.env_no))) && ix.status != 1))
                        {
                            bool chex = env_data.details2.Any(ix => ix.db_reference == p.part_ref);
                            bool isLine = env_data.details2.Any(ix => ix.part_number == p.o_part_ref && ix.line_description.ToLower().Trim() == p.description.ToLower().Trim());

                            ListPartItems a = new ListPartItems(p);

                            a.MGrid.Background = spr ? "#979797".ToBrush() : "#7F7F7F".ToBrush();
                            if (!chex)
                            {
                                a.MGrid.Background = "#FFB03E3E".ToBrush();
                                CaseFlowPartRow a2 = new CaseFlowPartRow(p);
                                a2.mBorder.Background = "#FFB03E3E".ToBrush();

                                if (isLine)
                                {
                                    a2.mBorder.Background = "#FF48632E".ToBrush();
                                    a2.Alt.Text = "Estimate line";
                                }

                                WHInvoice i = invlist.FirstOrDefault(ix => ix.id == p.invoice_id);
                                if (i != null)
                                {
                                    a2.SetNotInEstimatePartInvoice(i, p);
                                }

                                a2.SetRecieve(invlist, new List<WHMaterialItem>(), true);
                                PartEstList.Children.Insert(0, a2);
                                notInEstimateRows.Add(a2);
                            }
                            PartList.Children.Add(a);
                        }

                        int x = PartEstList.Children.Count;
                        for (int i = 0; i < x; i++)
                        {
                            if (PartEstList.Children.Count > i)
                            {
                                if (PartEstList.Children[i] is CaseFlowPartRow)
                                {
                                    CaseFlowPartRow cr = (CaseFlowPartRow)PartEstList.Children[i];
                                    if (!cr.Recieved)
                                    {
                                        if (cr.detail != null)
                                        {
                                            var q = env_data.parts.Where(ix => (ix.type == 1 || ix.type == 2) && (ix.db_ref == cr.detail.db_reference || (!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(cr.detail.oem_number) && ix.oem_number.Contains(cr.detail.oem_number)) || ix.line_description == cr.detail.line_description && !String.IsNullOrEmpty(ix.line_description) && !String.IsNullOrEmpty(cr.detail.line_description))).ToList();
                                            if (q.Count > 0)
                                            {
                                                cr.mBorder.Background = "#FF8BA448".ToBrush();
                                                cr.SetSchPart(q);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (cr.detail != null)
                                        {
                                            var q = env_data.parts.Where(ix => (ix.type == 1 || ix.type == 2) && (ix.db_ref == cr.detail.db_reference || (!string.IsNullOrEmpty(ix.oem_number) && !string.IsNullOrEmpty(cr.detail.oem_number) && ix.oem_number.Contains(cr.detail.oem_number)) || ix.line_description == cr.detail.line_description && !String.IsNullOrEmpty(ix.line_description) && !String.IsNullOrEmpty(cr.detail.line_description))).ToList();
                                            if (q.Count > 0)
                                            {
                                                cr.SetSchPart(q);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }));
            }
        }
        #endregion
        #region Schedule
        /// <summary>
        /// With e.stid == -1, clears PartSchList and adds one row for each type 1 or 2 part in
        /// env_data.parts. Each row is given env_data.invoices through SetRecieveSch before
        /// SetRecSchDate is called. Other stid values leave the panel untouched, and off-thread
        /// calls are queued the same way as in the other handlers.
        /// </summary>
        public void SetSchedule_Transfered(object sender, IxroVio.Forms.CaseControls.MiniForms.CaseItemsView.RecieveSchArgs e)
        {
            if (dispatcherIntin.CheckAccess())
            {
                if (e.stid == -1)
                {
                    PartSchList.Children.Clear();
                    foreach (WHPart scp in env_data.parts.Where(ix => ix.type == 1 || ix.type == 2))
                    {
                        string colorp = "#7F7F7F";
                        if (PartSchList.Children.Count % 2 == 0)
                        {
                            colorp = "#7F7F7F";
                        }

                        CaseFlowPartRow a = new CaseFlowPartRow(scp);
                        a.mBorder.Background = colorp.ToBrush();
                        a.SetRecieveSch(env_data.invoices);
                        a.SetRecSchDate();
                        PartSchList.Children.Add(a);
                    }
                }
            }
            else
            {
                // Queued copy of the schedule rebuild; env_data.parts and invoices are read when
                // it runs.
                dispatcherIntin.BeginInvoke(new Action(delegate
                {
                    if (e.stid == -1)
                    {
                        PartSchList.Children.Clear();
                        foreach (WHPart scp in env_data.parts.Where(ix => ix.type == 1 || ix.type == 2))
                        {
                            string colorp = "#7F7F7F";
                            if (PartSchList.Children.Count % 2 == 0)
                            {
                                colorp = "#7F7F7F";
                            }

                            CaseFlowPartRow a = new CaseFlowPartRow(scp);
                            a.mBorder.Background = colorp.ToBrush();
                            a.SetRecieveSch(env_data.invoices);
                            a.SetRecSchDate();
                            PartSchList.Children.Add(a);
                        }
                    }
                }));
            }
        }
        #endregion


        /// <summary>
        /// Lets the user pick several files and previews the first one in MoveToFlow. AddFileName
        /// is cleared first. If the dialog is cancelled, FileNames is empty, so the list stays
        /// empty and the panel is left as it was. Any exception clears the list and hides the
        /// panel.
        /// </summary>
        private async void AddNew_Click(object sender, RoutedEventArgs e)
        {
            AddFileName.Clear();
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                openFileDialog.Multiselect = true;
                openFileDialog.ShowDialog();
                if (openFileDialog.FileNames.Count() > 0)
                {
                    // The empty entry at index 0 makes the chosen files start at index 1, matching
                    // k = 1, which points at the first file shown.
                    AddFileName.Add("");
                    foreach (string fn in openFileDialog.FileNames)
                    {
                        AddFileName.Add(fn);
                    }

                    k = 1;

                    MoveToFlow.Visibility = Visibility.Visible;
                    // The first picked file is loaded through ImageCacheHelper with a size
                    // argument of 200.
                    img.Source = ImageCacheHelper.GetImageSrcFromPath(AddFileName[1], 200);

                    // The shown name is the text after the last backslash, so C:\img\a.jpg becomes
                    // a.jpg.
                    imgName.Content = AddFileName[1].Split('\\')[AddFileName[1].Split('\\').Count() - 1];

                    MoveToFlow.UpdateLayout();
                }
            }
            catch
            {
                AddFileName.Clear();
                MoveToFlow.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// For each type 1 precondition, appends a grey label with its description and an 840-wide
        /// WrapPanel of ImagePad thumbnails for the next.AddInfo items whose re_id equals the
        /// precondition id. Existing children of Preconditions stay in place, so the new panels go
        /// after them. Does nothing when env_data is null.
        /// </summary>
        private void AddPObj()
        {
            if (env_data != null)
            {
                foreach (PrecItem p in env_data.precond.Where(ix => ix.type == 1))
                {
                    // temp_lb, temp_wp and temp_imG are reused fields, each pointed at a new
                    // control per pass; the panel keeps its own references to what was added.
                    temp_lb = new Label();
                    temp_lb.Foreground = "#979797".ToBrush();
                    temp_lb.Margin = new Thickness(10, 10, 0, 10);
                    temp_lb.Content = p.desc;

                    temp_wp = new WrapPanel();
                    temp_wp.Width = 840;
                    temp_wp.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                    temp_wp.Orientation = Orientation.Horizontal;
                    temp_wp.Margin = new Thickness(10, 10, 10, 10);

                    foreach (AddInfoItem a in next.AddInfo.Where(ix => ix.re_id == p.id))
                    {
                        // The author is shown as "firstname lastname" when the user id is found in
                        // env_data.users, otherwise as "Unknown user".
                        string ui = env_data.users.Any(ix => ix.id == a.user_id) ? env_data.users.First(ix => ix.id == a.user_id).firstname + " " + env_data.users.First(ix => ix.id == a.user_id).lastname : "Unknown user";
                        System.Drawing.Image ims = GetImage(a.file_path);
                        temp_imG = new ImagePad();
                        // The date uses month/day/year without leading zeros.
                        temp_imG.Lbl.Content = "created by " + ui + " " + a.updated.ToString("M/d/yyyy");
                        // The id is recorded before the image is set, so it lands in ListNextImg
                        // even if the thumbnail fails and is left out.
                        next.ListNextImg.Add(a.id);

                        if (env_data != null)
                        {
                            // A failure while converting or attaching the image is swallowed; only
                            // that thumbnail is dropped, and the label and the rest of the panel
                            // are still added.
                            try
                            {
                                temp_imG.IMG.Source = ImageCacheHelper.GetImageStream(ims);
                                temp_imG.Tag = a;

                                // The audio marker appears only for items flagged have_audio.
                                if (a.have_audio)
                                {
                                    temp_imG.gr_audio.Visibility = Visibility.Visible;
                                }
                                temp_wp.Children.Add(temp_imG);
                            }
                            catch
                            {
                            }
                        }
                    }
                    Preconditions.Children.Add(temp_lb);
                    Preconditions.Children.Add(temp_wp);
                }
            }
        }

        /// <summary>
        /// Menu sections of the flow, numbered from 1, so 0 is not a defined section.
        /// </summary>
        public enum CaseNewFlowMItem { OVERVIEW = 1, PRECONDITIONS = 2, SUPPLEMENTS = 3, INVOICES = 4, COMPLETE = 5, NOTIFICATIONS = 6, HISTORY = 7 }
    }



    #region Static converters
    /// <summary>
    /// Shrinks a bound height by 70, e.g. 500 becomes 430. The value must be a boxed double or the
    /// cast throws. ConvertBack is unsupported, so the binding must be one-way.
    /// </summary>
    public class HeightConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (((double)value - 70));
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Subtracts 580 from a bound double: 800 gives 220, and anything under 580 goes negative (500
    /// gives -80). It is one-way only, like HeightConverter.
    /// </summary>
    public class ChatHeightConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (((double)value - 580));
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }


    #endregion

    #region Static

    public static class Extensions
    {
        /// <summary>
        /// Reads an element's Tag as an int by parsing its ToString text. A null Tag parses "0" and
        /// gives 0; text that isn't an integer, such as "abc" or the 3.5 from a double Tag, also
        /// gives 0. A Tag of 42 or "42" gives 42.
        /// </summary>
        public static int GetIntTag(this System.Windows.FrameworkElement el)
        {
            int result;
            if (!int.TryParse(el.Tag != null ? el.Tag.ToString() : "0", out result))
            {
                return 0;
            }
            return result;
        }

    }
    #endregion
}
