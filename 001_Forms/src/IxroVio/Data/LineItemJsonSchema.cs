/*
 * Describes one estimate line item and offers three ways to build it: with fixed defaults, as a
 * copy of another CustomDetail, or converted from a DetailItem. The two copying constructors do
 * not chain to the parameterless one. Any field they skip therefore keeps its type default, not
 * the defaults set there. GetDouble is the shared converter that the DetailItem path uses for its
 * numeric fields.
 */
namespace IxroVio.Data
{
    public class CustomDetail
    {
        public long id { get; set; }
        public long envelope_id { get; set; }
        public int est_type { get; set; }
        public int line_number { get; set; }
        public string line_indicator { get; set; }
        public int line_reference { get; set; }
        public int db_reference { get; set; }
        public int unique_sequence { get; set; }
        public string line_description { get; set; }
        public string part_type { get; set; }
        public int glass_flag { get; set; }
        public string oem_part_number { get; set; }
        public int part_quantity { get; set; }
        /// <summary>
        /// Property initializers run in every constructor, so tax starts true and who_pays starts
        /// empty before any constructor body sets them.
        /// </summary>
        public bool tax { get; set; } = true;
        public double db_price { get; set; }
        public double act_price { get; set; }
        public string alt_part_number { get; set; }
        public string mod_labor_ty { get; set; }
        public double db_hours { get; set; }
        public double mod_lb_hours { get; set; }
        public string labor_operation { get; set; }
        public double labor_amount { get; set; }
        public double misc_amount { get; set; }
        public string who_pays { get; set; } = "";

        public CustomDetail()
        {
            line_indicator = "";
            oem_part_number = "";
            part_type = "";
            alt_part_number = "";
            mod_labor_ty = "";
            labor_operation = "";
            est_type = 1;
            envelope_id = 0;
            line_number = 0;
            line_reference = 1;
            db_reference = 0;
            db_hours = 0;
            db_price = 0;
            labor_amount = 0;
            misc_amount = 0;
            mod_lb_hours = 0;
            act_price = 0;
            part_quantity = 1;
            glass_flag = 0;
            unique_sequence = 0;
        }
        public CustomDetail(CustomDetail cd) 
        {
            // id, line_number, db_hours and alt_part_number are not copied, so the copy holds 0,
            // 0, 0 and null there. line_reference is forced to 1, and est_type is set to 1 before
            // the source value replaces it.
            est_type = 1;
            envelope_id = cd.envelope_id;
            glass_flag = cd.glass_flag;
            envelope_id = cd.envelope_id;
            mod_lb_hours = cd.mod_lb_hours;
            db_price = cd.db_price;
            labor_amount = GetDouble(cd.labor_amount);
            oem_part_number = cd.oem_part_number;
                line_indicator=cd.line_indicator;
            who_pays = cd.who_pays;
            line_reference = 1;
                unique_sequence = cd.unique_sequence;
            glass_flag = cd.glass_flag;
            misc_amount = cd.misc_amount;
            est_type = cd.est_type;
            act_price = cd.act_price;
            part_type=cd.part_type;
            mod_labor_ty = cd.mod_labor_ty;
            labor_operation = cd.labor_operation;
            line_description = cd.line_description;
            part_quantity = cd.part_quantity;
            db_reference = cd.db_reference;
            who_pays = cd.who_pays;
            tax = cd.tax;
        }
        /// <summary>
        /// Parses the text form of any value with the current culture. Text such as abc yields 0,
        /// "3.5" gives 3.5 under a culture that uses dot decimals, and a null argument throws on
        /// ToString.
        /// </summary>
        public static double GetDouble(object d)
        {
            var _d = 0.0;
            double.TryParse(d.ToString(), out _d);
            return _d;
        }
        /// <summary>
        /// Maps DetailItem names onto this schema: mod_db_hours to mod_lb_hours, oem_number to
        /// oem_part_number, labor_type to mod_labor_ty, operation_type to labor_operation, qty to
        /// part_quantity and part_tax to tax. It skips the same fields as the copy constructor.
        /// </summary>
        public CustomDetail(DetailItem cd)
        {
            est_type = 1;
            envelope_id = cd.envelope_id;
            glass_flag = cd.glass_flag;
            envelope_id =cd.envelope_id;
            mod_lb_hours =GetDouble(cd.mod_db_hours);
            db_price =GetDouble(cd.db_price);
            labor_amount =GetDouble(cd.labor_amount);
            oem_part_number = cd.oem_number;
            line_indicator = cd.line_indicator;
            who_pays = cd.who_pays;
            line_reference = 1;
            unique_sequence = cd.unique_sequence;
            glass_flag = cd.glass_flag;
            misc_amount = GetDouble(cd.misc_amount);
            est_type = cd.est_type;
            act_price = GetDouble(cd.act_price);
            part_type = cd.part_type;
            mod_labor_ty = cd.labor_type;
            labor_operation = cd.operation_type;
            line_description = cd.line_description;
            part_quantity = cd.qty;
            db_reference = cd.db_reference;
            who_pays = cd.who_pays;
            tax = cd.part_tax;
        }
    }
}
