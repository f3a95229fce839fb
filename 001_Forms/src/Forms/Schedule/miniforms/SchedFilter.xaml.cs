/*
 * Two toggle buttons each flip a flag on click; SetColor then repaints both buttons from the flags
 * and passes the pair to the host's callback.
 */
using IxroVio.Forms.Controls;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Schedule.miniforms
{
    /// <summary>
    /// Логика взаимодействия для SchedFilter.xaml
    /// </summary>
    public partial class SchedFilter : UserControl
    {
        public bool Op = false, Comp = false;

        public delegate void SetFilter(bool op, bool comp);
        /// <summary>
        /// Set by the host; while null, toggling only repaints.
        /// </summary>
        public SetFilter setFilter;
        public SchedFilter()
        {
            InitializeComponent();
        }

        private void BtnOp_Click(object sender, RoutedEventArgs e)
        {
            Op = Op ? false : true;
            SetColor();
        }

        private void BtnComp_Click(object sender, RoutedEventArgs e)
        {
            Comp = Comp ? false : true;
            SetColor();
        }

        public void SetColor()
        {
            // Both inactive buttons share one brush.
            BtnOp.Background = Op ? "#FA527A".ToBrush() : "#FF686465".ToBrush();
            BtnComp.Background = Comp ? "#78B77F".ToBrush() : "#FF686465".ToBrush();
            setFilter?.Invoke(Op, Comp);
        }
    }
}
