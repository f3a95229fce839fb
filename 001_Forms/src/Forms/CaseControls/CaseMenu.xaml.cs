using System.Windows;
using System.Windows.Controls;
namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Interaction logic for CaseMenu.xaml
    /// </summary>
    public partial class CaseMenu : UserControl
    {
        /// <summary>
        /// generic event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="type"></param>
        public delegate void MenuItemClick(object sender, CaseFlow.CaseButons type);

        /// <summary>
        /// Callback
        /// </summary>
        public MenuItemClick mClick;
        bool isreview = true;
        public CaseMenu(bool isR = true)
        {
            // RevB exists only after this call, so it must run before the label is set.
            InitializeComponent();
            isreview = isR;
            // The label names the action a click will take, so it shows the opposite of the
            // current state: true offers Disable.
            RevB.Text = isreview ? "Disable follow up letter to customer" : "Enable follow up letter to customer";
        }

        /// <summary>
        /// control loaded
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// user click on Result button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With no handler attached, clicks are ignored.
            mClick?.Invoke(this, CaseFlow.CaseButons.Result);
        }

        /// <summary>
        /// user click on SMS button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            mClick?.Invoke(this, CaseFlow.CaseButons.SMSDialog);
        }

        /// <summary>
        /// user click on DisableNotify button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // The same DisableNotify value is sent whether the label is switching on or off, so
            // the handler gets no direction and must track the state itself. It fires before the
            // label flips.
            mClick?.Invoke(this, CaseFlow.CaseButons.DisableNotify);
            if (isreview)
            {
                RevB.Text = "Enable follow up letter to customer";
                isreview = false;
            }
            else
            {
                RevB.Text = "Disable follow up letter to customer";
                isreview = true;
            }                
        }
    }
}
