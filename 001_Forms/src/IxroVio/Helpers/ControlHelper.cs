using System.Windows;
using System.Windows.Media;

namespace IxroVio.Helpers
{
    public static partial class ControlHelper
    {
        public static SolidColorBrush ToBrush(string HexColorString)
        {
            return Data.Extensions.ToBrushColor(HexColorString);
        }

        /// <summary>
        /// The int in the Tag of a list's item (a Label or ComboBoxItem), 0 when it has none
        /// </summary>
        public static int GetIntTag(this object item)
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
        /// parentTypeName, null when there is none
        /// </summary>
        public static FrameworkElement GetParrentObj(DependencyObject child, string parentTypeName)
        {
            DependencyObject cur = child;
            while (cur != null)
            {
                DependencyObject parent = cur is Visual ? VisualTreeHelper.GetParent(cur) : null;
                if (parent == null)
                    parent = LogicalTreeHelper.GetParent(cur);
                if (parent != null && parent.GetType().Name == parentTypeName)
                    return parent as FrameworkElement;
                cur = parent;
            }
            return null;
        }

        /// <summary>
        /// The string in the Tag of a control or list item ("" when it has none); a plain list item (a string) is its own value
        /// </summary>
        public static string GetStringTag(this object item)
        {
            if (item is FrameworkElement fe)
                return fe.Tag != null ? fe.Tag.ToString() : "";
            return item != null ? item.ToString() : "";
        }

        /// <summary>
        /// Takes an element out of the panel or content control that holds it
        /// </summary>
        public static void RemoveFromParent(this FrameworkElement element)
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
