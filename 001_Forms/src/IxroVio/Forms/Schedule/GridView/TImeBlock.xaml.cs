/*
 * A coloured bar whose width shows a span of days at 25 pixels per day. A double left click opens
 * a CaseDetailWindow when data holds a WFItem.
 */
using IxroVio.Data;
using IxroVio.Forms.CaseControls;
using IxroVio.Forms.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Schedule.GridView
{
    /// <summary>
    /// Interaction logic for TImeBlock.xaml
    /// </summary>
    public partial class TImeBlock : UserControl
    {
        /// <summary>
        /// Set by the caller. Only a WFItem value reacts to a double click.
        /// </summary>
        public object data;

        double width = 1;
        public TImeBlock(double w = 1)
        {
            InitializeComponent();
            width = w;

            mBorder.Width = w;


        }

        public TImeBlock(DateTime d1, DateTime d2)
        {
            InitializeComponent();
            // Two days give 50 pixels. A zero or negative span gets 3 pixels so the bar still
            // shows.
            width = (d2 - d1).TotalDays * 25;

            mBorder.Width = width > 0 ? width : 3;
        }

        public void SetColor(string color)
        {
            mBorder.Background = color.ToBrush();
        }

        public TImeBlock()
        {
            InitializeComponent();
        }

        private void mBorder_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a double click with the left button counts. Single clicks and other buttons do
            // nothing.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (data != null)
                {
                    if (data is WFItem w)
                    {
                        var wind = new CaseDetailWindow(w, false);
                        wind.Show();
                    }
                }
            }
        }
    }
}
