/*
 * Edits one note line that belongs to an ICaseCommentItem collection by index. An Index below zero
 * marks a new blank line: its delete button and checkbox stay hidden until the first edit adds the
 * text to the collection and stores the returned index. Every later edit goes through EditItem
 * with the trimmed text. Checking the box opens MitchellMSG with the note, and only a reported
 * send locks the box and flags the item. Deleting asks for confirmation, removes the item by index
 * and detaches the control.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Helpers;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    public partial class CaseComLine : UserControl
    {
        /// <summary>
        /// -1 means the line is not yet in the collection.
        /// </summary>
        public int Index = -1;
        ICaseCommentItem Collection;
        /// <summary>
        /// Setting Text or IsChecked in the constructors fires TextChanged and Checked. This flag
        /// makes both handlers ignore those events until setup is done.
        /// </summary>
        bool isLoaded = false;
        WFItem env;

        public CaseComLine(WFItem _e, int index, string text, ICaseCommentItem _collection)
        {
            this.InitializeComponent();

            this.env = _e;

            this.Text.Text = text;
            this.Index = index;
            this.Collection = _collection;
            this.isLoaded = true;

            if (this.Index < 0)
            {
                this.DelBtn.Visibility = Visibility.Collapsed;
                this.Check.Visibility = Visibility.Hidden;
            }

            this.isLoaded = true;
        }

        public CaseComLine(WFItem _e, int index, CaseCommentTextItem item, ICaseCommentItem _collection)
        {
            this.InitializeComponent();

            this.env = _e;

            this.Text.Text = item.text;

            // DateTime.MinValue means no date, so the field stays blank; otherwise it shows, for
            // example, "03/07/2024 14:05".
            if (DateTime.MinValue != item.date)
                this.UserDate.Text = item.date.ToString("MM/dd/yyyy HH:mm");

            this.User.Text = DefaultData.Instance.GetNameOfUser(item.user_id) + ":";

            this.Index = index;
            this.Collection = _collection;

            // IsChecked is set before isLoaded becomes true, so Check_Checked returns without
            // opening the send dialog.
            if (item.isMitchSent)
            {
                this.Text.Background = "#FF006300".ToBrush();
                this.Check.IsChecked = true;
                this.Check.IsEnabled = false;
            }

            if (this.Index < 0)
            {
                this.DelBtn.Visibility = Visibility.Collapsed;
                this.Check.Visibility = Visibility.Hidden;
            }

            this.isLoaded = true;
        }

        private void CaseComment_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!isLoaded)
                return;

            if (this.Index < 0)
            {
                // Typing "a" on a new line calls AddItem("a"), keeps the returned index, and then
                // EditItem below writes the same text again.
                this.Index = Collection.AddItem(this.Text.Text.Trim());
                this.DelBtn.Visibility = Visibility.Visible;
                this.Check.Visibility = Visibility.Visible;
            }

            this.Collection.EditItem(this.Index, this.Text.Text.Trim());
        }

        public void SentIsMitchel(bool isIm)
        {
            this.Collection.EditItemIsMitch(this.Index, isIm);
        }

        private void DelBtn_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (WMessageBox.Show("Delete note?", true, true, "YES", "NO", false) == DialogResult.OK)
            {
                // The item is removed by its stored Index; a line still at -1 has its delete
                // button hidden and cannot reach this.
                this.Collection.RemoveItem(this.Index);
                ControlHelper.RemoveFromParent(this);
            }
        }

        private void Check_Checked(object sender, RoutedEventArgs e)
        {
            if (!this.isLoaded)
                return;

            MitchellMSG msg = new MitchellMSG(this.env);
            msg.NoteText.Text = this.Text.Text;
            // ShowDialog blocks until the dialog closes, so IsSent is read after the user has
            // finished.
            msg.ShowDialog();


            bool isSent = msg.IsSent;

            // If the note was not sent, the box stays checked and enabled, and the collection is
            // left unchanged.
            if (isSent == true)
            {
                this.Check.IsEnabled = false;
                this.SentIsMitchel(isSent);
            }
        }
    }
}
