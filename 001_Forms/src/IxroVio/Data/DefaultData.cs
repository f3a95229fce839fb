using IxroVio.Data.DataInfo;
using IxroVio.Data.EstimateRules;
using IxroVio.Data.PAYROLL;
using IxroVio.Data.Reports;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace IxroVio.Data
{
    /// <summary>
    /// The in-memory cache of what DataReader loads from the server (cases, details, params, parts,
    /// invoices, payrolls, users, ...) and the server addresses and local folders.
    /// </summary>
    public partial class DefaultData
    {
        public static DefaultData _instance;
        public static DefaultData Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DefaultData();
                }
                return _instance;
            }
            set
            {
                _instance = value;
            }
        }

        /// <summary>
        /// The back-end server; after sign-in SessionInfo.Instance.GetActiveIp().URL
        /// </summary>
        public string URI = "http://127.0.0.1:18080";
        /// <summary>
        /// The shared service server
        /// </summary>
        public string SURI = "http://127.0.0.1:18080/";
        public string cFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "IxroVio");
        public string cFolderLog => Path.Combine(cFolder, "Log");

        public List<WFItem> items = new List<WFItem>();
        public List<WFItem> workItems = new List<WFItem>();
        public List<WFItemParam> items_params = new List<WFItemParam>();
        public List<StatUSHistory> h_stat = new List<StatUSHistory>();
        public List<StatUSHistory> knw_stat = new List<StatUSHistory>();
        public List<DetailItem> all_details = new List<DetailItem>();
        public List<DetailItemParam> details_params = new List<DetailItemParam>();
        public List<CustomDetail> CustomDetails = new List<CustomDetail>();
        public List<WHPart> parts_list = new List<WHPart>();
        public List<WHPartParam> parts_param_list = new List<WHPartParam>();
        public List<WHMaterialItem> wh_materials = new List<WHMaterialItem>();
        public List<StaitmenInfo> StaitList = new List<StaitmenInfo>();
        public List<StaitmentItem> StaitListItems = new List<StaitmentItem>();
        public List<CaseNotes> CaseNotes = new List<CaseNotes>();
        public List<DMessage> DMeassages = new List<DMessage>();
        public List<EstMEssage> est_messages = new List<EstMEssage>();
        public List<IReportException> ReportExceptions = new List<IReportException>();
        public List<PayRollException> pex_items = new List<PayRollException>();
        public List<PayRollItem> payroll_items = new List<PayRollItem>();
        public List<WHInvoice> whInvoices = new List<WHInvoice>();
        public List<InvoicePic> InvPiclist = new List<InvoicePic>();
        public List<EstCasePayment> payments = new List<EstCasePayment>();
        public List<RentalCar> rentals = new List<RentalCar>();
        public List<UsersParam> users_params = new List<UsersParam>();
        public List<EstLineRule> EstLineRules = new List<EstLineRule>();
        public List<EstLineRuleTpl> EstLineRuleTpls = new List<EstLineRuleTpl>();
        public List<Persons> users = new List<Persons>();
        public List<Persons> estim = new List<Persons>();
        public List<Persons> bodytech = new List<Persons>();
        public List<Persons> painters = new List<Persons>();
        public List<Persons> auditors = new List<Persons>();
        public List<InsuranceInfo> Insurances = new List<InsuranceInfo>();
        public List<OperationTypes> OperationTypes = new List<OperationTypes>();
        public List<ZeroLaborException> ZeroLaborExceptions = new List<ZeroLaborException>();
        public List<int> CompleteStatuses = new List<int>();
        public ListStat StatList = new ListStat();

        public LaborPayment DefaultLaborPay => WFSettings.Instance.DefaultLaborPay;

        public bool GetItem(long envelope_id, out WFItem item, bool work = false, bool load_details = true)
        {
            item = items.FirstOrDefault(i => i.Envelope_id == envelope_id);
            if (item == null && work)
            {
                item = workItems.FirstOrDefault(i => i.Envelope_id == envelope_id);
            }
            if (item != null && load_details && item.det_list.Count == 0)
            {
                item.det_list = GetDetails(envelope_id);
            }
            return item != null;
        }

        public List<DetailItem> GetDetails(long envelope_id)
        {
            var list = all_details.Where(i => i.envelope_id == envelope_id).ToList();
            foreach (var d in list)
            {
                d.param = details_params.Where(i => i.envelope_id == envelope_id && i.db_reference == d.db_reference).ToList();
            }
            return list;
        }

        public List<WFItemParam> GetWFitemParam(long envelope_id)
        {
            return items_params.Where(i => i.envelope_id == envelope_id).ToList();
        }

        public void SetCaseParam(long envelope_id, string param, string value)
        {
            var p = items_params.FirstOrDefault(i => i.envelope_id == envelope_id && i.param == param);
            if (p == null)
            {
                items_params.Add(new WFItemParam() { envelope_id = envelope_id, param = param, value = value });
            }
            else
            {
                p.value = value;
            }
        }

        public bool GetCaseParam(long envelope_id, string param, out string value)
        {
            var p = items_params.FirstOrDefault(i => i.envelope_id == envelope_id && i.param == param);
            value = p == null ? "" : p.value;
            return p != null;
        }

        /// <summary>
        /// Marks a part line as cut in (or not) in the cache, as DataReader.SetCutInParam does on the server
        /// </summary>
        public Task SetCutIn(DetailItem det, bool cut_in)
        {
            var p = det.param.FirstOrDefault(i => i.param == "cut_in");
            if (p == null)
            {
                p = new DetailItemParam() { envelope_id = det.envelope_id, db_reference = det.db_reference, param = "cut_in" };
                det.param.Add(p);
                details_params.Add(p);
            }
            p.value = cut_in.ToString();
            return Task.CompletedTask;
        }

        public List<WHPart> GetParts(long envelope_id)
        {
            return parts_list.Where(i => i.envelope_id == envelope_id).ToList();
        }

        public List<StaitmentItem> GetStaits(long envelope_id)
        {
            return StaitListItems.Where(i => i.envelope_id == envelope_id).ToList();
        }

        public List<CaseNotes> GetCaseNotes(long envelope_id)
        {
            return CaseNotes.Where(i => i.envelope_id == envelope_id).ToList();
        }

        /// <summary>
        /// Marks (or unmarks) a detail line as assigned to a user
        /// </summary>
        public void SetAssignUserTODetail(long envelope_id, int user_id, int db_reference, bool isChecked)
        {
            var p = details_params.FirstOrDefault(i => i.envelope_id == envelope_id && i.db_reference == db_reference && i.param == "assigned_user");
            if (!isChecked)
            {
                if (p != null && p.value == user_id.ToString())
                {
                    details_params.Remove(p);
                }
                return;
            }
            if (p == null)
            {
                details_params.Add(new DetailItemParam() { envelope_id = envelope_id, db_reference = db_reference, param = "assigned_user", value = user_id.ToString() });
            }
            else
            {
                p.value = user_id.ToString();
            }
        }

        public void DeleteEstLine(long envelope_id, int db_reference, int est_type)
        {
            all_details.RemoveAll(i => i.envelope_id == envelope_id && i.db_reference == db_reference && i.est_type == est_type);
        }

        public void SetEstSystem(long envelope_id, string system)
        {
            if (GetItem(envelope_id, out WFItem item, true, false))
            {
                item.EstSystem = system;
            }
        }

        /// <summary>
        /// Takes a case's full data (ReadAddItems) into the cache in place of what it held for that case
        /// </summary>
        public void AddCaseDet(long envelope_id, AddData data)
        {
            all_details.RemoveAll(i => i.envelope_id == envelope_id);
            all_details.AddRange(data.dlist);
            details_params.RemoveAll(i => i.envelope_id == envelope_id);
            details_params.AddRange(data.dplist);
            items_params.RemoveAll(i => i.envelope_id == envelope_id);
            items_params.AddRange(data.case_params);
            parts_list.RemoveAll(i => i.envelope_id == envelope_id);
            parts_list.AddRange(data.parts);
            whInvoices.RemoveAll(i => i.envelope_id == envelope_id);
            whInvoices.AddRange(data.invoices);
            payments.RemoveAll(i => i.envelope_id == envelope_id);
            payments.AddRange(data.payments);
            UpdatePayrolls(data.payroll);
        }

        public void SetPartParam()
        {
            foreach (var part in parts_list)
            {
                part.Param = parts_param_list.Where(i => i.part_id == part.id).ToList();
            }
        }

        public void UpdateWhParts(List<WHMaterialItem> list)
        {
            wh_materials = list;
        }

        /// <summary>
        /// Store materials whose part number is the OEM or the alternative number
        /// </summary>
        public int GetSimilarWHPart(string oem, out List<WHMaterialItem> found, string alt = "")
        {
            string o = (oem ?? "").Trim().ToUpper();
            string a = (alt ?? "").Trim().ToUpper();
            found = wh_materials.Where(i => !string.IsNullOrEmpty(i.ref_num)
                && ((o != "" && i.ref_num.Trim().ToUpper() == o) || (a != "" && i.ref_num.Trim().ToUpper() == a))
                && i.qty > 0).ToList();
            return found.Count;
        }

        public bool CheckZeroLaborException(string description, string operation, int ins_id)
        {
            return ZeroLaborExceptions.Any(i => i.operation == operation
                && (i.ins_id == -1 || i.ins_id == ins_id)
                && !string.IsNullOrEmpty(i.name) && (description ?? "").ToUpper().Contains(i.name.ToUpper()));
        }

        /// <summary>
        /// True when an invoice of the case was saved with a part price difference
        /// </summary>
        public bool GetPPDStatus(long envelope_id)
        {
            return whInvoices.Where(i => i.envelope_id == envelope_id)
                .Any(i => i.Params.Any(p => p.param == "part_price_difference" && p.value.ToLower() == "true"));
        }

        public void SetInvParam(WHInvoiceParam param)
        {
            var inv = whInvoices.FirstOrDefault(i => i.id == param.invoice_id);
            if (inv == null) return;
            var p = inv.Params.FirstOrDefault(i => i.param == param.param);
            if (p == null)
            {
                inv.Params.Add(param);
            }
            else
            {
                p.value = param.value;
            }
        }

        public void DelInvParam(WHInvoiceParam param)
        {
            var inv = whInvoices.FirstOrDefault(i => i.id == param.invoice_id);
            inv?.Params.RemoveAll(i => i.param == param.param);
        }

        public void UpdateInvPics(List<InvoicePic> list)
        {
            foreach (var pic in list)
            {
                InvPiclist.RemoveAll(i => i.id == pic.id);
                InvPiclist.Add(pic);
            }
        }

        public void AddPaymnet(EstCasePayment payment)
        {
            payments.RemoveAll(i => i.id == payment.id);
            payments.Add(payment);
        }

        public void AddPayRollItem(PayRollItem item)
        {
            payroll_items.RemoveAll(i => i.id == item.id);
            payroll_items.Add(item);
        }

        public void UpdatePayrolls(List<PayRollItem> list)
        {
            foreach (var item in list)
            {
                AddPayRollItem(item);
            }
        }

        public void DelPex(PayRollException item)
        {
            pex_items.RemoveAll(i => i.id == item.id);
        }

        public void DelRepex(ReportExceptionItem item)
        {
            ReportExceptions.RemoveAll(i => i is ReportExceptionItem r && r.id == item.id);
        }

        public void SetUserParams(UsersParam p)
        {
            users_params.RemoveAll(i => i.user_id == p.user_id && i.param == p.param);
            users_params.Add(p);
        }

        public async Task AddEstMessages(List<EstMEssage> list)
        {
            await Task.Run(() =>
            {
                lock (est_messages)
                {
                    foreach (var m in list)
                    {
                        est_messages.RemoveAll(i => i.id == m.id);
                        est_messages.Add(m);
                    }
                }
            });
        }

        /// <summary>
        /// The case with the same claim number, 0 when none
        /// </summary>
        public long FindSaneClaim(string claim)
        {
            if (string.IsNullOrWhiteSpace(claim)) return 0;
            var item = items.FirstOrDefault(i => (i.claim ?? "").Trim().ToUpper() == claim.Trim().ToUpper());
            return item == null ? 0 : item.Envelope_id;
        }

        /// <summary>
        /// The users who are none of the estimators, body techs, painters and auditors
        /// </summary>
        public List<Persons> GetOtherUser()
        {
            var grouped = estim.Concat(bodytech).Concat(painters).Concat(auditors).Select(i => i.user_id).ToList();
            return users.Where(i => !grouped.Contains(i.user_id)).ToList();
        }

        /// <summary>
        /// The company's users; only_active leaves out the disabled ones
        /// </summary>
        public List<Persons> GetUsers(bool only_active)
        {
            return users.Where(i => !only_active || !i.disabled).ToList();
        }

        public string GetNameOfUser(int user_id)
        {
            var p = users.FirstOrDefault(i => i.user_id == user_id);
            return p == null ? "" : ((p.name ?? "") + " " + (p.lname ?? "")).Trim();
        }

        public string GetInsName(int ins_id)
        {
            var ins = Insurances.FirstOrDefault(i => i.id == ins_id);
            return ins == null ? "" : ins.name;
        }

        /// <summary>
        /// The hours of the estimate lines assigned to each user (detail param assigned_user) on the cases of the board
        /// </summary>
        public Dictionary<int, double> AssignedHours
        {
            get
            {
                var open = items.Select(i => i.Envelope_id).ToHashSet();
                var res = new Dictionary<int, double>();
                foreach (var p in details_params.Where(i => i.param == "assigned_user" && open.Contains(i.envelope_id)))
                {
                    var det = all_details.FirstOrDefault(d => d.envelope_id == p.envelope_id && d.db_reference == p.db_reference);
                    if (det == null || !int.TryParse(p.value, out int uid))
                        continue;
                    res[uid] = (res.TryGetValue(uid, out double h) ? h : 0) + Convert.ToDouble(det.mod_db_hours);
                }
                return res;
            }
        }

        /// <summary>
        /// When the user last opened the messages; every unread count shown drops to none
        /// </summary>
        public DateTime MsgReadDate = DateTime.MinValue;
        public void SetReadedMsg()
        {
            MsgReadDate = DateTime.Now;
            EvenManager.WFEventManager.Event(this, EvenManager.Events.SetUnreadMSG, 0);
        }

        /// <summary>
        /// Moves a case to a status: the cached case and its status history here, the case on the server
        /// (an edit of wf_status by the user, which the server keeps in the history too)
        /// </summary>
        public Task<bool> SetStatus(int status, long envelope_id, int pid = -1, string comment = "")
        {
            int from = 0;
            if (GetItem(envelope_id, out WFItem item, true, false))
            {
                from = item.Status;
                item.Status = status;
            }
            h_stat.Add(new StatUSHistory(0, envelope_id, DateTime.Now, SessionInfo.Instance.user_id, from, status, comment, 0, pid));
            var edit = new EditData();
            edit.SetField("wf_status", status.ToString());
            edit.SetField("act_user", SessionInfo.Instance.user_id.ToString());
            return DataReader.SaveEditData(envelope_id, edit);
        }

        /// <summary>
        /// The case's date of the last move is now
        /// </summary>
        public void Setdate(long envelope_id)
        {
            if (GetItem(envelope_id, out WFItem item, true, false))
            {
                item.transmit_date = DateTime.Now;
            }
        }

        /// <summary>
        /// Puts a person (estimator, body tech, painter, ... by type) on a case and saves the case's list of that type
        /// </summary>
        public Task<bool> SetPerson(Persons p, long envelope_id)
        {
            if (!GetItem(envelope_id, out WFItem item, true, false))
                return Task.FromResult(false);
            if (!item.BtEstList.Any(i => i.user_id == p.user_id && i.type == p.type))
                item.BtEstList.Add(p);
            return DataReader.SetBtEst(p.type, item, p.user_id, 1);
        }

        /// <summary>
        /// Takes a person off a case and saves the case's list of that type
        /// </summary>
        public Task<bool> DelPerson(Persons p, long envelope_id)
        {
            if (!GetItem(envelope_id, out WFItem item, true, false))
                return Task.FromResult(false);
            item.BtEstList.RemoveAll(i => i.user_id == p.user_id && i.type == p.type);
            return DataReader.SetBtEst(p.type, item, p.user_id, 0);
        }

        // QuickBooks (Desktop or Online) lists, read once by the QuickBooks windows and kept for the next ones
        public List<QBData.QBCustomers> listCustomers = new List<QBData.QBCustomers>();
        public List<QBData.QBInvoice> listQBInvoices = new List<QBData.QBInvoice>();
        public List<QBData.QBVendors> listVendors = new List<QBData.QBVendors>();
        public List<QBData.QBPaymentMethod> paymentMethods = new List<QBData.QBPaymentMethod>();
        public List<QBData.QBSaleReps> QBReps = new List<QBData.QBSaleReps>();
        public List<QBData.QBAccounts> QBAccounts = new List<QBData.QBAccounts>();
        public List<string> acclist = new List<string>();
        public string[] terms;
        public string[] taxs;
        public string[] QBitems;
        public string[] QBVias;

        /// <summary>
        /// The index in items of the QuickBooks item saved for an invoice line (WFSettings.QBItemsList), -1 when none
        /// </summary>
        public static int GetQBItem(int line, string[] items)
        {
            if (items == null || !WFSettings.Instance.QBItemsList.TryGetValue(line, out string item))
                return -1;
            return Array.IndexOf(items, item);
        }

        /// <summary>
        /// The invoice line (QBDataSngl) whose description holds the name and whose saved QuickBooks item is in items, -1 when none
        /// </summary>
        public static int GetItemLikeName(string name, string[] items)
        {
            for (int line = 1; line <= 13; line++)
            {
                if (QBDataSngl.Instance.GetLine(line).LDesc.ToUpper().Contains(name.ToUpper()) && GetQBItem(line, items) > -1)
                    return line;
            }
            return -1;
        }

        /// <summary>
        /// The case's QuickBooks invoice, in the cached case
        /// </summary>
        public void SetEnvInvNo(long envelope_id, string invoice_no)
        {
            if (GetItem(envelope_id, out WFItem item, true, false))
                item.invoice_no = invoice_no;
        }

        public List<EstCasePayment> GetPayments(WFItem env)
        {
            return payments.Where(i => i.envelope_id == env.Envelope_id).ToList();
        }

        /// <summary>
        /// The towing amount paid by a check, kept in the cached case's params
        /// </summary>
        public void SetCaseTow(long envelope_id, string param, string value) => SetCaseParam(envelope_id, param, value);

        /// <summary>
        /// The fields a customer message template can fill from the case ({Owner Name}, ...), and the company's own templates by name
        /// </summary>
        public static Dictionary<string, string> DefaultTemplate = new Dictionary<string, string>();
        public static Dictionary<string, string> CustomTemplate = new Dictionary<string, string>();

        // the schedule: a case's drop-off / pick-up date and its duration are case params, kept here and on the server

        /// <summary>
        /// The case param of a scheduled date: type 0 drop off, 1 pick up
        /// </summary>
        public static string ScheduleParam(int type) => type == 1 ? "sc_pick_up_date" : "sc_drop_off_date";

        public static Task<bool> SetScheduleDate(long envelope_id, DateTime date, int type)
        {
            string value = date.ToString();
            Instance.SetCaseParam(envelope_id, ScheduleParam(type), value);
            return DataReader.SetCaseParam(envelope_id, ScheduleParam(type), value);
        }

        /// <summary>
        /// How long the case's appointment takes, in minutes
        /// </summary>
        public static Task<bool> SetScheduleDur(long envelope_id, int minutes)
        {
            Instance.SetCaseParam(envelope_id, "sc_duration", minutes.ToString());
            return DataReader.SetCaseParam(envelope_id, "sc_duration", minutes.ToString());
        }

        /// <summary>
        /// Takes the case off the schedule: its drop-off and pick-up dates and duration, here and on the server
        /// </summary>
        public static async Task<bool> UnscheduleCase(long envelope_id)
        {
            bool ok = true;
            foreach (string param in new[] { ScheduleParam(0), ScheduleParam(1), "sc_duration" })
            {
                Instance.items_params.RemoveAll(i => i.envelope_id == envelope_id && i.param == param);
                ok &= await DataReader.DeleteCaseParam(envelope_id, param);
            }
            return ok;
        }

        /// <summary>
        /// The case's drop-off date, else its pick-up date; now when it is not scheduled
        /// </summary>
        public bool GetScheduleDate(WFItem env, out DateTime date)
        {
            date = DateTime.Now;
            for (int type = 0; type < 2; type++)
            {
                if (GetCaseParam(env.Envelope_id, ScheduleParam(type), out string v) && DateTime.TryParse(v, out DateTime d))
                {
                    date = d;
                    return true;
                }
            }
            return false;
        }

        public bool GetIntParam(long envelope_id, string param, out int value)
        {
            value = 0;
            return GetCaseParam(envelope_id, param, out string v) && int.TryParse(v, out value);
        }

        /// <summary>
        /// A role's name as the status config names it (the roles that see or move a bucket), else as UserRole does
        /// </summary>
        public static string GetRoleName(int role)
        {
            foreach (StatusItem s in StatusConfig.Instance.List)
            {
                var r = s.view_list.Concat(s.move_list).FirstOrDefault(i => i.role_id == role && !string.IsNullOrEmpty(i.role_name));
                if (r != null)
                    return r.role_name;
            }
            return Enum.IsDefined(typeof(UserRole), role) ? ((UserRole)role).ToString() : role.ToString();
        }

        /// <summary>
        /// The company's labor types (LAB, LAR, LAM, ...) as ReadConf loads them
        /// </summary>
        public List<LaborTypes> LaborTypes = new List<LaborTypes>();

        /// <summary>
        /// The company's users that are disabled
        /// </summary>
        public List<Persons> disabled_users => users.Where(i => i.disabled).ToList();

        /// <summary>
        /// Sets a param of an estimate line in the cache, as DataReader.SetDetParam does on the server
        /// </summary>
        public void SetDetParam(long envelope_id, int db_reference, string param, string value)
        {
            var p = details_params.FirstOrDefault(i => i.envelope_id == envelope_id && i.db_reference == db_reference && i.param == param);
            if (p == null)
                details_params.Add(new DetailItemParam() { envelope_id = envelope_id, db_reference = db_reference, param = param, value = value });
            else
                p.value = value;
        }

        /// <summary>
        /// Takes a param of an estimate line out of the cache, as DataReader.DeleteDetParam does on the server
        /// </summary>
        public void DeleteDetParam(long envelope_id, int db_reference, string param)
        {
            details_params.RemoveAll(i => i.envelope_id == envelope_id && i.db_reference == db_reference && i.param == param);
        }

        /// <summary>
        /// Takes a param of a case out of the cache, as DataReader.DeleteCaseParam does on the server
        /// </summary>
        public void DeleteCaseParam(long envelope_id, string param)
        {
            items_params.RemoveAll(i => i.envelope_id == envelope_id && i.param == param);
        }

        /// <summary>
        /// Puts the fields of a case edit (edit_case) into the cached case
        /// </summary>
        public void SaveEditData(long envelope_id, EditData edit)
        {
            if (!GetItem(envelope_id, out WFItem item, true, false))
                return;
            foreach (var f in edit.ListFields)
            {
                var v = f.Value ?? "";
                var name = (item.OwnerName ?? "").Split(new[] { ' ' }, 2);
                switch (f.Key)
                {
                    case "fname": item.OwnerName = (v + " " + (name.Length > 1 ? name[1] : "")).Trim(); break;
                    case "lname": item.OwnerName = (name[0] + " " + v).Trim(); break;
                    case "phone": item.OwnerPhone = v; break;
                    case "address": item.OwnerAddress = v; break;
                    case "year": if (int.TryParse(v, out int y)) item.Year = y; break;
                    case "make": item.Make = v; break;
                    case "model": item.Model = v; break;
                    case "vin": item.Vin = v; break;
                    case "claim": item.claim = v; break;
                }
            }
        }

        /// <summary>
        /// A param of a user (set_user_param), false when the user has none
        /// </summary>
        public bool GetUserParam(int user_id, string param, out string value)
        {
            var p = users_params.FirstOrDefault(i => i.user_id == user_id && i.param == param);
            value = p == null ? "" : p.value;
            return p != null;
        }

        /// <summary>
        /// The company's case check lists (ReadConf, kept by DataReader.SetCheckList)
        /// </summary>
        public List<CheckList.CaseCheckList> CaseCheckList = new List<CheckList.CaseCheckList>();

        /// <summary>
        /// The company's phone book (DataReader.GetPhones)
        /// </summary>
        public static List<PhoneBook> Phones = new List<PhoneBook>();

        /// <summary>
        /// Takes a reminder (AddReminder) out of the settings' reminders
        /// </summary>
        public static void RemoveReminder(ReminderItem item)
        {
            WFSettings.Instance.Reminders.Remove(item);
        }

        /// <summary>
        /// Puts a saved vendor's fields into the cached vendor of that id (or adds it)
        /// </summary>
        public void SaveVendor(SubletVendorItem vendor)
        {
            var v = SubletVendor.Instance.all_vendor_list.FirstOrDefault(i => i.vendor_id == vendor.vendor_id);
            if (v == null)
                SubletVendor.Instance.AddVendor(vendor);
            else if (v != vendor)
                v.Update(vendor);
        }

        /// <summary>
        /// The id of the insurance of that name (case ignored), null when there is none
        /// </summary>
        public int? GetInsId(string name)
        {
            var ins = Insurances.FirstOrDefault(i => string.Equals((i.name ?? "").Trim(), (name ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
            return ins?.id;
        }

        // warehouse: the store places (shelves, racks and their places within) parts are put to
        public List<EstStorePlace> StorePlaces = new List<EstStorePlace>();

        /// <summary>
        /// The description of a store place by its id ("" when there is no such place)
        /// </summary>
        public static string GetStorePlaceName(int id)
        {
            var place = Instance.StorePlaces.FirstOrDefault(i => i.id == id);
            return place == null ? "" : place.description;
        }

        // warehouse: the invoice lines checked for return (PartInvToolItem), returned together by WHReturnInvoicesWindow
        public List<WHInvoiceItem> return_whitems = new List<WHInvoiceItem>();

        /// <summary>
        /// The invoice lines checked for return; false when none is
        /// </summary>
        public bool GetReturnWHItems(out List<WHInvoiceItem> items)
        {
            items = return_whitems.ToList();
            return items.Count > 0;
        }

        public void DelReturnWHItem(WHInvoiceItem item)
        {
            return_whitems.Remove(item);
        }

        /// <summary>
        /// Takes a part (deleted on the server) and its params out of the cache
        /// </summary>
        public void DelWHPart(WHPart part)
        {
            parts_list.RemoveAll(i => i.id == part.id);
            parts_param_list.RemoveAll(i => i.part_id == part.id);
        }

        /// <summary>
        /// The cached parts get the use (receive) dates of the given ones
        /// </summary>
        public void UpdateUseDateWhParts(List<WHPart> parts)
        {
            foreach (var p in parts)
            {
                var mine = parts_list.FirstOrDefault(i => i.id == p.id);
                if (mine != null)
                    mine.date_use = p.date_use;
            }
        }

        /// <summary>
        /// A case as the part lists name it: RO, owner and vehicle ("" when the case is not loaded)
        /// </summary>
        public string GetCaseName(long envelope_id)
        {
            if (!GetItem(envelope_id, out WFItem item, true, false))
                return "";
            return (item.env_no + " " + item.OwnerName + " " + item.GetYMM()).Trim();
        }

        /// <summary>
        /// The vendor of a loaded invoice, 0 when it is not loaded
        /// </summary>
        public int GEtVendorOfInv(long invoice_id)
        {
            var inv = whInvoices.FirstOrDefault(i => i.id == invoice_id);
            return inv == null ? 0 : inv.vendor_id;
        }

        // payroll: the pay rate of a user (user param "rate"), 0 when the user has none
        public double GetRateUser(int user_id)
        {
            if (!GetUserParam(user_id, "rate", out string value))
                return 0;
            double.TryParse(value, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out double rate);
            return rate;
        }

        /// <summary>
        /// The loaded payroll lines dated within the two days (both whole days), the deleted ones left out
        /// </summary>
        public List<PayRollItem> GetPayrolls(DateTime d1, DateTime d2)
        {
            return payroll_items.Where(i => i.date >= d1.Date && i.date < d2.Date.AddDays(1) && i.status != (int)PayRollType.DELETED).ToList();
        }

        /// <summary>
        /// The payroll lines still to make on every loaded case: the hours of the estimate lines assigned to each user
        /// less what the user's saved lines of that labor type already hold
        /// </summary>
        public List<PayRollItem> GetEstimatePayRollItems()
        {
            var res = new List<PayRollItem>();
            foreach (var env in items.ToList())
            {
                res.AddRange(GetEstimatePayRollItemsWFItem(env, payroll_items.Where(i => i.envelope_id == env.Envelope_id).ToList()));
            }
            return res;
        }

        public List<PayRollItem> GetEstimatePayRollItemsWFItem(WFItem env, List<PayRollItem> saved)
        {
            var res = new List<PayRollItem>();
            var labors = Helpers.CaseHelper.GetNewPayRollLabors(GetDetails(env.Envelope_id));
            foreach (var lab in labors)
            {
                if (lab.Key <= 0)
                    continue;
                double paid;
                double hours = Helpers.PaymentHelper.GetPaymentHours(lab.Value.labor_type, env.Envelope_id, lab.Value.hours, saved, lab.Key, out paid);
                if (hours == 0)
                    continue;
                double rate = GetRateUser(lab.Key);
                res.Add(new PayRollItem()
                {
                    envelope_id = env.Envelope_id,
                    user_id = lab.Key,
                    labor_type = lab.Value.labor_type,
                    hours = hours,
                    rate = rate,
                    amnt = hours * rate,
                    status = (int)PayRollType.NEW,
                    env_no = env.env_no,
                    vehicle = env.GetYMMShort(),
                    Details = lab.Value.det_list,
                });
            }
            return res;
        }

        /// <summary>
        /// The negative balances (users paid more than their lines give) as negative payroll lines of today
        /// </summary>
        public List<PayRollItem> GetOldNegativePayrolls(List<EstPayRollItem> list)
        {
            return list.Where(i => i.hours < 0).Select(i => new PayRollItem()
            {
                envelope_id = i.envelope_id,
                user_id = i.user_id,
                labor_type = i.labor_type,
                hours = i.hours,
                rate = i.rate,
                amnt = i.amnt,
                status = 3,
                date = DateTime.Today,
                env_no = i.env_no,
                vehicle = i.vehicle,
                comment = "balance of " + i.date.ToString("MM/dd/yyyy"),
            }).ToList();
        }

        /// <summary>
        /// The vehicle of a loaded case ("" when it is not loaded)
        /// </summary>
        public string GetCar(long envelope_id)
        {
            return GetItem(envelope_id, out WFItem item, true, false) ? item.GetYMMShort() : "";
        }

        /// <summary>
        /// True when paying the hours would take the user's paid hours of that labor on the case (rest) past the
        /// hours of the case's estimate lines assigned to the user (amount)
        /// </summary>
        public bool CheckOverPaid(long envelope_id, int user_id, string labor_type, double hours, out double amount, out double rest)
        {
            string lab = (labor_type ?? "").Trim().ToUpper();
            amount = 0;
            foreach (var d in GetDetails(envelope_id).Where(i => (i.labor_type ?? "").Trim().ToUpper() == lab))
            {
                if (d.GetIntParam("assigned_user", out int uid) && uid == user_id)
                    amount += Convert.ToDouble(d.mod_db_hours > 0 ? d.mod_db_hours : d.db_hours);
            }
            rest = hours + payroll_items.Where(i => i.envelope_id == envelope_id && i.user_id == user_id
                && (i.labor_type ?? "").Trim().ToUpper() == lab && i.status == (int)PayRollType.WORKED_PAID).Sum(i => i.hours);
            amount = Math.Round(amount, 2);
            rest = Math.Round(rest, 2);
            return rest > amount;
        }

        public void DeletePayRoll(PayRollItem item)
        {
            payroll_items.RemoveAll(i => i.id == item.id);
        }

        /// <summary>
        /// The folder where opened server files are written for the program that shows them
        /// </summary>
        public string cFolderTemp => Path.Combine(cFolder, "Temp");

        /// <summary>
        /// The description of an operation code (as the company's operation types name it), else the code
        /// </summary>
        public static string GetOperTypeName(string code)
        {
            var t = Instance.OperationTypes.FirstOrDefault(i => i.code == code);
            return t == null ? code : t.description;
        }

        /// <summary>
        /// The description of a labor type code (LAB, LAR, ...), else the code
        /// </summary>
        public static string GetLaborTypeName(string code)
        {
            var t = Instance.LaborTypes.FirstOrDefault(i => i.code == code);
            return t == null ? code : t.description;
        }
    }
}
