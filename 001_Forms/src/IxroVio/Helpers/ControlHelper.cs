using System.Windows;
using System.Windows.Media;

namespace IxroVio.Helpers
{
    public static class ControlHelper
    {
        public static SolidColorBrush ToBrush(string HexColorString)
        {
            return Data.Extensions.ToBrushColor(HexColorString);
        }

        /// <summary>
        /// The int in the Tag of a list's item (a Label or ComboBoxItem), 0 when it has none
        /// </summary>
        public static int GetIntTag(object item)
        {
            int tag = 0;
            if (item is FrameworkElement fe && fe.Tag != null)
            {
                int.TryParse(fe.Tag.ToString(), out tag);
            }
            return tag;
        }

        /// <summary>
        /// The nearest element above the given one (visual tree, else logical tree) whose class is named
        /// typeName; null when there is none
        /// </summary>
        public static FrameworkElement GetParrentObj(DependencyObject obj, string typeName)
        {
            DependencyObject cur = obj;
            while (cur != null)
            {
                DependencyObject parent = cur is Visual ? VisualTreeHelper.GetParent(cur) : null;
                if (parent == null)
                    parent = LogicalTreeHelper.GetParent(cur);
                if (parent is FrameworkElement fe && parent.GetType().Name == typeName)
                    return fe;
                cur = parent;
            }
            return null;
        }

        /// <summary>
        /// Takes an element out of the panel, content control or decorator that holds it
        /// </summary>
        public static void RemoveFromParent(FrameworkElement element)
        {
            switch (element.Parent)
            {
                case System.Windows.Controls.Panel panel:
                    panel.Children.Remove(element);
                    break;
                case System.Windows.Controls.ContentControl cc:
                    cc.Content = null;
                    break;
                case System.Windows.Controls.Decorator d:
                    d.Child = null;
                    break;
            }
        }
    }
}
