/*
 * Shows one assignable person by name in a schedule list and keeps that person's id and role for
 * the owner to read. Clicking its image removes the item from its parent.
 */
using IxroVio.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxroVio.Forms.Schedule.miniforms
{
    /// <summary>
    /// Логика взаимодействия для SchAssignItem.xaml
    /// </summary>
    public partial class SchAssignItem : UserControl
    {
        /// <summary>
        /// Plain public fields filled once by the constructor.
        /// </summary>
        public int role = 0;
        public int id = 0;
        public string name = "";
        public SchAssignItem(string _name, int _id, int _role)
        {
            InitializeComponent();
            role = _role;
            id = _id;
            name = _name;
            UseName.Content = name;
        }
        private void Image_MouseDown(object sender, MouseButtonEventArgs e)
        {
            ControlHelper.RemoveFromParent(this);
        }

    }
}
