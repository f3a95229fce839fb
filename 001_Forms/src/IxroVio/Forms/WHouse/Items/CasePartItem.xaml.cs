/*
 * A list row for a warehouse part that shows its description and OEM number and, after a
 * confirmation prompt, lets the user delete the part or unlink it from its case. Type 1 parts are
 * shown in grey and have no unlink button. Each action updates the database through DataReader,
 * then the DefaultData cache, and removes the row from its parent StackPanel.
 */
namespace IxroVio.Forms.WHouse.Items;

using Controls;
using Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Interaction logic for CasePartItem.xaml
/// </summary>
public partial class CasePartItem : UserControl
{
    private WHPart part;

    public CasePartItem(WHPart item)
    {
        InitializeComponent();
        part = item;
        DescPart.Text = item.line_description + " " + item.oem_number;
        Unlink.Visibility = item.type == 1 ? Visibility.Collapsed : Visibility.Visible;
        DescPart.Foreground = item.type == 1 ? "#FF686565".ToBrush() : "#FF040404".ToBrush();
    }

    /// <summary>
    /// The cache and the row change only when the database delete returns true; if the parent is
    /// not a StackPanel, the exception is swallowed and the row stays.
    /// </summary>
    private async void Delete_Click(object sender, RoutedEventArgs e)
    {
        if (Controls.WMessageBox.Show("Are you sure want to delete this part from storage", true, true) == DialogResult.OK)
        {
            if (await DataReader.DelWHPart(part))
            {
                DefaultData.Instance.DelWHPart(part);
                //Patch remove from UI
                try
                {
                    (Parent as StackPanel)!.Children.Remove(this);
                }
                catch
                {
                    // ignored
                }
            }
        }
    }

    /// <summary>
    /// The in-memory part's envelope_id is cleared before saving, and the cached entry with the
    /// same id is cleared only when SavePart returns a positive value. The row is removed once the
    /// prompt is confirmed either way.
    /// </summary>
    private async void Unlink_Click(object sender, RoutedEventArgs e)
    {
        if (Controls.WMessageBox.Show("Are you sure want to unlink this part from case", true, true) == DialogResult.OK)
        {
            part.envelope_id = 0;
            if (await DataReader.SavePart(part) > 0)
            {
                var b = DefaultData.Instance.parts_list.FirstOrDefault(i => i.id == this.part.id);
                if (b != null)
                    b.envelope_id = 0;
            }

            try
            {
                (Parent as StackPanel)!.Children.Remove(this);
            }
            catch
            {
                // ignored
            }
        }
    }
}
