using IxroVio.Data;
using IxroVio.Forms.Controls;
using IxroVio.Properties;
using System.Windows;

namespace IxroVio
{
    /// <summary>
    /// The start: the server's addresses from the settings, sign-in, then the main window
    /// </summary>
    public partial class App : Application
    {
        protected override async void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            DefaultData.Instance.URI = Settings.Default.URI;
            DefaultData.Instance.SURI = Settings.Default.SURI;
            string error = await DataReader.SignIn(Settings.Default.Login, Settings.Default.Password);
            if (error != null)
            {
                WMessageBox.Show(error, true, false, true);
                Shutdown();
                return;
            }
            MainWindow = new MainWindow();
            MainWindow.Show();
        }
    }
}
