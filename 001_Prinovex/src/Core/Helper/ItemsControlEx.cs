using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Core.Helper
{
    /// <summary>
    /// Item lookups and list edits on an ItemsControl whose ItemsSource is an IList; elements are
    /// matched to the item container that holds them.
    /// </summary>
    public static class ItemsControlEx
    {
        public static FrameworkElement GetItemContainer(this ItemsControl items_control, DependencyObject element)
        {
            if (element == null)
            {
                return null;
            }
            return items_control.ContainerFromElement(element) as FrameworkElement;
        }

        public static object GetItemData(this ItemsControl items_control, DependencyObject element)
        {
            var container = items_control.GetItemContainer(element);
            if (container == null)
            {
                return null;
            }
            return items_control.ItemContainerGenerator.ItemFromContainer(container);
        }

        public static int? GetItemIndex(this ItemsControl items_control, object data)
        {
            var index = items_control.Items.IndexOf(data);
            return index == -1 ? (int?)null : index;
        }

        /// <summary>
        /// A screen point in the coordinates of the container that holds element.
        /// </summary>
        public static Point PointToItem(this ItemsControl items_control, DependencyObject element, Point screen_point)
        {
            return items_control.GetItemContainer(element).PointFromScreen(screen_point);
        }

        public static UIElement GetLastContainer(this ItemsControl items_control)
        {
            return items_control.ItemContainerGenerator.ContainerFromIndex(items_control.Items.Count - 1) as UIElement;
        }

        public static void RemoveItem(this ItemsControl items_control, object data)
        {
            ((IList)items_control.ItemsSource).Remove(data);
        }

        public static void InsertItemAt(this ItemsControl items_control, int index, object data)
        {
            ((IList)items_control.ItemsSource).Insert(index, data);
        }

        public static void AddItem(this ItemsControl items_control, object data)
        {
            ((IList)items_control.ItemsSource).Add(data);
        }
    }
}
