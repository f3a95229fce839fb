/*
 * Builds one plate that shows a name and a count, tinted by state: an owned plate gets a highlight
 * background, and a zero count greys the background and both labels.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace IxroVio.Forms.CaseControls
{
    /// <summary>
    /// Логика взаимодействия для CPesicPlate.xaml
    /// </summary>
    public partial class CPesicPlate : UserControl
    {
        public CPesicPlate(string name, int cnt, bool owns = false)
        {
            InitializeComponent();
            Name.Content = name;
            Counts.Content = cnt;
            if(owns)
            {
                Brd.Background = Forms.Extensions.ToBrush("#F3AD2E");
            }
            // This runs after the owns check, so a zero count overrides the owned highlight even
            // when owns is true.
            if (cnt == 0)
            {
                Brd.Background = Forms.Extensions.ToBrush("#5B5B5B");
                Name.Foreground = Forms.Extensions.ToBrush("#8D8D8D");
                Counts.Foreground = Forms.Extensions.ToBrush("#8D8D8D");
            }
        }
    }
}
