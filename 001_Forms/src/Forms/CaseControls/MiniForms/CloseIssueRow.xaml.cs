/*
 * Displays one problem that blocks closing a case. The label shows the text StringVars gives for
 * the issue type, and SetData picks out, from the issue's stored parameters, the one that names
 * the problem object. The issue itself stays reachable through a public field.
 */
using IxroVio.Data;
using IxroVio.ViewModels;
using IxroVio.Forms.Controls;

using System.Windows;
using System.Windows.Controls;

namespace IxroVio.Forms.CaseControls.MiniForms
{
    /// <summary>
    /// Логика взаимодействия для CloseIssueRow.xaml
    /// </summary>
    public partial class CloseIssueRow : UserControl
    {
        public CaseCloseIssues issue;
        public CloseIssueRow(CaseCloseIssues iss)
        {
            InitializeComponent();
            issue = iss;
            // The enum name of the issue type is the lookup key, for example
            // "INVOICE_NOT_RETURNED".
            Name.Content = StringVars.GetVar(issue.type.ToString());
            SetData();
        }

        void SetData () {
            string invNum;
            // Every parameter is read up front whatever the issue type, but only the ones the
            // switch below uses reach the screen.
            issue.GetStringData(CaseCloseIssueParams.INVOICE_NO,out invNum);

            string labType;
            issue.GetStringData(CaseCloseIssueParams.LABOR_TYPE, out labType);

            string partName;
            issue.GetStringData(CaseCloseIssueParams.PART_DESC, out partName);

            int userId = 0;
            issue.GetIntData(CaseCloseIssueParams.USER_ID, out userId);

            long invoiceId = 0;
            issue.GetLongData(CaseCloseIssueParams.INVOICE_ID, out invoiceId);

            long dbRef = 0;
            issue.GetLongData(CaseCloseIssueParams.DB_REF, out dbRef);

            long payrollID = 0;
            issue.GetLongData(CaseCloseIssueParams.PAYROLL_ID, out payrollID);

            double payrollLeft = 0;
            issue.GetDoubleData(CaseCloseIssueParams.PAYROLL_LEFT, out payrollLeft);
            switch (issue.type)
            {
                case CaseCloseIssueType.INVOICE_NOT_RETURNED:
                    Obj.Content = invNum;
                    break;
                case CaseCloseIssueType.PART_NOT_IN_ESTIMATE:
                    Obj.Content = partName;
                    break;
                case CaseCloseIssueType.PART_NOT_RECEIVED:
                    Obj.Content = partName;
                    break;
                // Payroll rows join the user's name, labor type and remaining amount with spaces.
                // Because of the F2 format, a payrollLeft of 12.5 shows as 12.50.
                case CaseCloseIssueType.PAYROLL_LABOR_NEGATIVE:
                    Obj.Content = DefaultData.Instance.GetNameOfUser(userId) + " " + labType + " " + payrollLeft.ToString("F2");
                    break;
                case CaseCloseIssueType.PAYROLL_LABOR_NOTPAID:
                    Obj.Content = DefaultData.Instance.GetNameOfUser(userId) + " " + labType + " " + payrollLeft.ToString("F2");
                    break;
                // PAYROLL_ISSUE and any other type leave Obj with whatever content the XAML gave
                // it.
                case CaseCloseIssueType.PAYROLL_ISSUE:
                    break;
                default:
                    break;
            }


        }

        private void EdtBtn_Click(object sender, RoutedEventArgs e)
        {
           
        }
    }
}
