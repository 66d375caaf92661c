/*
 * Binds the thumbnail view's input callbacks to presenter logic. A left-button press records the
 * item under the pointer. A move past the system drag thresholds starts a blocking DoDragDrop with
 * a floating content adorner. Drag enter and leave add and remove an insertion adorner, and a drop
 * removes the item and reinserts it at the target index. Mouse-up and the Up/Down keys report
 * indexes through ThumbnailSelected, and CleanUpData resets the shared drag state between
 * gestures. The constructor is private, so instances come from create.
 */
using Core.Helper;
using Core.Presenter;
using Prinovex.Core.Command;
using Prinovex.Frame.Main.View.Thumbnail;
using Prinovex.Frame.Main.ViewModel.Thumbnail;
using Prinovex.Model.Thubnail;
using Prinovex.Model.Thubnail.Myadorner;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Prinovex.Frame.Main.Presenter.Thumbnail
{
    /// <summary>
    /// Drives the thumbnail list: arrow-key selection. The list takes no drops, so its drag
    /// handlers never reorder it.
    /// </summary>
    public class MainThumbnailPresenter : PresenterBase<MainThumbnailView, MainThumbnailViewModel>
    {
        /// <summary>
        /// -1 means there is no stored selection, and RestoreSelection does nothing in that case.
        /// </summary>
        public int SelectedThumbnailNo = -1;

        /// <summary>
        /// The drag fields are shared by the mouse-down, mouse-move, drop and drag-enter handlers,
        /// and CleanUpData clears them after each gesture.
        /// </summary>
        private object DraggedData { get; set; }
        private int? DraggedItemIndex { get; set; }
        private Point? InitialPosition { get; set; }
        private InsertionAdorner InsertionAdorner { get; set; }
        private DragContentAdorner DragContentAdorner { get; set; }
        private Point MouseOffsetFromItem { get; set; }

        private MainThumbnailPresenter(MainThumbnailView v, MainThumbnailViewModel vm)
            : base(v, vm)
        {
            ViewModel.RotationLeft = new DelegateCommand { ExecuteHandler = p =>
            {
             
            } };
            ViewModel.RotationRight = new DelegateCommand
            {
                ExecuteHandler = p =>
                {
                   
                }
            };
            View.ThumbnailPreviewDragEnter = (itemsControl, OriginalSource) =>
            {
                CreateInsertionAdorner(OriginalSource as DependencyObject, itemsControl);
            };
            View.ThumbnailPreviewDragLeave = () =>
            {
                if (InsertionAdorner != null)
                {
                    // This guard is needed because CreanUpInsertionAdorner calls Detach without
                    // checking for null.
                    CreanUpInsertionAdorner();
                }
            };
            View.ThumbnailPreviewDragOver = (currentPos) =>
            {
                // DragContentAdorner is created on the drag-starting mouse move; a drag from outside
                // the list, before any drag began here, has none to move.
                DragContentAdorner?.SetScreenPosition(currentPos);
            };
            View.ThumbnailPreviewDrop = (itemsControl, OriginalSource) =>
            {
                var data = itemsControl.GetItemData(OriginalSource as DependencyObject);
                // GetItemIndex returns an int?, and a null index makes DropItemAt append the item
                // at the end.
                DropItemAt(itemsControl.GetItemIndex(data), itemsControl);
            };
            View.ThumbnailPreviewMouseLeftButtonDown = (itemsControl, point, draggedItem) =>
            {
                DraggedData = itemsControl.GetItemData(draggedItem);
                // A press on empty space leaves DraggedData null, so the mouse-move handler
                // returns early and no drag starts.
                if (DraggedData == null)
                {
                    return;
                }
                InitialPosition = point;
                // The pointer's offset inside the grabbed item is kept and passed to
                // DragContentAdorner when the drag begins.
                MouseOffsetFromItem = itemsControl.PointToItem(draggedItem, InitialPosition.Value);
                DraggedItemIndex = itemsControl.GetItemIndex(DraggedData);
            };
            View.ThumbnailPreviewMouseMove = (itemsControl, point) =>
            {
                if (DraggedData == null || InitialPosition == null || itemsControl == null)
                {
                    return;
                }

                var currentPos = point;
                // The distance is measured from the press point, not from the previous move.
                var delta = InitialPosition.Value - currentPos;
                if (!MovedEnoughForDrag(delta))
                {
                    return;
                }
                DragContentAdorner = new DragContentAdorner(itemsControl, DraggedData, itemsControl.ItemTemplate, MouseOffsetFromItem);
                DragContentAdorner.SetScreenPosition(currentPos);
                // DoDragDrop blocks until the drop completes or is cancelled, so CleanUpData runs
                // only after the whole drag has ended.
                DragDrop.DoDragDrop(itemsControl, DraggedData, DragDropEffects.Move);
              
                CleanUpData();
            };
            View.ThumbnailPreviewMouseUp = () =>
            {
                // Selection is reported on release, and the cleanup that follows keeps a plain
                // click from leaving DraggedData set for the next move.
                ThumbnailSelected(View.ListBox.SelectedIndex);
                CleanUpData();
            };
            View.ThumbnailPreviewKeyDown = (key) =>
             {
                 var currentIndex = View.ListBox.SelectedIndex;
                 // When nothing is selected, the arrow keys are ignored.
                 if (currentIndex == -1)
                 {
                     return;
                 }
                 switch (key)
                 {
                     case Key.Up:
                         var prevIndex = currentIndex - 1;
                         // Up on the first item does nothing. For example, index 0 gives -1, which
                         // fails this check.
                         if (prevIndex >= 0)
                         {
                             ThumbnailSelected(prevIndex);
                             View.ListBox.ScrollIntoView(View.ListBox.SelectedItem);
                         }
                         break;
                     case Key.Down:
                         var nextIndex = currentIndex + 1;
                         // With 5 thumbnails, Down at index 4 gives 5, which is not below Count,
                         // so nothing happens.
                         if (nextIndex < ViewModel.ThumbnailList.Count)
                         {
                             ThumbnailSelected(nextIndex);
                             View.ListBox.ScrollIntoView(View.ListBox.SelectedItem);
                         }
                         break;
                 }
             };
            // The first thumbnail is selected as soon as the presenter is built.
            View.ListBox.SelectedIndex = 0;
        }

        /// <summary>
        /// サムネイルをセットする
        /// </summary>
        /// <param name="thumbnail">サムネイル</param>
        /// <param name="index">置き換え先インデックス</param>
        public void SetThubnailImage(ThumbnailModel thumbnail, int index)
        {
          
            // The item is replaced in place, so the index must lie within the current list.
            ViewModel.ThumbnailList[index] = thumbnail;


        }

        /// <summary>
        /// サムネイルリストをセットする
        /// </summary>
        /// <param name="thumbnails">サムネイルリスト</param>
        public void SetThubnailImages(ObservableCollection<ThumbnailModel> thumbnails)
        {
            // The collection object itself is replaced, so later SetThubnailImage calls write into
            // this new collection.
            ViewModel.ThumbnailList = thumbnails;
        }

        public void SetThumbnailSelected(int index)
        {
            // -1 is ignored. Any other index outside the list makes GetItemAt throw.
            if (index == -1)
            {
                return;
            }
            // ScrollIntoView comes before the focus so the container is more likely to be
            // generated, since ContainerFromItem returns null for virtualized items; without a
            // container the item is selected but not focused.
            View.ListBox.SelectedItem = View.ListBox.Items.GetItemAt(index);
            // The item is scrolled into view before focusing because ContainerFromItem returns
            // null for a virtualized item with no container. Without a container, the item is
            // selected but not focused.
            View.ListBox.ScrollIntoView(View.ListBox.SelectedItem);
            ((View.ListBox.ItemContainerGenerator.ContainerFromItem(View.ListBox.SelectedItem)) as ListBoxItem)?.Focus();
        }
        public void RestoreSelection()
        {
            if (SelectedThumbnailNo == -1)
            {
                return;
            }
            View.ListBox.SelectedIndex = SelectedThumbnailNo;
        }

        /// <summary>
        /// The view is returned through the out parameter together with the presenter.
        /// </summary>
        public static MainThumbnailPresenter create(out MainThumbnailView v)
        {

            return CreatePresenterHelper.create
               <MainThumbnailView,
               MainThumbnailViewModel,
               MainThumbnailPresenter>
               (out v);

        }

        private void CreateInsertionAdorner(DependencyObject draggedItem, ItemsControl itemsControl)
        {
            var data = itemsControl.GetItemData(draggedItem);
            // With the pointer over no item, the last container is used, so the adorner marks the
            // end of the list.
            var container = itemsControl.GetItemContainer(draggedItem);
            var isDragDownOperation = false;

            if (container == null)
            {
                container = itemsControl.GetLastContainer();
            }
            // This is true when the dragged item started below the target. For example, a dragged
            // index of 4 over item 1 gives true, while 1 over 4 gives false.
            if (DraggedItemIndex != null && itemsControl.GetItemIndex(data) != null && DraggedItemIndex > itemsControl.GetItemIndex(data))
            {
                isDragDownOperation = true;
            }


            InsertionAdorner = new InsertionAdorner(container, isDragDownOperation);

        }

        private void DropItemAt(int? droppedItemIndex, ItemsControl itemsControl)
        {
            // The target index was taken before removal. In A B C D E, dropping B on D removes B,
            // inserts at 3 and gives A C D B E. Dropping D on B gives A D B C E.
            itemsControl.RemoveItem(DraggedData);
            if (droppedItemIndex != null)
            {
                itemsControl.InsertItemAt(droppedItemIndex.Value, DraggedData);
                return;
            }
            itemsControl.AddItem(DraggedData);
        }

        private void CreanUpInsertionAdorner()
        {

            InsertionAdorner.Detach();
            InsertionAdorner = null;
        }

        /// <summary>
        /// Both axes must exceed their thresholds. A purely horizontal move of any length therefore
        /// never starts a drag.
        /// </summary>
        private static bool MovedEnoughForDrag(Vector delta)
        {
            return
                Math.Abs(delta.X) > SystemParameters.MinimumHorizontalDragDistance &&
                Math.Abs(delta.Y) > SystemParameters.MinimumVerticalDragDistance;
        }

        /// <summary>
        /// Clearing InitialPosition and DraggedData makes the next mouse move return early until a
        /// new press.
        /// </summary>
        private void CleanUpData()
        {
            InitialPosition = null;
            DraggedData = null;
            if (InsertionAdorner != null)
            {
                InsertionAdorner.Detach();
            }
            if (DragContentAdorner != null)
            {
                DragContentAdorner.Detach();
            }
            InsertionAdorner = null;
            DraggedItemIndex = null;
        }
        /// <summary>
        /// Assigned by the owner and called with an index on mouse-up and on Up/Down keys.
        /// </summary>
        public Action<int> ThumbnailSelected { get; set; }
    }
}
