namespace IxroVio.Forms.Schedule.NewScheduling
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MWeekH.xaml
    /// </summary>
    public partial class MWeekH : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MWeekH"/> class.
        /// </summary>
        public MWeekH()
        {
            // Loads the XAML markup; named child elements are null until this runs.
            this.InitializeComponent();
        }
    }
}
