/*
 * A removable combo box of labor types. Load adds one centered white Label for each entry in
 * DefaultData.Instance.LaborTypes, with the LaborTypes object kept in its Tag, and preselects the
 * entry whose code matches the constructor argument. Each selection change raises SetLaborsCombo
 * with the chosen code. The button removes the control from its parent and raises the same event
 * with an empty string.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Helpers;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.Buttons
{
    /// <summary>
    /// Логика взаимодействия для LaborCombo.xaml
    /// </summary>
    public partial class LaborCombo : UserControl
    {
        public LaborCombo(string lab = "")
        {
            InitializeComponent();
            Load(lab);
        }
        /// <summary>
        /// Reads the code from the selected label's LaborTypes tag, and returns an empty string
        /// when nothing is selected or the tag is missing or of another type.
        /// </summary>
        public string GetLabor()
        {
            string code = "";
            if (cb.SelectedItem is Label)
            {
                var lm = (Label)cb.SelectedItem;
                if (lm.Tag != null && lm.Tag is LaborTypes)
                {
                    return ((LaborTypes)lm.Tag).code;
                }
            }
            return code;
        }

        private void Load(string lab = "")
        {
            try
            {
                foreach (var lt in DefaultData.Instance.LaborTypes)
                {
                    var lm = new Label()
                    {
                        HorizontalAlignment = HorizontalAlignment.Center,
                        Foreground = "#FFF".ToBrushColor(),
                        Tag = lt,
                        Content = lt.description
                    };
                   cb.Items.Add(lm);

                    // When several types share the requested code, the last matching one stays
                    // selected.
                    if(!string.IsNullOrEmpty(lab) && lt.code == lab)
                    {
                        cb.SelectedItem = lm;
                    }
                }
            }
            catch { }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ControlHelper.RemoveFromParent(this);
            WFEventManager.Event(this, Events.SetLaborsCombo,"");
        }

        private void cb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            WFEventManager.Event(this, Events.SetLaborsCombo, GetLabor());
        }
    }
}
