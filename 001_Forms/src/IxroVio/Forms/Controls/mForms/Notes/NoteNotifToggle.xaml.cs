/*
 * A two-state switch whose state sits in _ch. A mouse press goes through setCheck, which flips
 * Checked and then raises toggleChanged with the new value. Every assignment to Checked, from the
 * constructors or from outside, runs SetElipse to slide the knob and recolor it, but does not
 * raise the event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace IxroVio.Forms.Controls.mForms.Notes {
    /// <summary>
    /// Interaction logic for NoteNotifToggle.xaml
    /// </summary>
    public partial class NoteNotifToggle : ContentControl {
        #region private fields
        bool _ch = false;
        #endregion

        #region public events
        /// <summary>
        /// Raised only from setCheck, so only a press or a direct call to StackPanel_MouseDown
        /// reaches handlers, never a plain assignment to Checked.
        /// </summary>
        public event ToggleChanged toggleChanged;
        public delegate void ToggleChanged(bool data);

        #endregion

        #region public fields
        public bool Checked {
            get { return _ch; }
            // SetElipse runs even when the value is unchanged, so the slide animation restarts on
            // every assignment.
            set { _ch = value;SetElipse(); }
        }
        #endregion

        #region constructors
        public NoteNotifToggle(string t) {
            InitializeComponent();

            Checked = false;
            Title.Content = t;
        }

        public NoteNotifToggle() {
            InitializeComponent();
            Checked = false;
        }
        public NoteNotifToggle(string t, bool _chk) {
            InitializeComponent();
            Checked = _chk;
            Title.Content = t;
        }
        #endregion

        #region methods
        void setCheck() {
            if (Checked) {
                Checked = false;
            } else {
                Checked = true;
            }
            // Invoked after the flip, so handlers receive the new state: true after turning on.
            toggleChanged?.Invoke(Checked);
        }

        public void SetElipse() {
            // Only target margins are given, so each animation starts from the knob's current
            // margin. Pressing again mid-slide reverses from where the knob is, not from the far
            // end.
            ThicknessAnimation a2r = new ThicknessAnimation(new Thickness(30, 0, 0, 0), TimeSpan.FromSeconds(0.3));
            ThicknessAnimation r2a = new ThicknessAnimation(new Thickness(-30, 0, 0, 0), TimeSpan.FromSeconds(0.3));
            if (Checked) {
                elips.BeginAnimation(FrameworkElement.MarginProperty, a2r);
                mBorder.Background = "#FF438739".ToBrush();
                elips.Fill = "#017FFB".ToBrush();
            } else {
                elips.BeginAnimation(FrameworkElement.MarginProperty, r2a);
                mBorder.Background = "#444141".ToBrush();
                elips.Fill = "#979797".ToBrush();
            }
        }
        #endregion

        /// <summary>
        /// Public so NotesWindow's MarkAll can call it with null arguments, which are never read.
        /// </summary>
        public void StackPanel_MouseDown(object sender, MouseButtonEventArgs e) {
            setCheck();
        }
    }
}
