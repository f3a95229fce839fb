using System;
using System.Windows;
using System.Windows.Controls;
using System.Reflection;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// Interaction logic for InProgress.xaml
    /// </summary>
    public partial class InProgress : UserControl
    {
        public InProgress()
        {
            InitializeComponent();
            // Shows the version of the assembly holding this control, in four parts, such as
            // 1.2.0.0.
            lVers.Content = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }
}
