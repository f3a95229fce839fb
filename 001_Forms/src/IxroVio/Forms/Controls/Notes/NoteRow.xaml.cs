/*
 * Shows one case note as a row with its text, type name, a "Notify" toggle and action buttons, and
 * keeps the note's status in step with the data store. The constructor fills the row from the note
 * and calls SetButtons, which sets the controls from the note's type and status. The toggle and
 * Complete handlers change the note in place, write it back through DataReader.SetCaseNote, raise
 * UpdateCase for the note's envelope, and then call SetButtons again. The note object is shared
 * with the caller, so its changes are visible there too.
 */
using IxroVio.EvenManager;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Controls.mForms.Notes
{
    /// <summary>
    /// Логика взаимодействия для NoteRow.xaml
    /// </summary>
    public partial class NoteRow : UserControl
    {
        /// <summary>
        /// Set only by the second constructor; RDesc_TextChanged is the one handler that checks it
        /// for null.
        /// </summary>
        public Data.CaseNotes note;

        public NoteRow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The type label comes from looking up the numeric note type, and SetButtons must run
        /// after the note is assigned because it reads it.
        /// </summary>
        public NoteRow(Data.CaseNotes _note)
        {
            InitializeComponent();
            note = _note;
            RDesc.Text = note.text;
            RType.Content = Data.DataInfo.CaseNotesTypes.GetName(note.type) ;
            nToggle.Title.Content = "Notify";
            SetButtons();
        }

        /// <summary>
        /// Recomputes the controls from note.type and note.status: status 0 checks the toggle,
        /// while 1 and 2 clear it. Complete starts hidden and the later blocks only reveal it: type
        /// 1 shows it at status 1, type 2 at status 0 or 1, and every other type keeps it hidden.
        /// Types 2 and 7 also make the text editable. For example, type 2 with status 1 gives an
        /// unchecked toggle and a visible Complete button.
        /// </summary>
        private void SetButtons()
        {
            Complete.Visibility = Visibility.Hidden;


            switch (note.status)
            {
                case 0:
                    nToggle.Checked = true;
                    break;
                case 1:
                    nToggle.Checked = false;
                    break;
                case 2:
                    nToggle.Checked = false;
                    break;
            }


            if (note.type == 3)
            {
                InvPicBtn.Visibility = Visibility.Visible;
            }

            if (note.type == 1)
            {
                switch (note.status)
                {
                    case 0:
                        nToggle.Checked = true;
                        Complete.Visibility = Visibility.Hidden;
                        break;
                    case 1:
                        nToggle.Checked = false;
                        Complete.Visibility = Visibility.Visible;
                        break;
                    case 2:
                        Complete.Visibility = Visibility.Hidden;
                        nToggle.Checked = false;
                        break;
                }
            }

            if (note.type == 2)
            {
                RDesc.IsReadOnly = false;
                RDesc.Cursor = null;
                switch(note.status)
                {
                    case 0:
                        Complete.Visibility = Visibility.Visible;
                        nToggle.Checked = true;
                        break;
                    case 1:
                        Complete.Visibility = Visibility.Visible;
                        nToggle.Checked = false;
                        break;
                    case 2:
                        Complete.Visibility = Visibility.Hidden;
                        nToggle.Checked = false;
                        break;

                }
            }

            if(note.type == 3 || note.type == 4 || note.type == 5
                || note.type == 6 || note.type == 9 || note.type == 13)
            {
                Complete.Visibility = Visibility.Hidden;
                switch (note.status)
                {
                    case 0:
                        nToggle.Checked = true;
                        break;
                    case 1:
                        nToggle.Checked = false;
                        break;
                    case 2:
                        nToggle.Checked = false;
                        break;
                }
            }

            if(note.type == 7)
            {
                RDesc.IsReadOnly = false;
                RDesc.Cursor = null;
                switch (note.status)
                {
                    case 0:
                        nToggle.Checked = true;
                        break;
                    case 1:
                        nToggle.Checked = false;
                        break;
                    case 2:
                        Complete.Visibility = Visibility.Hidden;
                        nToggle.Checked = false;
                        break;
                }

            }

            // This check comes last so that a note with id 0 never shows Complete, whatever its
            // type and status.
            if(note.id==0)
            {
                Complete.Visibility = Visibility.Hidden;

            }
        }

        public void Aknow_Click(object sender, RoutedEventArgs e) 
        {
        }

        /// <summary>
        /// Marks the note done with status 2, saves it and raises UpdateCase. SetButtons then hides
        /// Complete and clears the toggle for every type.
        /// </summary>
        private void Complete_Click(object sender, RoutedEventArgs e)
        {
            Complete.Visibility = Visibility.Hidden;
            note.status = 2;
            Data.DataReader.SetCaseNote(note);
            WFEventManager.Event(this, Events.UpdateCase, note.envelope_id);
            SetButtons();
        }

        private void Attent_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            // The note is deleted from the store before the row is removed from view.
            if(WMessageBox.Show("Are you sure want to delete note",true,true) == Data.DialogResult.OK)
            {
                Data.DataReader.DeleteCaseNote(note);
                try
                {
                    ((StackPanel)this.Parent).Children.Remove(this);
                    WFEventManager.Event(this, Events.DeleteNote, note.id);
                    WFEventManager.Event(this, Events.UpdateCase, note.envelope_id);

                }
                catch { }

            }
        }

        private void RDesc_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Acts only when the note's envelope resolves to an item. Type 4 notes open the case
            // detail window on its supplements, and other types do nothing.
            if(Data.DefaultData.Instance.GetItem(note.envelope_id, out Data.WFItem item))
            {
                switch(note.type)
                {
                    case 4:
                        var w = new Forms.CaseControls.CaseDetailWindow(item, false);
                        w.Show();
                        w.OpenSupplements();
                        break;
                }

            }
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Load runs before ShowDialog because ShowDialog blocks until the history window
            // closes.
            Forms.CaseControls.ObjHistoryWindow oh = new CaseControls.ObjHistoryWindow(9, note.id);
            oh.Load();
            oh.ShowDialog();
        }

        private void RDesc_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The IsLoaded check keeps the text set in the constructor from counting as an edit.
            // Only the editable types 2 and 7 copy the text into the note and reveal Save; nothing
            // is stored until SAveBtn is clicked.
            if(IsLoaded)
            {
                if(note != null)
                {
                    if(note.type == 2 || note.type == 7)
                    {
                        note.text = RDesc.Text;
                        SAveBtn.Visibility = Visibility.Visible;
                    }
                }
            }
            
        }

        /// <summary>
        /// Persists the edited text without raising UpdateCase.
        /// </summary>
        private void SAveBtn_Click(object sender, RoutedEventArgs e)
        {
            SAveBtn.Visibility = Visibility.Hidden;
            Data.DataReader.SetCaseNote(note);

        }

        /// <summary>
        /// Checking sets status 0 and unchecking sets status 1, so a completed note with status 2
        /// becomes active again when toggled. Each change is saved and broadcast at once.
        /// </summary>
        private void nToggle_toggleChanged(bool data)
        {
            if (data)
            {
                note.status = 0;
                Data.DataReader.SetCaseNote(note);
                WFEventManager.Event(this, Events.UpdateCase, note.envelope_id);

                SetButtons();
            }
            else
            {
                note.status = 1;
                Data.DataReader.SetCaseNote(note);
                WFEventManager.Event(this, Events.UpdateCase, note.envelope_id);

                SetButtons();
            }
        }

        /// <summary>
        /// Only type 3 notes open an invoice picture; an id of 0 or less opens nothing.
        /// </summary>
        private void InvPicBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(note.type == 3)
            {
                var picid = note.GetPicId();
                if(picid > 0)
                {
                    var w = new WHouse.miniForms.OCRInvoiceWindow(picid);
                    w.Show();
                    w.Load();

                }
            }
        }
    }
}
