// Stand-in for MahApps.Metro's TreeHelper (MahApps.Metro.Controls): finding a named element below another.
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
    public static class TreeHelper
    {
        /// <summary>
        /// Walks the visual tree below parent, depth first, and returns the first element of type T
        /// whose Name is childName (any element of type T when childName is empty), or null.
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found
                    && (string.IsNullOrEmpty(childName) || (child is FrameworkElement element && element.Name == childName)))
                {
                    return found;
                }
                var below = FindChild<T>(child, childName);
                if (below != null)
                {
                    return below;
                }
            }
            return null;
        }
    }
}
