/*
 * An on/off toggle drawn as a sliding ellipse. A click flips Checked and calls SetElipse, which
 * animates the ellipse margin to +50 or -50 over 0.3 seconds, swaps which car image is visible and
 * sets the fill color. The parameterless constructor does not call SetElipse, so the look starts
 * from the XAML. Setting Checked directly does not redraw, so callers must call SetElipse
 * afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Extensions = IxroVio.Helpers.ControlHelper;


namespace IxroVio.Forms.Controls.mForms
{
    /// <summary>
    /// Логика взаимодействия для CarToggle.xaml
    /// </summary>
    public partial class CarToggle : UserControl
    {
        public bool Checked { get; set; }
        public CarToggle()
        {
            Checked = false;
            InitializeComponent();

        }
        public CarToggle(bool _chk)
        {
            // Set before InitializeComponent and followed by SetElipse, so the control first
            // appears in the given state, animated.
            Checked = _chk;
            InitializeComponent();
            SetElipse();
        }
        private void setCheck()
        {
            if(Checked)
            {
                Checked = false;
            }
            else
            {
                Checked = true;
            }
            SetElipse();
        }
        public void SetElipse()
        {
            // Both animations are built on each call, but only the one matching Checked is
            // started; starting a new one on the same property replaces a run still in progress.
            var anT = new ThicknessAnimation(new Thickness(50,0,0,0), TimeSpan.FromSeconds(0.3));
            var anF = new ThicknessAnimation(new Thickness(-50,0,0,0), TimeSpan.FromSeconds(0.3));


            if(Checked)
            {
                elips.BeginAnimation(MarginProperty, anT);
                CarB.Visibility = Visibility.Visible;
                Car.Visibility = Visibility.Hidden;
                elips.Fill = Extensions.ToBrush("#017FFB");
            }
            else
            {
                elips.BeginAnimation(MarginProperty, anF);
                CarB.Visibility = Visibility.Hidden;
                Car.Visibility = Visibility.Visible;
                elips.Fill = Extensions.ToBrush("#979797");

            }
        }
        private void StackPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            setCheck();
        }
    }
}
