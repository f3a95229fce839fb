/*
 * A menu control that turns each button click into one callback, mClick, passing the control
 * itself and a CaseFlow.CaseButons value naming the chosen action. Each handler with a body raises
 * a fixed value, so the subscriber decides what each action does.
 */
using System.Windows.Controls;
using System.Windows;

namespace IxroVio.Forms.CaseControls {
    public partial class ImageMenu : UserControl {

        #region Event
        /// <summary>
        /// The sender is the menu control, not the clicked button, so handlers can tell actions
        /// apart only by the enum value.
        /// </summary>
        public delegate void MenuItemClick(object sender, CaseFlow.CaseButons type);
        /// <summary>
        /// This is a plain field rather than an event, so assigning with = replaces any earlier
        /// subscriber; while it is null, clicks are silently ignored through ?.Invoke.
        /// </summary>
        public MenuItemClick mClick;
        #endregion

        #region Init
        public ImageMenu() {
            // InitializeComponent loads the XAML markup.
            InitializeComponent();
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {

        }
        #endregion

        #region Event Binding
        private void Button_Click(object sender, RoutedEventArgs e) {
            // Raises Result.
            mClick?.Invoke(this, CaseFlow.CaseButons.Result);
        }

        private void Button_Click_1(object sender, RoutedEventArgs e) {
            mClick?.Invoke(this, CaseFlow.CaseButons.Share);
        }

        private void Button_Click_2(object sender, RoutedEventArgs e) {
            mClick?.Invoke(this, CaseFlow.CaseButons.Note);
        }
        private void Button_Click_3(object sender, RoutedEventArgs e) {
            mClick?.Invoke(this, CaseFlow.CaseButons.MoveTo);
        }
        private void Button_Click_4(object sender, RoutedEventArgs e) {
            mClick?.Invoke(this, CaseFlow.CaseButons.DeletePhoto);
        }
        private void Button_Click_5(object sender, RoutedEventArgs e) {
        }

        private void Button_Click_6(object sender, RoutedEventArgs e) {
            mClick?.Invoke(this, CaseFlow.CaseButons.SendMitchell);
        }

        private void Button_Click_7(object sender, RoutedEventArgs e) {
            mClick?.Invoke(this, CaseFlow.CaseButons.SendMitchellUpload);
        }
        private void Button_Click_8(object sender, RoutedEventArgs e) {
            mClick?.Invoke(this, CaseFlow.CaseButons.AttachToInv);
        }

        private void Button_Click_9(object sender, RoutedEventArgs e) {
            mClick?.Invoke(this, CaseFlow.CaseButons.PostInvoice);
        }

        #endregion

    }
}
