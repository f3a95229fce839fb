using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using IxroVio.Data;
using IxroVio.Data.PAYROLL;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Helpers;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// The case window's data and estimate pieces: (re)reading the case, its header, its pictures by kind and by
    /// precondition, the lines its line rules add, and the labor totals of its payroll tab
    /// </summary>
    public partial class CaseNewFlow
    {
        /// <summary>
        /// Reads the case's data again (pictures, lines and their params, parts, invoices) and keeps it for the tabs
        /// </summary>
        public async Task ReWrData()
        {
            if (env == null)
                return;
            env_data = await DataReader.ReadAddItems(env.Envelope_id);
            foreach (var d in env_data.dlist)
                d.param = env_data.dplist.Where(i => i.db_reference == d.db_reference).ToList();
            add_info = env_data.addList;
            env.add_info = env_data.addList;
            if (env_data.dlist.Count > 0)
                env.det_list = env_data.dlist;
            invlist = env_data.invoices;
            prlist = env_data.invoices.SelectMany(i => i.Items).ToList();
            NewOrder = GetOrder();
        }

        /// <summary>
        /// The case's pictures in the order they are shown: by kind, precondition, then the time they were taken
        /// </summary>
        public List<AddInfoItem> GetOrder()
        {
            return (add_info ?? new List<AddInfoItem>()).OrderBy(i => i.type).ThenBy(i => i.prec_id).ThenBy(i => i.updated).ThenBy(i => i.id).ToList();
        }

        /// <summary>
        /// The case's header: RO, claim, VIN, insurance, owner and the amounts it owes
        /// </summary>
        private void GenData()
        {
            if (env == null)
                return;
            LBL_RO.Text = env.env_no;
            EnvId.Content = env.Envelope_id.ToString();
            // the VIN in its three parts: maker (WMI), vehicle (VDS), serial (VIS)
            string vin = env.Vin ?? "";
            labelVin.Text = vin.Length > 3 ? vin.Substring(0, 3) : vin;
            labelVin2.Text = vin.Length > 3 ? vin.Substring(3, Math.Min(6, vin.Length - 3)) : "";
            labelVin3.Text = vin.Length > 9 ? vin.Substring(9) : "";
            LBL_CLAIM.Text = env.claim;
            LBL_PLATE.Text = env.plate;
            LBL_ESTID.Text = env.efid;
            LBL_INS.Text = env.insurance_id > 0 ? DefaultData.Instance.GetInsName(env.insurance_id) : env.ins_name;
            LBL_CRTD.Text = env.create_date.ToString("MM/dd/yyyy");
            lblUpdt.Text = env.database_date.ToString("MMM dd, yyyy");
            lblArch.Text = env.transmit_date.ToString("MMM dd, yyyy");
            CustomerFname.Content = env.OwnerName;
            LBL_NAME.Text = env.OwnerName;
            Phone.Text = env.OwnerPhone;
            Phone.Tag = env.OwnerPhone;
            Email.Text = env.Email;
            Email.Tag = env.Email;
            LBL_DED.Content = "$" + env.deductable.ToString("F2");
            LBL_BETT.Content = "$" + env.bett_amnt.ToString("F2");
            LBL_PREVPAY.Content = env.GetParam("prev_pay", out string prev) && !string.IsNullOrEmpty(prev) ? "$" + prev : "";
            LBL_COR.Content = env.owners.Count > 0 ? string.Join(", ", env.owners.Select(o => o.Name)) : "";
        }

        /// <summary>
        /// Shows the case's pictures of one kind (add_info type), by the day they were taken
        /// </summary>
        public async Task DrawAddInfo(int type)
        {
            if (env == null)
                return;
            if (add_info == null)
                await ReWrData();
            NewOrder = GetOrder();
            MainScroll.Children.Clear();
            temp_grid = new StackPanel();
            MainScroll.Children.Add(temp_grid);
            foreach (var day in NewOrder.Where(i => i.type == type).GroupBy(i => i.updated.Date).OrderByDescending(g => g.Key))
            {
                string title = day.Key.ToString("MM/dd/yyyy");
                AddPictureGroup(title, day.Select(a => (a, a.note)));
            }
        }

        /// <summary>
        /// Shows the case's precondition pictures (kind 0) under their precondition, those of none under "Other"
        /// </summary>
        public async Task DrawPrecondition()
        {
            if (env == null)
                return;
            if (add_info == null)
                await ReWrData();
            NewOrder = GetOrder();
            MainScroll.Children.Clear();
            temp_grid = new StackPanel();
            MainScroll.Children.Add(temp_grid);
            var pics = NewOrder.Where(i => i.type == 0).ToList();
            var precs = env_data != null ? env_data.plist : new List<PrecItem>();
            foreach (var p in precs.OrderBy(i => i.idx))
            {
                var mine = pics.Where(a => a.prec_id == p.prec_id).ToList();
                if (mine.Count > 0)
                    AddPictureGroup(p.desc + " (" + mine.Count + "/" + p.pictures_to_make + ")", mine.Select(a => (a, p.code)));
            }
            var other = pics.Where(a => !precs.Any(p => p.prec_id == a.prec_id)).ToList();
            if (other.Count > 0)
                AddPictureGroup("Other", other.Select(a => (a, a.note)));
        }

        // a title (searched by its Tag) and the pictures under it; the thumbnails are read in the background
        private void AddPictureGroup(string title, IEnumerable<(AddInfoItem pic, string label)> pics)
        {
            temp_grid.Children.Add(new Label { Content = title, Tag = title, Foreground = "#FFF".ToBrush() });
            temp_wp = new WrapPanel();
            foreach (var (pic, label) in pics)
            {
                var pad = new ImagePad { Tag = pic, Width = 180, Height = 140, Margin = new Thickness(3) };
                pad.Lbl.Content = label ?? "";
                pad.INote.Text = pic.note ?? "";
                temp_wp.Children.Add(pad);
                string thumb = "/dl/" + pic.type + "/" + env.Envelope_id + "/" + pic.reference + "/" + (pic.file ?? "").Replace(".jpg", "_m");
                Task.Run(() =>
                {
                    if (ImageCacheHelper.GetImageFromCache(thumb, out System.Drawing.Image img, true))
                    {
                        var src = ImageCacheHelper.GetImageStream(img);
                        Dispatcher.BeginInvoke(new Action(() => pad.IMG.Source = src));
                    }
                });
            }
            temp_grid.Children.Add(temp_wp);
        }

        /// <summary>
        /// Adds under the estimate's lines those that the company's line rules want and the estimate lacks
        /// </summary>
        private void AddRuleLines()
        {
            Dispatcher.Invoke(() =>
            {
                foreach (var r in STackTAble.Children.OfType<CaseFlowDetRow>().Where(r => r.est_rule != null).ToList())
                    STackTAble.Children.Remove(r);
                var lines = STackTAble.Children.OfType<CaseFlowDetRow>().Where(r => r.detail != null).Select(r => r.detail).ToList();
                foreach (var tpl in CaseEstimate.RuleLinesToAdd(lines, DefaultData.Instance.EstLineRuleTpls, DefaultData.Instance.EstLineRules))
                    STackTAble.Children.Add(new CaseFlowDetRow(tpl));
            });
        }

        /// <summary>
        /// The estimate's hours per labor type and per assigned user (EstimateTotals.GetTotalLines) of the case's lines
        /// </summary>
        private Dictionary<int, Dictionary<int, double>> GetTotalLines(Dictionary<int, Dictionary<int, double>> alllabdata,
            out Dictionary<string, Dictionary<int, double>> ltypetotal, ref Dictionary<int, Dictionary<string, Dictionary<int, double>>> byltypedata)
        {
            return EstimateTotals.GetTotalLines(env.det_list, alllabdata, out ltypetotal, ref byltypedata);
        }

        private void SetNegativeByUser(Dictionary<int, Dictionary<string, Dictionary<int, double>>> byltypedata, List<PayRollItem> det_payrolls)
        {
            EstimateTotals.SetNegativeByUser(byltypedata, det_payrolls);
        }
    }
}
