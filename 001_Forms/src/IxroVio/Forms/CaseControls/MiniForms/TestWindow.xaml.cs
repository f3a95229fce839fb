using IxroVio.Data;
using System.Windows;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// The developers' test window of the case screen: shows the session it runs in (user, company, server)
    /// </summary>
    public partial class TestWindow : Window
    {
        public TestWindow()
        {
            InitializeComponent();
            Info.Text = "User: " + SessionInfo.Instance.Name + " (" + SessionInfo.Instance.user_id + ")\r\nCompany: " + SessionInfo.Instance.company_id + "\r\nServer: " + DefaultData.Instance.URI;
        }
    }
}
