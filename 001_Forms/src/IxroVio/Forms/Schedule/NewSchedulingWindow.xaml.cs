/*
 * A dialog for scheduling a job that hosts one of two scheme panels in MainGridFlow: InShopSchFlow
 * for in-shop work or AwaySchFlow for away work. The WFItem constructors load the in-shop panel at
 * once, with cur_dt preselected as its date. Clicking a scheme border swaps the panel, restyles
 * both tabs through SetButtons and resizes the window. XMClose(dt) stores the chosen date in
 * sc_date before closing, while the other close methods leave it unchanged. Title-bar handling
 * mirrors the map window: Tag-keyed buttons, plus drag or double-click on the header.
 */
using System;
using System.Windows;
using System.Windows.Input;

using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Forms.Schedule.miniforms;

namespace IxroVio.Forms.Schedule {
    /// <summary>
    /// Interaction logic for NewSchedulingWindow.xaml
    /// </summary>
    public partial class NewSchedulingWindow : Window {
        /// <summary>
        /// Passed to whichever flow panel is created. It stays null when the window is built from a
        /// ScheduleItem or with no arguments.
        /// </summary>
        private IxroVio.Data.WFItem env = null;
        private IxroVio.Data.ScheduleItem schItem = null;

        /// <summary>
        /// DateTime.MinValue means no date has been stored through XMClose(DateTime).
        /// </summary>
        public DateTime sc_date = DateTime.MinValue;
        /// <summary>
        /// The date preselected in the in-shop panel. It is the current time unless the
        /// two-argument WFItem constructor supplies another.
        /// </summary>
        private DateTime cur_dt = DateTime.Now;

        /// <summary>
        /// Конструктор формы
        /// </summary>
        public NewSchedulingWindow() {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the item and skips Load, so MainGridFlow stays empty until a scheme border is
        /// clicked.
        /// </summary>
        public NewSchedulingWindow(Data.ScheduleItem _schItem) {
            InitializeComponent();
            schItem = _schItem;
        }

        /// <summary>
        /// Конструктор формы
        /// </summary>
        /// <param name="_env">Рабочий объект</param>
        public NewSchedulingWindow(IxroVio.Data.WFItem _env) {
            InitializeComponent();
            this.env = _env;
            this.Load();


        }

        /// <summary>
        /// Конструктор формы
        /// </summary>
        /// <param name="_env">Рабочий объект</param>
        public NewSchedulingWindow(IxroVio.Data.WFItem _env, DateTime dt) {
            InitializeComponent();
            this.env = _env;
            this.cur_dt = dt;
            this.Load();


        }

        private void Load() {
            // Clearing first keeps only one flow panel in the grid at a time.
            MainGridFlow.Children.Clear();
            InShopSchFlow pFlow = new InShopSchFlow(this.env);
            pFlow.InDate.SelectedDate = cur_dt;
            MainGridFlow.Children.Add(pFlow);
        }
        /// <summary>
        /// Выбор схемы размещения В цеху
        /// </summary>
        private void Border_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
            // On each click the old panel is removed from the grid and a new one is built, with
            // its date reset to cur_dt.
            SetButtons(1);
            MainGridFlow.Children.Clear();
            InShopSchFlow pFlow = new InShopSchFlow(this.env);

            pFlow.InDate.SelectedDate = cur_dt;
            MainGridFlow.Children.Add(pFlow);

            this.Width = 800;
            this.Height = 650;
        }

        /// <summary>
        /// Выбор схемы размещения Away
        /// </summary>
        private void Border_PreviewMouseDown_1(object sender, MouseButtonEventArgs e) {
            SetButtons(2);

            MainGridFlow.Children.Clear();
            AwaySchFlow pAwayFlow = new AwaySchFlow(this.env);
            MainGridFlow.Children.Add(pAwayFlow);

            // Moving 350 px left keeps the centre in place when the window grows from 800 to 1500
            // wide. Each further click on this border moves the window another 350 px left.
            this.Left = this.Left - 350;
            this.Width = 1500;
            this.Height = 700;
        }

        /// <summary>
        /// Установка кнопок выбора схемы размещения
        /// </summary>
        /// <param name="v">Выбраная схема</param>
        private void SetButtons(int v) {
            // Case 1 highlights the in-shop tab and dims the away tab; case 2 does the reverse.
            // Any other value changes nothing.
            switch (v) {
                case 1:
                    InBrdr.Background = Data.Extensions.ToBrushColor("#444141");
                    InLbl.Foreground = Data.Extensions.ToBrushColor("#417EF7");
                    InLbl.FontWeight = FontWeights.Bold;

                    AwBrdr.Background = Data.Extensions.ToBrushColor("#343434");
                    AwLbl.Foreground = Data.Extensions.ToBrushColor("#979797");
                    AwLbl.FontWeight = FontWeights.Normal;

                    break;
                case 2:
                    InBrdr.Background = Data.Extensions.ToBrushColor("#343434");
                    InLbl.Foreground = Data.Extensions.ToBrushColor("#979797");
                    InLbl.FontWeight = FontWeights.Normal;

                    AwBrdr.Background = Data.Extensions.ToBrushColor("#444141");
                    AwLbl.Foreground = Data.Extensions.ToBrushColor("#417EF7");
                    AwLbl.FontWeight = FontWeights.Bold;

                    break;
            }
        }

        private void CloseEvent() {
            Close();
        }

        public void MClose() {
            Close();
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e) {
            try {
                int tag = 0;
                if (sender is System.Windows.Controls.Grid) {
                    int tagInt = 0;
                    // Tag 1 closes, 2 toggles maximize and 3 toggles minimize. A missing or
                    // non-numeric Tag leaves 0 and does nothing, and a null Tag's exception is
                    // ignored.
                    int.TryParse(((System.Windows.Controls.Grid)sender).Tag.ToString(), out tagInt);
                    tag = tagInt;
                }

                switch (tag) {
                    case 1:
                        MClose();
                        break;
                    case 2: // maximize
                        WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
                        break;
                    case 3: // minimize
                        WindowState = WindowState == WindowState.Minimized ? WindowState.Normal : WindowState.Minimized;
                        break;
                }
            }
            catch {
                // ignored
            }
        }
    
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
    {
      // A double left click toggles between maximized and normal, and every left press then starts
      // a window drag.
      if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2) {
        if (WindowState == WindowState.Normal) {
          WindowState = WindowState.Maximized;
        }
        else {
          WindowState = WindowState.Normal;
        }
      }

      if (e.ChangedButton == MouseButton.Left) {
        DragMove();
      }
    }

        public void XMClose(DateTime dt) {
            // sc_date is set before Close, so the value is already in place when a ShowDialog call
            // on this window returns.
            sc_date = dt;
            Close();
        }

        public void XMClose() {
            Close();
        }
    }
}
