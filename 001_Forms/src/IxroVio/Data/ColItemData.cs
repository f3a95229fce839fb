/*
 * Turns one workflow item (env) into flat, display-ready values for a case card: text labels,
 * visibility flags, colour strings and amounts. The constructor records whether the session user
 * is a manager or estimator, then calls Update. Update copies and formats the basic fields, then
 * runs SetThumbData, SetDedAmnts, SetNotes, SetMitchBtn and SetStait in that order. These helpers
 * read env, its parameters and shared singletons such as SessionInfo, WFSettings, DefaultData and
 * StatusConfig, and write into this object's properties. CheckdPartsLines and CheckStoredParts
 * also load detail lines into env.det_list when it is empty, so later callers reuse them.
 */
using IxroVio.Data;
using IxroVio.Data.DataInfo;
using IxroVio.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
namespace IxroVio.Data
{
    public class ColItemData
    {
        /// <summary>
        /// The workflow item every property is derived from; calling Update again recomputes all
        /// derived values from its current state.
        /// </summary>
        public WFItem env;
        public string env_no { get; set; } = "";
        public string vehicle_short { get; set; } = "";
        public string vehicle { get; set; } = "";
        public string plate { get; set; } = "";
        public string vin { get; set; } = "";
        public string claim { get; set; } = "";
        public string owner_name { get; set; } = "";
        public string owner_name_short { get; set; } = "";
        public string owner_phone { get; set; } = "";
        public string labelDur { get; set; } = "";
        public string create_date { get; set; } = "";
        public string invoice_no { get; set; } = "";
        public string EstStat { get; set; } = "";
        public bool cst_ph { get; set; }
        public bool cst_wa { get; set; }
        public bool mPlate_visible { get; set; }
        public bool claimPlate_visible { get; set; }
        public bool core_ch { get; set; }
        public bool exc_prt { get; set; }
        public bool isSublet { get; set; }
        public bool snap_s { get; set; }
        public string ECDText { get; set; } = "";
        public string ECDColor { get; set; } = "#7DC484";
        public string ECDFontColor { get; set; } = "#7DC484";
        public bool ECDCustomMenuVisible { get; set; }
        public bool PhoneBtnVisibility { get; set; }
        public bool IsManagerOrEstimator { get; set; }
        public bool CutInImgVisibility { get; set; }
        public int case_priority { get; set; }
        public int CountMsg { get; set; }
        public string timeThmbBackground { get; set; } = "#000000";
        public string mTimeThumbBackground { get; set; } = "#000000";
        /// <summary>
        /// Fraction of the drop-off-to-ECD span already used, kept between 0 and 1 wherever this
        /// class assigns it; 0 also means no bar is drawn.
        /// </summary>
        public double thumb_width_precent { get; set; }
        public string PayRolltHours { get; set; } = "";
        public bool dudVisibility { get; set; }
        public string dudLabel { get; set; } = "";
        public string dedTAmnt { get; set; } = "";
        public string bettTAmnt { get; set; } = "";
        public string offerTAmnt { get; set; } = "";
        public string coastAmnt { get; set; } = "";
        public string prevPayment { get; set; } = "";
        public string costPMText { get; set; } = "";
        public string CaseComment { get; set; } = "";
        public bool NIcoPM { get; set; }
        public bool NIcoI { get; set; }
        public bool NIcoS { get; set; }
        public bool NIcoM { get; set; }
        public bool NIcoO { get; set; }
        public bool NIcoPIS { get; set; }
        public bool NIcoIPDD { get; set; }
        public bool NIcoDBP { get; set; }
        public bool NIcoPCG { get; set; }
        public bool NIcoOFF { get; set; }
        public bool MitchellJobVisibility { get; set; }
        public bool NotesVisibility { get; set; }
        public bool NIcoTXT { get; set; }
        public bool NIcoSPP { get; set; }
        public bool NIcoMechCCC { get; set; }
        public bool NIcoNOLBR { get; set; }
        public bool NIcoRULE { get; set; }
        public bool NIcoNTRTRN { get; set; }
        public bool NIcoILR { get; set; }
        /// <summary>
        /// Texts of open type-1 and type-2 notes, rebuilt on each SetNotes call.
        /// </summary>
        public List<string> NotesToolTip = new List<string>();
        /// <summary>
        /// Statement items for this envelope, replaced on each SetStait call.
        /// </summary>
        public List<StaitmentItem> staits = new List<StaitmentItem>();
        public string parts_received { get; set; } = "";
        public ColItemData(WFItem env)
        {
            this.env = env;
            // Set before Update because SetNotes and the ECD menu flag read it; later Update calls
            // don't refresh it.
            IsManagerOrEstimator = SessionInfo.Instance.IsManagerOrEstim();
            Update();
        }
        public void Update()
        {
            env.GetDateTimeParam("wf_status_time", out DateTime st_date);
            var span = (DateTime.Now - st_date);
            // Elapsed time since the item entered its current workflow status, as short text.
            var lDir = HistoryHelper.DurationShortTxt(span.TotalSeconds);
            env_no = env.env_no;
            vehicle = (env.Year + " " + env.Make + " " + env.Model);
            // Names longer than 25 characters are cut to the first 24 plus "...", so a
            // 30-character name becomes 27 characters; names of 25 or fewer stay whole.
            vehicle_short = vehicle.Length > 25 ? vehicle.Substring(0, 24) + "..." : vehicle;
            plate = env.plate;
            vin = env.Vin;
            // For company type 2 the VIN slot shows the mrwr_need_layout parameter instead, when
            // that parameter exists.
            if (SessionInfo.Instance.company_type == 2 && env.GetParam("mrwr_need_layout", out string r_layout))
            {
                vin = r_layout;
            }
            claim = env.claim;
            // Falls back to the tmp_claim parameter only when the item has no claim number.
            if (String.IsNullOrEmpty(claim) && env.GetParam("tmp_claim", out string tmp_claim))
            {
                claim = tmp_claim;
            }
            owner_name = env.OwnerName;
            owner_name_short = owner_name.Length > 25 ? owner_name.Substring(0, 24) + "..." : owner_name;
            owner_phone = env.OwnerPhone;
            labelDur = lDir;
            // In a custom format the "/" becomes the current culture's date separator.
            create_date = env.create_date.ToString("MM/dd/yyyy");
            invoice_no = env.invoice_no;
            // Underscores become spaces, e.g. IN_PROGRESS shows as IN PROGRESS; with no
            // mitchell_status parameter the label is empty.
            EstStat = env.GetParam("mitchell_status", out string mit_sts) ? mit_sts.Replace('_', ' ') : "";
            PayRolltHours = "";
            cst_ph = env.isCustomerFiles;
            cst_wa = env.isCustomerWA;
            mPlate_visible = plate.Length > 0;
            claimPlate_visible = claim.Length > 0;
            core_ch = env.CoreChExist;
            exc_prt = false;
            isSublet = env.SubletExist;
            snap_s = env.isScanFiles;
            // The call button needs both a live Asterisk connection and a non-empty owner phone.
            PhoneBtnVisibility = WFSettings.Instance.AsteriskInfo.Connecting && env.OwnerPhone.Length > 0;
            ECDCustomMenuVisible = IsManagerOrEstimator;
            CutInImgVisibility = env.CutInExist;
            CaseComment = env.GetParam("case_comment", out string caseComment) ? caseComment : "";
            case_priority = env.case_priority;
            CountMsg = env.unread_msg;
            // Every colon in the parts-received text is shown as a slash.
            parts_received = env.parts_received.Replace(":", "/");
            // Each helper below sets its own group of properties; SetNotes may load env.det_list
            // through CheckdPartsLines, and CheckStoredParts then reuses that list.
            SetThumbData();
            SetDedAmnts();
            SetNotes();
            SetMitchBtn();
            SetStait();
        }
        public void SetStait()
        {
            List<StaitmentItem> staitdata = DefaultData.Instance.GetStaits(env.Envelope_id);
            // Clearing empties the list object held until now, so any other holder of that old
            // reference sees it empty; the field then points at the list DefaultData returned.
            staits.Clear();
            staits = staitdata;
        }
        void SetMitchBtn()
        {
            // For Mitchell estimates (system code M, or a name containing MITCHELL in any case)
            // the job button shows only when unique_id is longer than 10 characters.
            if (env.EstSystem == "M" || env.EstSystem.ToUpper().Contains("MITCHELL"))
            {
                if (env.unique_id.Length > 10)
                {
                    MitchellJobVisibility = true;
                }
                else MitchellJobVisibility = false;

            }
            // Company type 2 overrides the result above: any non-empty unique_id shows the button.
            // When neither condition holds, the flag keeps its earlier value.
            if (SessionInfo.Instance.company_type == 2)
            {
                if (env.unique_id.Length > 0)
                {
                    MitchellJobVisibility = true;
                }
                else MitchellJobVisibility = false;

            }

        }
        /// <summary>
        /// Sums the price of every element in the customer_off_serv_list JSON array, e.g. prices 50
        /// and 25.5 give 75.5. A missing parameter gives 0. A parse or read error is swallowed and
        /// returns whatever was summed before it.
        /// </summary>
        double GetOffer()
        {
            double offer = 0;
            try
            {
                if (env.GetParam("customer_off_serv_list", out string service))
                    foreach (var data in Newtonsoft.Json.Linq.JToken.Parse(service))
                    {
                        offer += JSONHelper.GetDouble(data["price"]);
                    }
            }
            catch { }

            return offer;
        }
        void SetDedAmnts()
        {
            double offer = GetOffer();
            env.GetDoubleParam("prev_pay", out double prevPayment);
            dudLabel = "$" + (env.deductable + env.bett_amnt + offer).ToString();
            dedTAmnt = env.deductable.ToString("F2");
            bettTAmnt = env.bett_amnt.ToString("F2");
            coastAmnt = env.color_coast.ToString("F2");
            offerTAmnt = offer.ToString("F2");
            this.prevPayment = prevPayment.ToString();
            // The total label adds deductible, betterment, offer and previous payment using
            // default double formatting, e.g. 500 + 100.5 + 0 + 0 gives $600.5. The separate
            // amount fields use two decimals instead.
            dudLabel = "$" + (env.deductable + env.bett_amnt + offer + prevPayment).ToString();
            if (env.claim.Contains("-UPD") || env.EstimateFileId.Contains("-UPD"))
            {
                var cor = env.GetCor(false);
                Double.TryParse(cor.ToString(), out double _cor);
                dudLabel = "$" + (_cor + offer + prevPayment).ToString();
            }

            // The deductible block is hidden only when the status lacks action 2 and the
            // ShowDeduct setting is off; either one alone is enough to show it.
            if (!StatusConfig.Instance.CheckStatusAction(env.Status, 2) && !WFSettings.Instance.ShowDeduct)
            {
                dudVisibility = false;
            }
            else
            {
                dudVisibility = true;
            }


        }
        void SetThumbData()
        {
            // A manual ECD with a date wins and returns early. A manual ECD without a date changes
            // nothing, so the thumb keeps its previous values.
            if (env.GetManualECD(out double mECD))
            {
                if (env.GetManualECDDate(out DateTime tmpDate))
                {
                    SetEDCtxt(tmpDate);
                    return;
                }
            }
            else
            {
                if (env.db_hours > 0)
                {
                    // Without a manual ECD the date is estimated from hours and the touch-time
                    // setting. E.g. 20 hours at 8 per day is 2.5 days; Math.Round on a decimal
                    // rounds half to even, so 2 days are added to the drop date. A touch time of
                    // zero makes this decimal division throw.
                    var days = env.db_hours / (decimal)WFSettings.Instance.TouchTime;

                    DateTime calCSD = env.drop_date.AddDays(Convert.ToInt32(Math.Round(days, 0)));
                    // Hours, minutes and seconds are removed so the ECD falls at the start of its
                    // day.
                    calCSD = calCSD.AddHours(-calCSD.Hour);
                    calCSD = calCSD.AddMinutes(-calCSD.Minute);
                    calCSD = calCSD.AddSeconds(-calCSD.Second);
                    SetEDCtxt(calCSD);
                }
                else
                {
                    // With no hours the bar is empty and grey.
                    thumb_width_precent = 0;
                    mTimeThumbBackground = "#E2E2E2";
                }
            }

        }
        public DateTime GetDrDate()
        {
            // DateTime.MaxValue stands for no scheduled drop-off date, since the return type can't
            // be null.
            DateTime drDate = DateTime.MaxValue;
            if (env.GetDateTimeParam("sc_drop_off_date", out DateTime dateTime))
            {
                drDate = dateTime;
            }
            return drDate;
        }
        public void SetEDCtxt(DateTime d)
        {

            // Completed statuses show Completed in green and skip the day count and bar, leaving
            // the thumb values as they were.
            if (DefaultData.Instance.CompleteStatuses.Contains(env.Status))
            {
                ECDText = "Completed";
                ECDFontColor = "#7DC484";
                return;
            }
            string dayLabel = "";
            d = d.AddHours(-d.Hour);
            d = d.AddMinutes(-d.Minute);
            d = d.AddSeconds(-d.Second);
            // Whole days from today to the ECD date, negative once it has passed; e.g. three days
            // ago gives -3 and the text ECD: -3d ago.
            double tdays = Math.Round((d - DateTime.Today).TotalDays);
            if (tdays < 0)
            {

                ECDText = "ECD: " + tdays.ToString() + "d ago" + dayLabel;
                ECDFontColor = "#d82c2c";

            }
            else
            {
                // Two or more days shows the count and leaves the font colour unchanged; one day
                // and zero days get their own text in red.
                ECDText = "days to ECD " + tdays.ToString() + dayLabel;
                if (tdays == 1)
                {
                    ECDText = "ECD tomorrow" + dayLabel;

                    ECDFontColor = "#d82c2c";

                }
                if (tdays == 0)
                {
                    ECDText = "ECD today" + dayLabel;
                    ECDFontColor = "#d82c2c";

                }
            }
            DateTime drDate = env.drop_date;
            drDate = drDate.AddHours(-drDate.Hour);
            drDate = drDate.AddMinutes(-drDate.Minute);
            drDate = drDate.AddSeconds(-drDate.Second);
            // These are hours from today to the ECD and from the drop date to the ECD. Their ratio
            // is the part of the span still left, so the width is the part already used. E.g. a
            // 10-day span with 4 days left gives 1 - 96/240 = 0.6, shown yellow.
            var todayHoure = (d - DateTime.Today).TotalHours;
            var houreBetween = (d - drDate).TotalHours;
            thumb_width_precent = (1 - Math.Abs(todayHoure / houreBetween));



            // A passed ECD, or a today before the drop date (negative width), shows a black, empty
            // bar. When ECD, drop date and today are the same day the ratio is 0/0; NaN fails the
            // >= 0 test, so the bar is also black and empty.
            if (todayHoure >= 0)
            {
                if (thumb_width_precent >= 0)
                {
                    // Under half used is green, under three quarters is yellow, and anything more
                    // is red.
                    if (thumb_width_precent < 0.5)
                    {
                        timeThmbBackground = "#7dc484";
                        mTimeThumbBackground = "#E2E2E2";
                    }
                    else if (thumb_width_precent < 0.75)
                    {
                        timeThmbBackground = "#ffdc98";
                        mTimeThumbBackground = "#E2E2E2";
                    }
                    else
                    {
                        timeThmbBackground = "#ef9696";
                        mTimeThumbBackground = "#E2E2E2";
                    }
                }
                else
                {
                    timeThmbBackground = "#000000";
                    mTimeThumbBackground = "#000000";
                    thumb_width_precent = 0;
                }
            }
            else
            {
                timeThmbBackground = "#000000";
                mTimeThumbBackground = "#000000";
                thumb_width_precent = 0;
            }
        }
        public void SetNotes()
        {
            List<CaseNotes> notes = env.CaseNotes;
            // All note flags and the tooltip are reset first so a repeat call reflects only the
            // current notes; costPMText is not reset and keeps its value when no type-1 note
            // exists.
            NotesToolTip.Clear();
            NIcoPM = false;
            NIcoOFF = false;
            NIcoMechCCC = false;
            NIcoI = false;
            NIcoS = false;
            NIcoM = false;
            NIcoO = false;
            NIcoPIS = false;
            NIcoTXT = false;
            NIcoSPP = false;
            NIcoRULE = false;
            NIcoNTRTRN = false;
            NIcoILR = false;
            NIcoNOLBR = false;
            // Active notes are open (status 0) notes other than type 2, so a text note alone
            // doesn't count toward visibility.
            var activeNotes = notes.Where(x => x.status == 0 && x.type != 2).ToList();
            var availablePaymentNotes = notes.Where(x => x.status == 0 && x.type == 2).ToList();
            var APPD = CheckPaidDedBett();
            var IPDD = DefaultData.Instance.GetPPDStatus(env.Envelope_id);
            NIcoIPDD = IPDD ? true : false;
            NIcoDBP = APPD ? true : false;
            CheckdPartsLines(out bool stParts, out bool noLabor);
            NIcoPCG = stParts;
            NIcoNOLBR = noLabor;
            // A missing not_returned_inv parameter counts as false.
            bool ntm = env.GetBoolParam("not_returned_inv", out ntm) ? ntm : false;
            NIcoNTRTRN = ntm;
            if (IsManagerOrEstimator)
            {
                // Because | binds tighter than ?:, this is true when any of these holds: active
                // notes, IPDD, not-returned, unpaid deductible or betterment, stored parts, or a
                // line without labor. For other users this code leaves the flag false.
                NotesVisibility = activeNotes.Count > 0 | IPDD | NIcoNTRTRN | APPD ? true : NIcoPCG ? true : NIcoNOLBR ? true : false;
            }

            // Only open notes set icons, and types 1 and 2 also add their text to the tooltip.
            // With several type-1 notes, the last text ends up in costPMText; types not listed set
            // nothing.
            foreach (var n in notes)
            {
                if (n.status == 0)
                {
                    switch (n.type)
                    {
                        case 1:
                            NIcoPM = true;
                            NotesToolTip.Add(n.text);
                            costPMText = n.text;
                            break;
                        case 2:
                            NotesToolTip.Add(n.text);
                            NIcoTXT = true;
                            break;
                        case 3:
                            NIcoI = true;
                            break;
                        case 4:
                            NIcoS = true;
                            break;
                        case 5:
                            NIcoM = true;
                            break;
                        case 6:
                            NIcoO = true;
                            break;
                        case 7:
                            NIcoPIS = true;
                            break;
                        case 9:
                            NIcoOFF = true;
                            break;
                        case 10:
                            NIcoSPP = true;
                            break;
                        case 11:
                            NIcoMechCCC = true;
                            break;
                        case 12:
                            NIcoRULE = true;
                            break;
                        case 13:
                            NIcoILR = true;
                            break;
                    }
                }
            }
        }


        /// <summary>
        /// Loads detail lines from DefaultData when env has none and stores them back on env. It
        /// then scans every line without stopping early, since both flags are needed. stParts is
        /// set when any line's OEM or alternate number has a similar warehouse part. noLabor is set
        /// when any OP11 line has no included labor, zero modified hours and no zero-labor
        /// exception for the item's insurer.
        /// </summary>
        public void CheckdPartsLines(out bool stParts, out bool noLabor)
        {
            stParts = false;
            noLabor = false;
            if (env == null) return;
            List<DetailItem> dt_items = env.det_list;
            if (env.det_list.Count == 0)
            {
                dt_items = DefaultData.Instance.GetDetails(env.Envelope_id);
            }
            env.det_list = dt_items;
            foreach (var dt in dt_items)
            {
                if (DefaultData.Instance.GetSimilarWHPart(dt.oem_number, out List<WHMaterialItem> whdata, dt.alt_num) > 0)
                {
                    stParts = true;
                }

                if (!dt.labor_included && dt.mod_db_hours == 0 && dt.operation_type == "OP11" && !DefaultData.Instance.CheckZeroLaborException(dt.line_description, dt.operation_type, env.insurance_id))
                {
                    noLabor = true;
                }
            }
        }

        /// <summary>
        /// Uses the same lazy loading of detail lines. Returns true at the first line with a
        /// similar warehouse part, and false when no line has one or there are no lines.
        /// </summary>
        public bool CheckStoredParts()
        {
            if (env == null) return false;
            bool tmp = false;
            List<DetailItem> dt_items = env.det_list;
            if (env.det_list.Count == 0)
            {
                dt_items = DefaultData.Instance.GetDetails(env.Envelope_id);
            }
            env.det_list = dt_items;
            foreach (DetailItem dt in dt_items)
            {
                tmp = DefaultData.Instance.GetSimilarWHPart(dt.oem_number, out List<WHMaterialItem> whdata, dt.alt_num) > 0;
                if (tmp)
                    return true;
            }
            return tmp;
        }

        /// <summary>
        /// Applies only when the status's actions include 25. It is then true if a positive
        /// deductible or betterment is paid below its amount, e.g. a deductible of 500 with 200
        /// paid; amounts of 0 or less never count.
        /// </summary>
        public bool CheckPaidDedBett()
        {
            if (env == null) return false;
            if (!StatusConfig.Instance.GetActionsId(env.Status).Contains(25))
                return false;
            env.GetDoubleParam("deductible", out double deductible);
            env.GetDoubleParam("bett_amnt", out double bettAmnt);
            env.GetDoubleParam("deductible_paid", out double dedPaid);
            env.GetDoubleParam("betterment_paid", out double bettPaid);
            if (deductible > 0 && dedPaid < deductible)
                return true;
            if (bettAmnt > 0 && bettPaid < bettAmnt)
                return true;
            return false;

        }
    }
}
