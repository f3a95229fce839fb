/*
 * Holds the application's settings as one shared instance that is saved to and loaded from a JSON
 * file with Newtonsoft.Json. Instance builds a defaulted object on first access. Read swaps in a
 * deserialized copy and then runs SetDefaults to refill empty or zero values, while Save
 * serializes whatever Instance currently holds. Both swallow every exception, so a missing or
 * malformed file leaves the current Instance as it was. Normilize and SetDefaults remove repeated
 * entries from lists, and NonSoundStat is managed through an add/remove method and a lookup
 * method.
 */
using IxroVio.Data.DataInfo;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;

namespace IxroVio.Data
{
    public class WFSettings
    {

        /// <summary>
        /// Public, so it can also be assigned directly; a null here makes the next Instance get
        /// build a fresh defaulted object.
        /// </summary>
        public static WFSettings _instance;
        public static WFSettings Instance
        {
            set
            {
                _instance = value;
            }
            get
            {
                // Lazy creation with no locking. The first get, or the first one after _instance
                // becomes null, runs the dflt=true constructor, so CustomECD, labor pay and
                // WorkDays are filled.
                if (_instance == null)
                {

                    _instance = new WFSettings(true);
                }
                return _instance;
            }
        }
        /// <summary>
        /// Timer For Task and Reminders intrval in minuts
        /// </summary>
        public int TaskTimerInterval { get; set; } = 10;
        public int TouchTime { get; set; }
        public int TimeZone { get; set; }
        public int DaysRead { get; set; }
        public string FolderCache { get; set; }
        public bool ShowDeduct { get; internal set; }
        public int dfc { get; set; }
        public bool ShowImageOnCard { get; set; }
        public bool PlaySound { get; set; }
        public int StartDelay { get; set; }
        public string AppFolder { get; set; }
        // kept boxed, default 0,0,1000,800, so that the settings (and MultiPostSend, which reads dfc) load without WPF
        private object thinklles, fixedThinklles;
        /// <summary>
        /// While the backing field is still null the pattern test fails and a new default Thickness
        /// is returned on each read; only the setter stores a value.
        /// </summary>
        public Thickness Thinklles { get => thinklles is Thickness t ? t : new Thickness(0, 0, 1000, 800); set => thinklles = value; }
        public Thickness FixedThinklles { get => fixedThinklles is Thickness t ? t : new Thickness(0, 0, 1000, 800); set => fixedThinklles = value; }
        public bool UseFixedThinklles { get; set; }
        public bool CardWideImg { get; set; }

        public AsteriskData AsteriskInfo { get; set; }
        /// <summary>
        /// Asterisk connection settings, nested so they serialize as one JSON object under
        /// AsteriskInfo; the constructor supplies loopback address, port 5038 and the from-internal
        /// context.
        /// </summary>
        public class AsteriskData
        {
            public string login { get; set; }
            public string pass { get; set; }
            public string ip { get; set; }
            public int port { get; set; }
            public bool Connecting { get; set; }
            public string extend { get; set; }
            public string OutContext { get; set; }
            public string tech { get; set; } = "SIP";
            public bool ShowMainCall { get; set; }

            public bool ShowMainCallOnlyMy { get; internal set; }

            public AsteriskData()
            {
                extend = "";
                OutContext = "from-internal";
                login = "asterisk";
                pass = "asterisk";
                ip = "127.0.0.1";
                port = 5038;
                Connecting = false;
                ShowMainCall = false;
            }
        }

        public string QBFile { get; set; }
        /// <summary>
        /// Public fields such as this one are serialized by Newtonsoft.Json alongside properties,
        /// so they persist through Save and Read.
        /// </summary>
        public Dictionary<int, string> QBItemsList = new Dictionary<int, string>();
        public string QBReqFile = "QBReqMemoryFile";
        public string QBResFile = "QBResMemoryFile";
        public string QBOnlineFile = "QBOnlineFile";
        public int QBItemsListCheck { get; set; }

        /// <summary>
        /// Delay before change RO
        /// </summary>
        public int ChangeDelay { get; set; } = 1000;
        /// <summary>
        /// True for any positive ChangeDelay, false for 0 or a negative value; after Read it is
        /// always true because SetDefaults forces ChangeDelay to 1000.
        /// </summary>
        public bool DelayOn => ChangeDelay > 0;

        public bool QBEnable { get; set; }
        public bool ZoomOver { get; set; }
        public string QBSaleTax { get; set; }
        public string QBSubtotal { get; set; }
        public string QBCountyTax { get; set; }
        public string QBNonTax { get; set; }
        public bool ShowNotifColumns { get; set; } = true;
        public double PartsFoundDelta { get; set; }
        public double QBMaxDiference = 50;

        public bool MitchellEnable { get; set; }
        public string ECDMessage { get; set; }
        public bool EnableNotify { get; set; } = true;
        public bool EnableReminder { get; set; }
        public string ECDMitchellMessage { get; set; }
        public bool OverTask { get; set; }
        public bool AskTOMove { get; set; }
        public string LocalCamIP { get; set; }
        public int LocalCamPort { get; set; }
        /// <summary>
        /// Unlike WorkDays this list is reused and appended to on load, which adds nothing extra
        /// because it starts empty; SetDefaults also drops repeats.
        /// </summary>
        public List<int> CustomECD = new List<int>();
        public bool SetAssigLabor { get; set; }
        public bool ShowHours { get; set; }
        public LaborPayment DefaultLaborPay = new LaborPayment();
        /// <summary>
        /// Replace makes the deserializer build a new list; without it saved days would be appended
        /// to the initializer's values, so a saved [0,1,2] would load as [0,1,2,3,4,0,1,2].
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<int> WorkDays = new List<int>() { 0, 1, 2, 3, 4 };
        public string WorkFrom = "9:00";
        public string WorkTill = "17:00";
        public int WorkMinute = 15;
        public int WorkCSR = 3;
        public List<ReminderItem> Reminders = new List<ReminderItem>();
        public bool EnableOCR { get; set; }

        /// <summary>
        /// Keeps the first LaborPaymentItem of each LaborType and drops later ones, so LAB 44, LAR
        /// 44, LAB 50 becomes LAB 44, LAR 44. WorkDays then loses repeats with order kept, so
        /// [0,1,1,4] becomes [0,1,4].
        /// </summary>
        public void Normilize()
        {
            // Both passes share one try, so an exception in the labor pass, such as a null
            // DefaultLaborPay, skips the WorkDays pass and is silently ignored.
            try
            {



                List<LaborPaymentItem> tmp = new List<LaborPaymentItem>();
                foreach (var item in DefaultLaborPay.List)
                {
                    var itm = tmp.FirstOrDefault(i => i.LaborType == item.LaborType);
                    if (itm == null)
                    {
                        tmp.Add(item);
                    }
                }
                DefaultLaborPay.List = tmp;

                List<int> r = new List<int>();
                foreach (var w in WorkDays)
                {
                    if (!r.Contains(w))
                        r.Add(w);
                }
                WorkDays = r;
            }
            catch (Exception ex)
            {

            }
        }

        public bool EnableVoiceComm { get; set; }
        public bool SensorTab { get; set; }
        public bool WFRView { get; set; }
        public bool SlackLog { get; set; }
        public bool DFRView { get; set; }
        public bool DragOrdering { get; set; }
        public bool DoNotMaximize { get; set; }
        /// <summary>
        /// Language av work win
        /// </summary>
        public string language { get; set; } = "EN";
        public bool QBOnlineEnabled { get; set; }
        public bool CheckMissStats { get; set; } = true;
        public bool ChecknotProcessed { get; set; } = true;
        public bool QBOnlineSetDocNo { get; set; } = true;
        public bool ShowSMSCalls { get; set; } = true;
        public string QBTemplate { get; set; } = "Intuit Product Invoice";
        /// <summary>
        /// Disable new sounds if RO will have this status  - local
        /// </summary>
        public List<int> NonSoundStat = new List<int>();
        public bool ShowNotPaid { get; set; } = true;
        public bool CheckAssignedHours { get; set; }
        public int WorkTime { get; set; } = 8;
        public bool ScheduleMarks { get; set; } = true;
        public string InvoiceCacheFolder { get; set; } = "InvoicesCache";
        public double TaxAmnt = 7;
        public Dictionary<int, int> DefInsure = new Dictionary<int, int>();
        /// <summary>
        /// Used by new WFSettings() and by Newtonsoft.Json during Read; it sets nothing beyond
        /// member initializers, which is why SetDefaults runs after deserialization.
        /// </summary>
        public WFSettings()
        {

        }
        /// <summary>
        /// Sets the scalar defaults for every instance. With dflt true it also fills CustomECD with
        /// 3 through 10, installs the default labor pay and resets WorkDays to 0 through 4.
        /// </summary>
        public WFSettings(bool dflt = false)
        {

            AsteriskInfo = new AsteriskData();
            AppFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

            PlaySound = true;
            ShowDeduct = false;
            ShowImageOnCard = true;
            ShowNotifColumns = true;
            SetAssigLabor = true;
            QBSaleTax = "6% Sales and Use Tax";
            QBSubtotal = "Subtotal";
            QBCountyTax = "1% Sales Tax";
            TouchTime = 5;
            TimeZone = 0;
            DaysRead = 30;
            ChangeDelay = 1000;
            StartDelay = 0;
            FolderCache = "ImageCache";
            dfc = 0;
            PartsFoundDelta = 0;
            QBItemsListCheck = 0;
            CardWideImg = false;
            QBEnable = false;
            ZoomOver = false;
            MitchellEnable = true;
            EnableReminder = false;
            OverTask = false;
            AskTOMove = false;
            // The @ prefix keeps each \n as two literal characters rather than a line break, and
            // SetDefaults falls back to this same text.
            ECDMessage = @"Cost of repair {COR} \n ECD {ECD} \n Deductible {DED} \n Betterment {BET}";
            ECDMitchellMessage = @"Message sent to customer {PHONE} {DAY}/{MOUNTH}  {TIME} \n Cost of repair {COR} \n ECD {ECD} \n Deductible {DED} \n Betterment {BET}";

            LocalCamIP = "127.0.0.1";
            LocalCamPort = 6348;
            if (dflt)
            {

                CustomECD = new List<int>();
                CustomECD.AddRange(new List<int>() { 3, 4, 5, 6, 7, 8, 9, 10 });
                SetDefaultPay();
                WorkDays = new List<int>() { 0, 1, 2, 3, 4 };



            }

        }

        /// <summary>
        /// Replaces DefaultLaborPay outright with five labor types, LAM at 65 and the others at 44,
        /// plus empty file names. The dflt constructor calls it, and so does SetDefaults when the
        /// loaded list is empty.
        /// </summary>
        public void SetDefaultPay()
        {
            DefaultLaborPay = new LaborPayment()
            {
                FileName = "",
                FileNameTax = "",
                LaborTaxPost = 6,
                LaborTaxPre = 7,
                LaborTaxPrePostAmnt = 5000,
                List = new List<LaborPaymentItem>()
                {
                    new LaborPaymentItem(){ LaborType = "LAB", LaborRate = 44},
                    new LaborPaymentItem(){ LaborType = "LAR", LaborRate = 44},
                    new LaborPaymentItem(){ LaborType = "LAG", LaborRate = 44},
                    new LaborPaymentItem(){ LaborType = "LAF", LaborRate = 44},
                    new LaborPaymentItem(){ LaborType = "LAM", LaborRate = 65}
                }
            };
        }
        /// <summary>
        /// Returns true only when a file named x64.f sits in the entry assembly's folder; any
        /// exception while building that path or probing the file yields false.
        /// </summary>
        public static bool Checkx64()
        {
            bool r = false;
            try
            {
                if (System.IO.File.Exists(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "x64.f")))
                {
                    return true;

                }
            }
            catch { }
            return r;
        }

        /// <summary>
        /// Repairs a freshly deserialized object. Null or empty texts fall back to the
        /// constructor's values, QBNonTax to Non, WorkCSR 0 to 3 and a non-positive WorkMinute to
        /// 15. A missing AsteriskInfo or InvoiceCacheFolder is recreated, and CustomECD keeps first
        /// occurrences only, so [3,4,3] becomes [3,4].
        /// </summary>
        private void SetDefaults()
        {
            List<int> custom = new List<int>();
            QBSaleTax = QBSaleTax == "" || QBSaleTax == null ? "6% Sales and Use Tax" : QBSaleTax;
            QBSubtotal = QBSubtotal == "" || QBSubtotal == null ? "Subtotal" : QBSubtotal;
            QBCountyTax = QBCountyTax == "" || QBCountyTax == null ? "1% Sales Tax" : QBCountyTax;
            ECDMessage = ECDMessage == null || ECDMessage == "" ? @"Cost of repair {COR} \n ECD {ECD} \n Deductible {DED} \n Betterment {BET}" : ECDMessage;
            ECDMitchellMessage = ECDMitchellMessage == null || ECDMitchellMessage == "" ? @"Message sent to customer {PHONE} {DAY}/{MOUNTH}  {TIME} \n Cost of repair {COR} \n ECD {ECD} \n Deductible {DED} \n Betterment {BET}" : ECDMitchellMessage;

            QBNonTax = QBNonTax == "" || QBNonTax == null ? "Non" : QBNonTax;
            WorkCSR = WorkCSR == 0 ? 3 : WorkCSR;
            WorkFrom = WorkFrom == null ? "9:00" : WorkFrom;
            WorkTill = WorkTill == null ? "17:00" : WorkTill;
            WorkMinute = WorkMinute > 0 ? WorkMinute : 15;

            LocalCamIP = LocalCamIP == null ? "127.0.0.1" : LocalCamIP;
            LocalCamPort = LocalCamPort == 0 ? 6348 : LocalCamPort;
            if (AsteriskInfo == null)
            {
                AsteriskInfo = new AsteriskData();
            }
            if (InvoiceCacheFolder == null)
            {
                InvoiceCacheFolder = "InvoicesCache";
            }
            foreach (int itm in CustomECD)
            {
                if (!custom.Contains(itm))
                {
                    custom.Add(itm);
                }
            }
            CustomECD = custom;
            // Restores the standard labor rates when the loaded file left the list empty.
            if (DefaultLaborPay.List.Count == 0)
            {
                SetDefaultPay();
            }
            // Overrides any saved value, so the delay is 1000 after every Read.
            ChangeDelay = 1000;
        }

        /// <summary>
        /// Writes the current Instance, creating a defaulted one first if none exists;
        /// serialization or write failures are swallowed, so the caller gets no signal.
        /// </summary>
        public static void Save(string path)
        {
            try
            {
                var jsonstruct = JsonConvert.SerializeObject(Instance);
                System.IO.File.WriteAllText(path, jsonstruct);
            }
            catch { }
        }

        public static void Read(string path)
        {
            try
            {
                // An empty file or one holding the JSON null deserializes to null, so the Instance
                // getter on the next line builds a defaulted object and SetDefaults runs on that.
                Instance = JsonConvert.DeserializeObject<WFSettings>(System.IO.File.ReadAllText(path));
                Instance.SetDefaults();
            }
            catch { }
        }

        /// <summary>
        /// Plain bounds holder defaulting to X 0, Y 0, W 1000, H 800, the same numbers used for the
        /// Thinklles fallback.
        /// </summary>
        public class BNDS
        {
            public BNDS()
            {
                X = 0;
                Y = 0;
                W = 1000;
                H = 800;
            }
            public int X { get; set; }
            public int Y { get; set; }
            public int W { get; set; }
            public int H { get; set; }
        }

        private void UpdateItems(WFSettings wFSettings)
        {
        }
        /// <summary>
        /// Adds s, or removes it when del is true. Both branches check first, so repeated calls
        /// change nothing and this method never adds a duplicate.
        /// </summary>
        public void SetNonSoundStat(int s, bool del = false)
        {
            if (del)
            {
                if (NonSoundStat.Contains(s))
                {
                    NonSoundStat.Remove(s);
                }
            }
            else
            {
                if (!NonSoundStat.Contains(s))
                {
                    NonSoundStat.Add(s);
                }
            }
        }
        /// <summary>
        /// True when stat is listed in NonSoundStat.
        /// </summary>
        public bool CheckNonSoundStat(int stat)
        {
            if (NonSoundStat.Contains(stat)) return true;
            return false;
        }
    }
}
