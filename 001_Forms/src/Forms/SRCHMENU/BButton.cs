/*
 * A WPF Button that carries an extra public IsChecked flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.SRCHMENU
{
    public class BButton: Button
    {
        public bool IsChecked;
    }
}
