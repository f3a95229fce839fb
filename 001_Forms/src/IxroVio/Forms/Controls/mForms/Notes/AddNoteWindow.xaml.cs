using System;
using System.Windows;
using System.Windows.Input;
using IxroVio.Data;

namespace IxroVio.Forms.Controls.mForms.Notes
{
    /// <summary>
    /// A new note of a type on a case (NotesWindow's add buttons): saved on the server with the status it
    /// starts with; note is the saved note, null when nothing was saved
    /// </summary>
    public partial class AddNoteWindow : Window
    {
        public CaseNotes note;
        private readonly WFItem env;
        private readonly int type;
        private readonly int status;

        public AddNoteWindow(WFItem _env, int _type, int _status)
        {
            InitializeComponent();
            env = _env;
            type = _type;
            status = _status;
            wTitle.Content = "Add " + Data.DataInfo.CaseNotesTypes.GetName(type) + " note: RO " + env.env_no;
            NoteText.Focus();
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(NoteText.Text))
            {
                return;
            }
            var n = new CaseNotes
            {
                envelope_id = env.Envelope_id,
                type = type,
                status = status,
                text = NoteText.Text.Trim(),
                user_id = SessionInfo.Instance.user_id,
                date = DateTime.Now,
                f1 = "",
            };
            n.id = await DataReader.SetCaseNote(n);
            if (n.id <= 0)
            {
                WMessageBox.Show("The note was not saved");
                return;
            }
            note = n;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }
    }
}
