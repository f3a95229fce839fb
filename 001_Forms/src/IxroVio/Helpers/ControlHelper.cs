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
        /// parentTypeName, null when there is none
        /// </summary>
        public static DependencyObject GetParrentObj(DependencyObject child, string parentTypeName)
        {
            DependencyObject cur = child;
            while (cur != null)
            {
                DependencyObject parent = cur is Visual ? VisualTreeHelper.GetParent(cur) : null;
                if (parent == null)
                    parent = LogicalTreeHelper.GetParent(cur);
                if (parent != null && parent.GetType().Name == parentTypeName)
                    return parent;
                cur = parent;
            }
            return null;
        }

        /// <summary>
        /// Takes an element out of the panel (or content control) that holds it
        /// </summary>
        public static void RemoveFromParent(FrameworkElement element)
        {
            if (element.Parent is System.Windows.Controls.Panel panel)
                panel.Children.Remove(element);
            else if (element.Parent is System.Windows.Controls.ContentControl cc && cc.Content == element)
                cc.Content = null;
        }
    }
}
