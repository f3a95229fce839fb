/*
 * Represents one estimate line, holding database, labor, part and tax values plus a list of named
 * string parameters. Several flags and extra values are not stored as fields but read from that
 * list through the Get*Param helpers, each of which takes the first entry with a matching name and
 * parses its text. A line is built empty, from a CustomDetail, or by Clone, which deep-copies the
 * parameter list. GetExcAmntHours and GetLeftOverUser derive labor hours and a leftover assignment
 * from parameters, with fallbacks to the fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;

namespace IxroVio.Data
{
    public partial class DetailItem
    {
        public bool mod_hours_j { get; set; }
        public string operation_type { get; set; }
        public long envelope_id { get; set; }
        public int line_number { get; set; }
        public int db_reference { get; set; }

        public string line_description { get; set; }

        public string who_pays { get; set; } = "";

        public string oem_number { get; set; }

        public string part_type { get; set; }

        public string labor_type { get; set; }

        public int parts_notyfy { get; set; }

        public int parts_notify_customer { get; set; }

        /// <summary>
        /// Stored flag that both constructors set to false and Clone copies; it is separate from
        /// IsSublet, which reads the is_sublet parameter instead.
        /// </summary>
        public bool isSublet { get; set; }
        internal string alt_num { get; set; }

        /// <summary>
        /// Named parameters of this line. The getters and flag properties search it in order and
        /// use the first entry whose name matches, so a later entry with the same name is never
        /// read.
        /// </summary>
        public List<DetailItemParam> param = new List<DetailItemParam>();
        public int line_ref { get; set; }
        public decimal labor_amount { get; set; }
        /// <summary>
        /// Both tax flags default to true for a blank line; the CustomDetail constructor sets them
        /// from the single cd.tax value.
        /// </summary>
        public bool labor_tax = true;
        public bool part_tax = true;
        public decimal part_dmsk_m { get; set; }
        /// <summary>
        /// Reads the is_sublet parameter when present; without it, a line whose part_type is "PAS"
        /// counts as sublet and any other line does not. A present but unparseable value yields
        /// false, because GetBoolParam still returns true with value false.
        /// </summary>
        public bool IsSublet
        {
            get
            {
                if (part_type == "PAS")
                {
                    bool val;
                    if (GetBoolParam("is_sublet", out val))
                    {
                        return val;
                    }
                    return true;
                }
                else
                {
                    bool val;
                    if (GetBoolParam("is_sublet", out val))
                    {
                        return val;
                    }
                    return false;
                }
            }
            // Writing always stores the parameter, so from then on the part_type default no longer
            // applies.
            set
            {
                SetBoolParam("is_sublet", value);
            }
        }

        /// <summary>
        /// Updates the first parameter named v, or appends a new one stamped with this line's
        /// current envelope_id and db_reference. The value is stored as "True" or "False", which
        /// GetBoolParam parses back.
        /// </summary>
        private void SetBoolParam(string v, bool value)
        {
            DetailItemParam p = param.FirstOrDefault(i => i.param == v);
            if (p != null)
            {
                p.value = value.ToString();
            }
            else
            {
                param.Add(new DetailItemParam()
                {
                    envelope_id = envelope_id,
                    db_reference = db_reference,
                    param = v,
                    value = value.ToString(),
                });
            }
        }

        /// <summary>
        /// True only when a cut_in parameter exists and parses as true; there is no setter.
        /// </summary>
        public bool CatInt
        {
            get
            {
                bool val;
                if (GetBoolParam("cut_in", out val))
                {
                    return val;
                }
                return false;
            }

        }

        public decimal db_hours { get; set; }
        public decimal mod_db_hours { get; set; }

        public decimal db_price { get; set; }

        public decimal act_price { get; set; }

        public int qty { get; set; }
        /// <summary>
        /// Starts a blank line: the listed numeric fields become 0, line_indicator and alt_num
        /// become empty strings and the parameter list starts empty; strings not listed, such as
        /// oem_number and part_type, stay null.
        /// </summary>
        public DetailItem()
        {
            this.isSublet = false;
            this.envelope_id = 0;
            this.mod_db_hours = 0;
            this.line_ref = 0;
            mod_hours_j = false;
            this.line_indicator = "";
            this.alt_num = "";
            this.line_reference = 0;
            this.unique_sequence = 0;
            this.glass_flag = 0;
            this.misc_amount = 0;
            this.est_type = 0;
        }

        /// <summary>
        /// Copies a CustomDetail into a line. Double-valued amounts go through GetDecimal, both
        /// line_ref and line_reference take cd.line_reference, and one cd.tax flag drives both part
        /// and labor tax. db_reference, line_number, db_hours and db_price are not set and stay 0,
        /// and no parameters are copied.
        /// </summary>
        public DetailItem(CustomDetail cd)
        {
            isSublet = false;
            this.envelope_id = cd.envelope_id;
            this.mod_db_hours = GetDecimal(cd.mod_lb_hours);
            this.line_ref = cd.line_reference;
            this.oem_number = cd.oem_part_number;
            this.line_indicator = "";
            this.who_pays = cd.who_pays;
            this.line_reference = cd.line_reference;
            this.unique_sequence = cd.unique_sequence;
            this.glass_flag = cd.glass_flag;
            this.misc_amount = GetDecimal(cd.misc_amount);
            this.est_type = cd.est_type;
            this.act_price = GetDecimal(cd.act_price);
            this.part_type = cd.part_type;
            this.labor_type = cd.mod_labor_ty;
            this.operation_type = cd.labor_operation;
            this.line_description = cd.line_description;
            this.qty = cd.part_quantity;
            this.labor_amount = GetDecimal(cd.labor_amount);
            this.mod_hours_j = false;
            this.part_tax = cd.tax;
            this.labor_tax = cd.tax;

        }

        /// <summary>
        /// Copies the fields into a new line and builds fresh DetailItemParam objects for every
        /// parameter, so editing the clone's parameters leaves the original untouched. The
        /// ChkCompare brushes are not copied and stay null on the clone.
        /// </summary>
        public DetailItem Clone()
        {
            return new DetailItem()
            {
                act_price = act_price,
                alt_num = alt_num,
                db_hours = db_hours,
                db_price = db_price,
                db_reference = db_reference,
                envelope_id = envelope_id,
                est_type = est_type,
                glass_flag = glass_flag,
                isSublet = isSublet,
                labor_amount = labor_amount,
                labor_included = labor_included,
                labor_tax = labor_tax,
                labor_type = labor_type,
                line_description = line_description,
                line_indicator = line_indicator,
                line_number = line_number,
                line_ref = line_ref,
                line_reference = line_reference,
                misc_amount = misc_amount,
                part_dmsk_m = part_dmsk_m,
                misc_sublet = misc_sublet,
                mod_db_hours = mod_db_hours,
                mod_hours_j = mod_hours_j,
                oem_number = oem_number,
                operation_type = operation_type,
                param = param.Select(p => new DetailItemParam()
                {
                    envelope_id = p.envelope_id,
                    db_reference = p.db_reference,
                    param = p.param,
                    value = p.value,
                }).ToList(),
                parts_notyfy = parts_notyfy,
                parts_notify_customer = parts_notify_customer,
                part_tax = part_tax,
                part_type = part_type,
                who_pays = who_pays,
                qty = qty,
                unique_sequence = unique_sequence,
            };
        }

        public int line_reference { get; set; }

        public int unique_sequence { get; set; }
        public int glass_flag { get; set; }
        public decimal misc_amount { get; set; }
        public int misc_sublet { get; set; }
        public int est_type { get; set; }
        /// <summary>
        /// Comparison brushes; neither constructor sets them and Clone does not copy them.
        /// </summary>
        public SolidColorBrush ChkCompareDesc { get; set; }
        public SolidColorBrush ChkCompareQty { get; set; }
        public SolidColorBrush ChkCompareHours { get; set; }
        public SolidColorBrush ChkComparePrice { get; set; }
        public SolidColorBrush ChkCompareLabrType { get; set; }
        public SolidColorBrush ChkCompareOp { get; set; }
        public string line_indicator { get; set; }

        /// <summary>
        /// Copied by Clone but set by neither constructor, so it starts false.
        /// </summary>
        public bool labor_included;
        /// <summary>
        /// Returns true as soon as a parameter with this name exists, even when its text does not
        /// parse; value is then 0. Parsing uses the current culture.
        /// </summary>
        public bool GetDoubleParam(string name, out double value)
        {
            value = 0;
            foreach (DetailItemParam p in param)
            {
                if (p.param == name)
                {
                    double tmp;
                    double.TryParse(p.value, out tmp);
                    value = tmp;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the first matching parameter's raw text, which may itself be null; value is ""
        /// only when no parameter matches.
        /// </summary>
        public bool GetStringParam(string name, out string value)
        {
            value = "";
            foreach (DetailItemParam p in param)
            {
                if (p.param == name)
                {
                    value = p.value;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// First tries the current culture with thousand separators disallowed; on failure it turns
        /// every dot into a comma and parses again with the default style, so text written with a
        /// dot still parses where the culture expects a comma. Returns true whenever the name
        /// exists, with value 0 if both attempts fail.
        /// </summary>
        public bool GetDecimalParam(string name, out decimal value)
        {
            value = 0;
            foreach (DetailItemParam p in param)
            {
                if (p.param == name)
                {
                    decimal val;
                    if (decimal.TryParse(p.value, System.Globalization.NumberStyles.Number & ~System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.CurrentCulture, out val))
                    {
                        value = val;
                    }
                    else
                    {
                        decimal val2;
                        decimal.TryParse(p.value.Replace(".", ","), out val2);
                        value = val2;
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Same lookup rule as the other getters: true once the name is found, value 0 when the
        /// text is not an integer.
        /// </summary>
        public bool GetIntParam(string name, out int value)
        {
            value = 0;
            foreach (DetailItemParam p in param)
            {
                if (p.param == name)
                {
                    int val;
                    int.TryParse(p.value, out val);
                    value = val;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// bool.TryParse accepts only true or false in any letter case, so text such as "1" gives
        /// false while the method still returns true.
        /// </summary>
        public bool GetBoolParam(string name, out bool value)
        {
            value = false;
            foreach (DetailItemParam p in param)
            {
                if (p.param == name)
                {
                    bool tmp;
                    Boolean.TryParse(p.value, out tmp);
                    value = tmp;
                    return true;
                }
            }
            return false;
        }

        public String GetPRecieved(DetailItem d)
        {
            return "";
        }

        /// <summary>
        /// Fills price from lwst_price_amnt and url from lwst_price_url, and reports a find only
        /// when the URL is longer than 10 characters; price is filled either way, 0 when absent.
        /// </summary>
        public bool FoundLwst(out string url, out double price)
        {
            price = GetFoundCost();
            url = GetUrlFound();
            if (url.Length > 10)
            {
                return true;
            }
            return false;

        }
        /// <summary>
        /// Goes through DetailItemParam.GetDouble, so a missing, unparseable, zero or negative
        /// amount all come back as 0.
        /// </summary>
        public double GetFoundCost()
        {
            foreach (DetailItemParam param in param)
            {
                if (param.param.Equals("lwst_price_amnt"))
                {
                    return param.GetDouble();
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns the first lwst_price_url value as stored, or "" when there is none.
        /// </summary>
        public string GetUrlFound()
        {
            string url = "";
            foreach (DetailItemParam param in param)
            {
                if (param.param.Equals("lwst_price_url"))
                {
                    return param.value;
                }
            }
            return url;
        }

        /// <summary>
        /// True only when part_sceduled exists and parses as true.
        /// </summary>
        public bool isPartScedule()
        {
            bool val = false;
            GetBoolParam("part_sceduled", out val);
            return val;
        }

        /// <summary>
        /// Converts through the double's current-culture text and falls back to turning dots into
        /// commas. A value whose text does not fit the decimal Number style, such as NaN or 1E+30,
        /// ends up as 0.
        /// </summary>
        private decimal GetDecimal(Double d)
        {
            decimal val;
            if (!decimal.TryParse(d.ToString(), out val))
            {
                decimal val2;
                decimal.TryParse(d.ToString().Replace(".", ","), out val2);
                return val2;
            }
            else
            {
                return val;
            }
        }
        /// <summary>
        /// Reads is_scheduled; an absent or unparseable parameter means false.
        /// </summary>
        public bool IsScheduled()
        {
            bool val;
            if (GetBoolParam("is_scheduled", out val))
            {
                return val;
            }
            return false;
        }
        /// <summary>
        /// Reads is_complete with the same false default.
        /// </summary>
        public bool IsComplete()
        {
            bool val;
            if (GetBoolParam("is_complete", out val))
            {
                return val;
            }
            return false;
        }

        /// <summary>
        /// core_chrg is stored as an integer flag; only the exact value 1 counts, so 2 or
        /// unparseable text gives false.
        /// </summary>
        public bool IsCoreChrg()
        {
            int val;
            if (GetIntParam("core_chrg", out val))
            {
                return val == 1;
            }
            return false;
        }

        /// <summary>
        /// A custom_hours parameter overrides everything, even when its value is 0 or unparseable.
        /// Otherwise hours count only for lines with a nonzero labor_amount, taking mod_db_hours
        /// when nonzero and db_hours otherwise. Example: labor_amount 40, mod_db_hours 0, db_hours
        /// 2.5 gives 2.5; labor_amount 0 gives 0 whatever the hours.
        /// </summary>
        public decimal GetExcAmntHours()
        {
            decimal val;
            val = 0;
            decimal customHours;
            if (GetDecimalParam("custom_hours", out customHours))
            {
                return customHours;
            }
            if (labor_amount != 0)
            {
                val = mod_db_hours != 0 ? mod_db_hours : db_hours;
            }

            return val;

        }

        /// <summary>
        /// Проверяет есть ли в строке распределение левачки
        /// </summary>
        /// <param name="uid">ID пользователя</param>
        /// <param name="hours">Часы для левачки</param>
        /// <returns>True если есть, False - нет</returns>
        public bool GetLeftOverUser(out int uid, out decimal hours)
        {
            uid = 0;
            hours = 0;
            string val;
            if (GetStringParam("assign_leftovers", out val))
            {
                if (!string.IsNullOrEmpty(val))
                {
                    // The value is read as "userId:hours", so "12:3" gives uid 12 and hours 3,
                    // with hours parsed in the current culture. Pieces after the second are
                    // ignored, and a zero or unparseable user or hours leaves both outputs 0 and
                    // returns false.
                    string[] tmp = val.Split(':');
                    if (tmp.Length > 1)
                    {
                        int uid2;
                        int.TryParse(tmp[0], out uid2);
                        decimal hours2;
                        decimal.TryParse(tmp[1], out hours2);
                        if (uid2 != 0 && hours2 != 0)
                        {
                            uid = uid2;
                            hours = hours2;
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
