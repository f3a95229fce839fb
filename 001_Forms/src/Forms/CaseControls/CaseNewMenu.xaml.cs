/*
 * Case action menu: each button raises mClick with one CaseFlow.CaseButons value, and the
 * subscriber decides what that action does. SetOpenBtn swaps which of the close and open buttons
 * is visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using IxroVio.Helpers;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Логика взаимодействия для CaseNewMenu.xaml
    /// </summary>
    public partial class CaseNewMenu : UserControl
    {
        /// <summary>
        /// Holds the constructor flag isR, which is true unless the caller passes otherwise.
        /// </summary>
        private bool isreview = true;
        public CaseNewMenu(bool isR= true)
        {
            InitializeComponent();
            isreview = isR;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // mClick is invoked with ?., so with no subscriber a click does nothing; the same
            // holds for every button below.
            mClick?.Invoke(this, CaseFlow.CaseButons.Result);
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            mClick?.Invoke(this, CaseFlow.CaseButons.Delete);
        }
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            mClick?.Invoke(this, CaseFlow.CaseButons.MergeCase);
        }
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            mClick?.Invoke(this, CaseFlow.CaseButons.Reexport);
        }
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            mClick?.Invoke(this, CaseFlow.CaseButons.CHOWUSER);
        }
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            mClick?.Invoke(this, CaseFlow.CaseButons.CHINS);
        }
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            mClick?.Invoke(this, CaseFlow.CaseButons.MitchellMSG);
        }
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            mClick?.Invoke(this, CaseFlow.CaseButons.MitchellJOBSTATUS);
        }
        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            mClick?.Invoke(this, CaseFlow.CaseButons.CloseCase);
        }
        /// <summary>
        /// cls true, the default, hides CloseBtn and shows OpenBtn, and false does the reverse, so
        /// after each call exactly one of the two buttons is visible.
        /// </summary>
        public void SetOpenBtn(bool cls = true)
        {
            if (cls)
            {
                CloseBtn.Visibility = Visibility.Hidden;
                OpenBtn.Visibility = Visibility.Visible;
            }
            else
            {
                CloseBtn.Visibility = Visibility.Visible;
                OpenBtn.Visibility = Visibility.Hidden;
            }

        }
        private void OpenBtn_Click(object sender, RoutedEventArgs e)
        {
            mClick?.Invoke(this, CaseFlow.CaseButons.OpenCase);
        }
        /// <summary>
        /// Click on the export of ccc
        /// </summary>
        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            mClick?.Invoke(this, CaseFlow.CaseButons.ExportCCC);

        }
        /// <summary>
        /// Handler type for mClick; sender is this menu and type names the chosen action.
        /// </summary>
        public delegate void MenuItemClick(object sender, CaseFlow.CaseButons type);
        /// <summary>
        /// A public delegate field rather than an event, so an owner assigning it with = replaces
        /// any earlier handler.
        /// </summary>
        public MenuItemClick mClick;
        /// <summary>
        /// Open to case folder
        /// </summary>
        private void Button_Click_10(object sender, RoutedEventArgs e)
        {
            mClick?.Invoke(this, CaseFlow.CaseButons.CaseFolder);

        }
    }
}
