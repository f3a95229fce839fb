/*
 * Shows a case's notes as NoteRow entries in DTable, built from env.CaseNotes and narrowed by the
 * type passed to the constructor. It also gathers their type names into an editable combo that
 * hides rows not matching the chosen name. Notes added through AddNoteWindow go into
 * DefaultData.Instance.CaseNotes and get a row here. A subscription to WFEventManager, held until
 * the window closes, removes deleted notes from that same list. Borderless title-bar grids handle
 * closing, maximizing, minimizing and dragging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.EvenManager;
using DataInfo = IxroVio.Data.DataInfo;

namespace IxroVio.Forms.Controls.mForms.Notes {
    /// <summary>
    /// Interaction logic for NotesWindow.xaml
    /// </summary>
    public partial class NotesWindow : System.Windows.Window {
        #region fields
        WFItem env;
        /// <summary>
        /// -1 lists every note and allows the type combo. 0 also lists every note, but the combo
        /// stays hidden because only -1 makes it visible.
        /// </summary>
        int type = -1;
        List<string> cmb = new List<string>();
        string typeNotes = "";
        #endregion

        #region constructors
        public NotesWindow() {
            InitializeComponent();
        }

        public NotesWindow(WFItem _env, int _type = -1) {
            InitializeComponent();
            cmb_Type.Visibility = Visibility.Hidden;
            env = _env;
            type = _type;
            // The combo shows only for -1 and only when more than one distinct name exists. Names
            // A, A, B become A, B, and then All, A, B.
            if (_type == -1) {
                cmb_Type.Visibility = Visibility.Visible;
            }
            GenData();
            cmb = cmb.Distinct().ToList();
            if (cmb.Count > 1) {
                cmb.Insert(0, "All");
                cmb_Type.ItemsSource = cmb;
            } else {
                cmb_Type.Visibility = Visibility.Hidden;
            }
            WFEventManager.Instance.RiseAction += NotesAction;
            // The singleton's event holds a reference to this window. Unsubscribing on Closed
            // stops deletes from reaching a closed window.
            Closed += (s, e) => WFEventManager.Instance.RiseAction -= NotesAction;
        }
        #endregion

        // a note deleted in a row leaves the notes that the window adds to (DefaultData.CaseNotes) as well
        private void NotesAction(object sender, Events ev, object data) {
            // data is converted again for each note the predicate checks. A value Convert.ToInt32
            // can't handle throws here.
            if (ev == Events.DeleteNote)
                DefaultData.Instance.CaseNotes.RemoveAll(n => n.id == Convert.ToInt32(data));
        }

        void GenData() {
            foreach (var i in env.CaseNotes) {
                if ((type <= 0) || (type==i.type)) {
                    var _n = new NoteRow(i);
                    // Added once per listed note. The constructor removes the duplicates
                    // afterwards.
                    cmb.Add(DataInfo.CaseNotesTypes.GetName(i.type));
                    DTable.Children.Add(_n);
                }
            }
        }

        private void SrcCmb(object sender, RoutedEventArgs e) {
            cmb_Type.IsDropDownOpen = true;
            // Assumes the event came from the combo's editable TextBox. Moving the caret to the
            // end of the selection keeps the next keystroke from replacing auto-selected text.
            var txt = (System.Windows.Controls.TextBox)e.OriginalSource;
            txt.Select(txt.SelectionStart + txt.SelectionLength, 0);
            (System.Windows.Data.CollectionViewSource.GetDefaultView(cmb_Type.ItemsSource)).Filter = s => ((string)s).IndexOf(cmb_Type.Text, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }

        private void CloseEvent() {
            Close();
        }

        public void MClose() {
            Close();
        }

        private void Ellipse_MouseDown(object sender, MouseButtonEventArgs e) {
            // The grid's Tag picks the action: 1 closes, 2 toggles maximized and 3 toggles
            // minimized. A non-grid sender or an unparsable tag leaves 0, which does nothing, and
            // any exception is swallowed.
            try {
                int i = 0;
                if (sender is Grid) {
                    int.TryParse(((Grid)sender).Tag.ToString(), out int j);
                    i = j;
                }
                switch (i) {
                    case 1:
                        MClose();
                        break;

                    case 2:
                        if (WindowState == WindowState.Maximized) {
                            WindowState = WindowState.Normal;
                        } else {
                            WindowState = WindowState.Maximized;
                        }
                        break;

                    case 3:
                        if (WindowState == WindowState.Minimized) {
                            WindowState = WindowState.Normal;
                        } else {
                            WindowState = WindowState.Minimized;
                        }
                        break;

                    default:
                        break;
                }
            } catch { }
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e) {
            // A left double-click toggles Normal/Maximized, and then DragMove still runs for that
            // same press.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2) {
                if (WindowState == WindowState.Normal) {
                    WindowState = WindowState.Maximized;
                } else {
                    WindowState = WindowState.Normal;
                }
            }
            if (e.ChangedButton == MouseButton.Left) {
                DragMove();
            }
        }

        private void AddNote_Click(object sender, RoutedEventArgs e) {
            // ShowDialog blocks until the dialog closes, and a null note means nothing was
            // created. The new row is added without checking the current type filter, and the
            // combo list is not updated.
            var _window = new Forms.Controls.mForms.Notes.AddNoteWindow(env, 2, 2);
            _window.ShowDialog();
            if (_window.note != null) {
                DefaultData.Instance.CaseNotes.Add(_window.note);
                var _n = new NoteRow(_window.note);
                DTable.Children.Add(_n);
            }
        }

        /// <summary>
        /// Each checked toggle goes through the same path as a click, so it becomes unchecked and
        /// its toggleChanged handlers fire. A child that isn't a NoteRow fails the cast, and the
        /// catch ends the loop there.
        /// </summary>
        private void MarkAll_Click(object sender, RoutedEventArgs e) {
            try {
                foreach (NoteRow i in DTable.Children) {
                    if (i.nToggle.Checked) {
                        i.nToggle.StackPanel_MouseDown(i.nToggle, null);
                    }
                }
            } catch { }
        }

        private void AddPISNote_Click(object sender, RoutedEventArgs e) {
            var _window = new Forms.Controls.mForms.Notes.AddNoteWindow(env, 7, 0);
            _window.ShowDialog();
            if (_window.note != null) {
                DefaultData.Instance.CaseNotes.Add(_window.note);
                var _n = new NoteRow(_window.note);
                DTable.Children.Add(_n);
            }
        }

        private void cmb_Type_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            try {
                if (cmb_Type.SelectedItem != null) {
                    if (cmb_Type.SelectedItem.ToString() != "All") {
                        typeNotes = cmb_Type.SelectedItem.ToString();
                        foreach (var i in DTable.Children) {
                            if (i is NoteRow) {
                                var _nr = (NoteRow)i;
                                // Case-insensitive substring match against the row's type label,
                                // so a name that is part of a longer one matches both. Hidden rows
                                // still take up their layout space.
                                if (_nr.RType.Content.ToString().ToUpper().Contains(typeNotes.ToUpper())) {
                                    _nr.Visibility = Visibility.Visible;
                                } else {
                                    _nr.Visibility = Visibility.Hidden;
                                }
                            }
                        }
                    } else {
                        foreach (var i in DTable.Children) {
                            if (i is NoteRow) {
                                ((NoteRow)i).Visibility = Visibility.Visible;
                            }
                        }
                    }
                }
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Same filtering as SrcCmb, but it reads the combo from sender. Items are kept when they
        /// contain the typed text in any case.
        /// </summary>
        private void cmb_Type_TextChanged(object sender, TextChangedEventArgs e) {
            if(sender is ComboBox) {
                var cm = (ComboBox)sender;
                cm.IsDropDownOpen= true;

                var txt = (System.Windows.Controls.TextBox)e.OriginalSource;
                txt.Select(txt.SelectionStart + txt.SelectionLength, 0);

                (System.Windows.Data.CollectionViewSource.GetDefaultView(cm.ItemsSource)).Filter = s => ((string)s).IndexOf(cm.Text, StringComparison.CurrentCultureIgnoreCase) >= 0;
            }
        }
    }

    /// <summary>
    /// Subtracts 150 from a boxed double, for example 600 becomes 450. Any other value type fails
    /// the cast, and ConvertBack throws, so it works one way only.
    /// </summary>
    public class NoteHeightConverter : System.Windows.Data.IValueConverter {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            return (double)value - 150;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
