/*
 * A user control showing one person's name on a case. It reports clicks to its owner through the
 * removeBTEst delegate: the button passes false as the last argument and clicking the name passes
 * true. A further button finds the enclosing CaseNewFlow, checks that flow's part estimate list,
 * and opens a MessageFromCNF window. The checked parts go with it only when
 * CaseDetailWindow.lowerLine is 5 and the check returned any.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.CaseControls.MiniForms;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxroVio.Forms.CaseControls
{
    public partial class CaseBtEstItem : UserControl
    {
        public Data.Persons user;
        public static List<CaseFlowPartRow> Pn = new List<CaseFlowPartRow>();
        int u;
        public WFItem env;
        public int id;
         public delegate void RemoveBTEst(object sender,Data.Persons person, bool isFilter);
        public RemoveBTEst removeBTEst;

        public CaseBtEstItem(Data.Persons p, WFItem _env)
        {
            InitializeComponent();
            this.user = p;
            Name.Content = p.name;
            env= _env;
            id = p.user_id;
        }

        /// <summary>
        /// Builds an entry for a fixed user with id -2 and role 3 that shows the given name; env
        /// and id keep their defaults of null and 0.
        /// </summary>
        public CaseBtEstItem(int u,string name)
        {
            InitializeComponent();
            user = new Persons() { user_id = -2, name = "Shop", role = 3 };
            Name.Content = name;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            removeBTEst?.Invoke(this, user,false);
        }

        private void Name_MouseDown(object sender, MouseButtonEventArgs e)
        {
            removeBTEst?.Invoke(this, user,true);
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            var rr = ControlHelper.GetParrentObj(this, "CaseNewFlow");
            if (rr is CaseNewFlow)
            {
                var nr = CaseNewFlow.ChechParts(((CaseNewFlow)rr).PartEstList);
                // & is the non-short-circuit AND here, so both sides are evaluated; the parts
                // variant of the message is used only when the lower tab is 5 and ChechParts
                // returned entries.
                if (CaseDetailWindow.lowerLine == 5 & nr.Count != 0)
                {
                    var mes = new MessageFromCNF(this.env, nr, id);

                    mes.Show();

                }
                else
                {
                    var mes = new MessageFromCNF(this.env,id);
                    mes.Show();
                }
            }

        }
    }
}
