using IxroVio.Data;
using System.Windows;

namespace IxroVio.Forms.WHouse.miniForms
{
    /// <summary>
    /// The note (comment) of a case's part: TShow shows it for editing and returns the note kept; a saved note
    /// is saved with the part on the server
    /// </summary>
    public partial class ParNoteWindow : Window
    {
        private readonly WHPart part;
        private string note;

        public ParNoteWindow(WHPart _part)
        {
            InitializeComponent();
            part = _part;
            note = part.comment ?? "";
            PartDesc.Text = part.oem_number + " " + part.line_description;
            Note.Text = note;
        }

        public string TShow()
        {
            ShowDialog();
            return note;
        }

        private async void Save_Click(object sender, RoutedEventArgs e)
        {
            note = Note.Text.Trim();
            part.comment = note;
            if (await DataReader.SavePart(part) > 0)
                DefaultData.Instance.SavePart(part);
            Close();
        }
    }
}
