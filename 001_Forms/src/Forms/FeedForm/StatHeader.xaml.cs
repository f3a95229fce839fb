/*
 * Header strip showing one upper-cased word, or two joined by an arrow.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.FeedForm
{
    /// <summary>
    /// Interaction logic for StatHeader.xaml
    /// </summary>
    public partial class StatHeader : UserControl
    {
        public StatHeader()
        {
            InitializeComponent();
        }
        public StatHeader(string fword, string lword=null)
        {
            InitializeComponent();
            
            // A null lword hides the second label and the arrow; an empty string is not null, so
            // it still shows the arrow beside a blank label.
            if (lword == null) {
                Fword.Content = fword.ToUpper();
                Lword.Visibility = Visibility.Hidden;
                Arrow.Visibility = Visibility.Hidden;
            }
            else
            {
                Fword.Content = fword.ToUpper();
                Lword.Content = lword.ToUpper();
            }
            InitializeComponent();
        }
    }
}
