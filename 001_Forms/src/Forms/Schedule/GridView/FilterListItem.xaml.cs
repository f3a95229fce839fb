/*
 * Shows one filter condition as a row titled with the result of its GetName and keeps that
 * condition in the public filter field for the code that holds the row.
 */
using IxroVio.Data;
using IxroVio.Forms.Controls;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace IxroVio.Forms.Schedule.GridView
{
    /// <summary>
    /// Логика взаимодействия для FilterListItem.xaml
    /// </summary>
    public partial class FilterListItem : UserControl
    {
        public IGVFilter filter;
        public FilterListItem(IGVFilter _f)
        {
            InitializeComponent();
            filter = _f;
            Title.Content = filter.GetName();
        }

        private void Delete_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
