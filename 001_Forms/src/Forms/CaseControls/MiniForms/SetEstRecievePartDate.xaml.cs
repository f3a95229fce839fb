/*
 * Lets the user pick one expected receive date for a list of warehouse parts, showing each part's
 * line description in a white label and preselecting the date two days after today. Save writes
 * the date onto every part object in the list, pushes the list into the shared DefaultData
 * instance, raises UpdateRecieveSchPartsDate with the same list, and then awaits SaveWHPartList;
 * Auto closes without touching the parts. The remaining handlers drive the custom title bar:
 * close, maximize and minimize buttons, plus dragging and double-click resizing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    public partial class SetEstRecievePartDate : Window
    {
        /// <summary>
        /// Replaced in the constructor by the caller's list itself, so the date written in Save
        /// lands on the caller's part objects.
        /// </summary>
        List<Data.WHPart> parts = new List<Data.WHPart>();
        public SetEstRecievePartDate(List<Data.WHPart> _p)
        {
            InitializeComponent();
            DateRec.SelectedDate = DateTime.Today.AddDays(2);
            parts = _p;
            foreach (var _p_ in parts)
            {
                PartsList.Children.Add(new Label()
                {
                    Content = _p_.line_description,
                    Foreground = Data.Extensions.ToBrushColor("#FFF")
                });
            }
        }
        // Close Window

        private void CloseEvent()
        {
            this.Close();
        }

        public void MClose()
        {
            this.Close();
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                int command = 0;
                if (sender is Grid)
                {
                    // Only a Grid sender with a numeric Tag yields a command: 1 closes, 2 toggles
                    // maximized, 3 toggles minimized; a failed parse leaves 0, and any exception,
                    // such as a null Tag, is swallowed by the empty catch.
                    int.TryParse(((Grid)sender).Tag.ToString(), out int _r);
                    command = _r;
                }
                switch (command)
                {
                    case 1: MClose(); break;
                    case 2:
                        if (WindowState == WindowState.Maximized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Maximized;
                        }
                        break;
                    case 3:
                        if (WindowState == WindowState.Minimized)
                        {
                            this.WindowState = WindowState.Normal;
                        }
                        else
                        {
                            this.WindowState = WindowState.Minimized;
                        }
                        break;


                    default:
                        break;
                }
            }
            catch
            {

            }
        }


        // TOP Movable Line

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                // A left double-click toggles between maximized and normal; every left press then
                // starts a window drag.
                if (e.ClickCount == 2)
                {
                    if (this.WindowState == WindowState.Maximized)
                    {
                        this.WindowState = WindowState.Normal;
                    }
                    else
                    {
                        this.WindowState = WindowState.Maximized;
                    }
                }
            }
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        private void Auto_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            // Closing first does not discard the fields or the picker's selected date, which the
            // loop below still reads.
            this.Close();
            foreach (var p in parts)
            {
                // With no date selected every part gets DateTime.MinValue.
                p.date_use = DateRec.SelectedDate.HasValue ? DateRec.SelectedDate.Value : DateTime.MinValue;
            }
            Data.DefaultData.Instance.UpdateUseDateWhParts(parts);
            EvenManager.WFEventManager.Event(this, EvenManager.Events.UpdateRecieveSchPartsDate, parts);
            await Data.DataReader.SaveWHPartList(parts);

        }
    }
}
