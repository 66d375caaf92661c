/*
 * Extension methods for drag and drop. They map an element under the mouse to its item container,
 * data and index, and convert screen points into item coordinates. They also add, insert and
 * remove items, editing the bound ItemsSource list when there is one so that a bound view-model
 * collection changes.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Core.Helper
{
    /// <summary>
    /// ItemsControl のドラッグ＆ドロップ用ヘルパー（項目の取得・位置・追加・削除）
    /// </summary>
    public static class ItemsControlExtensions
    {
        /// <summary>
        /// element を含む項目のデータ。項目の外なら null
        /// </summary>
        public static object GetItemData(this ItemsControl itemsControl, DependencyObject element)
        {
            var container = itemsControl.GetItemContainer(element);
            // ItemFromContainer turns the container back into the data object it displays.
            return container == null ? null : itemsControl.ItemContainerGenerator.ItemFromContainer(container);
        }

        /// <summary>
        /// element を含む項目のコンテナ。項目の外なら null
        /// </summary>
        public static FrameworkElement GetItemContainer(this ItemsControl itemsControl, DependencyObject element)
        {
            // ContainerFromElement walks up from element to the item container inside this
            // control; a null element returns null at once.
            var container = element == null ? null : ItemsControl.ContainerFromElement(itemsControl, element);
            return container as FrameworkElement;
        }

        /// <summary>
        /// 最後の項目のコンテナ。項目がなければ null
        /// </summary>
        public static FrameworkElement GetLastContainer(this ItemsControl itemsControl)
        {
            if (itemsControl.Items.Count == 0)
            {
                return null;
            }
            // ContainerFromIndex returns null when no container has been generated for the last
            // item, so the result can be null even when items exist.
            return itemsControl.ItemContainerGenerator.ContainerFromIndex(itemsControl.Items.Count - 1) as FrameworkElement;
        }

        /// <summary>
        /// data の位置。data が項目になければ null
        /// </summary>
        public static int? GetItemIndex(this ItemsControl itemsControl, object data)
        {
            if (data == null)
            {
                return null;
            }
            var index = itemsControl.Items.IndexOf(data);
            // IndexOf gives -1 for data that is not in Items; this becomes null so that callers
            // test a single value.
            return index < 0 ? (int?)null : index;
        }

        /// <summary>
        /// 画面座標 screenPoint を、element を含む項目の中の座標にする
        /// </summary>
        public static Point PointToItem(this ItemsControl itemsControl, DependencyObject element, Point screenPoint)
        {
            var container = itemsControl.GetItemContainer(element);
            // When the element is outside every item, the point is taken relative to the control
            // itself.
            return container == null ? itemsControl.PointFromScreen(screenPoint) : container.PointFromScreen(screenPoint);
        }

        public static void RemoveItem(this ItemsControl itemsControl, object data)
        {
            itemsList(itemsControl).Remove(data);
        }

        public static void InsertItemAt(this ItemsControl itemsControl, int index, object data)
        {
            itemsList(itemsControl).Insert(index, data);
        }

        public static void AddItem(this ItemsControl itemsControl, object data)
        {
            itemsList(itemsControl).Add(data);
        }

        /// <summary>
        /// ItemsSource が束縛されていればそのリスト、なければ Items
        /// </summary>
        private static IList itemsList(ItemsControl itemsControl)
        {
            // WPF does not allow Items to be edited while ItemsSource is set, so a bound IList
            // such as an ObservableCollection is edited instead.
            return itemsControl.ItemsSource as IList ?? itemsControl.Items;
        }
    }
}
