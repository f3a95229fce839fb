using IxroVio.Data;
using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.Controls
{
    /// <summary>
    /// The program's message box: the message with OK (and Cancel when ask), on top when topmost,
    /// titled Error when error; the two buttons may be given other texts (YES/NO)
    /// </summary>
    public class WMessageBox : Window
    {
        private Data.DialogResult result = Data.DialogResult.Cancel;

        public WMessageBox(string message, bool topmost, bool ask, bool error, string okText = "OK", string cancelText = "Cancel")
        {
            Title = error ? "Error" : "Message";
            Topmost = topmost;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            ResizeMode = ResizeMode.NoResize;

            var panel = new StackPanel() { Margin = new Thickness(16) };
            panel.Children.Add(new TextBlock() { Text = message, TextWrapping = TextWrapping.Wrap, MaxWidth = 420, Margin = new Thickness(0, 0, 0, 12) });
            var buttons = new StackPanel() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            var ok = new Button() { Content = okText, MinWidth = 70, IsDefault = true, Margin = new Thickness(4, 0, 0, 0) };
            ok.Click += (s, e) => { result = Data.DialogResult.OK; Close(); };
            buttons.Children.Add(ok);
            if (ask)
            {
                var cancel = new Button() { Content = cancelText, MinWidth = 70, IsCancel = true, Margin = new Thickness(4, 0, 0, 0) };
                cancel.Click += (s, e) => { result = Data.DialogResult.Cancel; Close(); };
                buttons.Children.Add(cancel);
            }
            panel.Children.Add(buttons);
            Content = panel;
        }

        public static Data.DialogResult Show(string message, bool topmost = false, bool showCancel = false, bool error = false)
        {
            return Show(message, topmost, showCancel, "OK", "Cancel", error);
        }

        public static Data.DialogResult Show(string message, bool topmost, bool showCancel, string okText, string cancelText, bool error = false)
        {
            Data.DialogResult res = Data.DialogResult.Cancel;
            var app = Application.Current;
            if (app == null)
            {
                return res;
            }
            app.Dispatcher.Invoke(() =>
            {
                var box = new WMessageBox(message, topmost, showCancel, error, okText, cancelText);
                box.ShowDialog();
                res = box.result;
            });
            return res;
        }
    }
}
