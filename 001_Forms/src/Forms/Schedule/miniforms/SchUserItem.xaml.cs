/*
 * Shows one user as a clickable name that toggles a checked state, and keeps the user's name, id
 * and role ids for the code that lists these items. Clicking flips IsChecked and switches the name
 * between two colors, and CheckRole tests whether a role id is present.
 */
using IxroVio.Data;
using IxroVio.EvenManager;
using IxroVio.Forms.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;

namespace IxroVio.Forms.Schedule.miniforms
{
    /// <summary>
    /// Логика взаимодействия для SchUserItem.xaml
    /// </summary>
    public partial class SchUserItem : UserControl
    {
        public string UserName;
        public int id;
        public List<int> roles;
        public bool IsChecked = false;
        public SchUserItem(string _Name, int _id, List<int> _roles)
        {
            InitializeComponent();
            UserName = _Name;
            id = _id;
            roles = _roles;
            UName.Content = _Name;
        }
        /// <summary>
        /// True when the role id is in the list given to the constructor.
        /// </summary>
        public bool CheckRole(int xrole) => roles.Contains(xrole);
        /// <summary>
        /// Flips IsChecked, then colors the name with one color when checked and another when
        /// unchecked.
        /// </summary>
        private void UName_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (IsChecked)
            {
                IsChecked = false;
            }
            else
            {
                IsChecked = true;
            }
            if (IsChecked)
            {
                UName.Foreground = "#8C54C5".ToBrush();
            }
            else
            {
                UName.Foreground = "#444141".ToBrush();
            }
        }
    }
}
