using IxroVio.Data;
using IxroVio.Helpers;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.WHouse
{
    /// <summary>
    /// One thing found for a part number in AddParts: an invoice line, a case's estimate line, or the bare number
    /// put to the warehouse; a click adds the part (bound to its case, if any) through AddParts.AddPart
    /// </summary>
    public partial class WHItem : UserControl
    {
        public string num = "";
        public string desc = "";
        public long env_id = 0;

        // an invoice that holds the number
        public WHItem(WHInvoice inv, string _num)
        {
            InitializeComponent();
            num = _num;
            var line = inv.Items.FirstOrDefault(i => i.oem_numbers.Any(o => o.oem_num.Trim().ToUpper() == _num.Trim().ToUpper()));
            desc = line != null ? line.description : "";
            env_id = inv.envelope_id;
            Kind.Text = "INVOICE " + inv.inv_no;
            Info.Text = string.IsNullOrEmpty(inv.ro_num) ? "" : "RO " + inv.ro_num;
            Show();
        }

        // a case's estimate line with the number
        public WHItem(string _num, string _desc, WFItem item, string alt)
        {
            InitializeComponent();
            num = _num;
            desc = _desc;
            env_id = item.Envelope_id;
            Kind.Text = "CASE " + item.env_no;
            Info.Text = item.GetYMMShort() + (string.IsNullOrEmpty(alt) ? "" : " | ALT " + alt);
            Show();
        }

        // the bare number, put to the warehouse bound to no case
        public WHItem(string _num, string _desc, string info)
        {
            InitializeComponent();
            num = _num;
            desc = _desc;
            Kind.Text = "ADD TO WAREHOUSE";
            Info.Text = info;
            Show();
        }

        private void Show()
        {
            Num.Text = num;
            Desc.Text = desc;
        }

        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ControlHelper.GetParrentObj(this, "AddParts") is AddParts add)
                add.AddPart(num, desc, env_id);
        }
    }
}
