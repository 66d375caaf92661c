/*
 * Runs the page-matching dialog. Once the window loads, it asks the shared PDFManager to render
 * both documents' pages and fills two thumbnail lists through callbacks that run on the view's
 * dispatcher. Row i pairs the i-th entry of each list, and a column of checkbox presenters is kept
 * as long as the longer list. The user lines the rows up by inserting blanks, deleting, rotating,
 * moving a page by number, or dragging it within one list, and ticks the rows to compare. OK
 * writes the ticked rows into the manager's PDFDiffData and calls ContinueFunc. The cancel paths
 * stop the manager, set IsFinished and call FinishFunc, and the window-close handler checks
 * IsFinished before acting.
 */
using Core.Helper;
using Prinovex.Frame.Dialog.Thumbnail.Presenter.CheckBox;
using Prinovex.Frame.Dialog.Thumbnail.Presenter.PageSelect;
using Prinovex.Frame.Dialog.Thumbnail.View;
using Prinovex.Frame.Dialog.Thumbnail.View.CheckBox;
using Prinovex.Frame.Dialog.Thumbnail.ViewModel.PageSelect;
using Prinovex.Frame.Support.Thumbnail;
using Prinovex.Frame.Thumbnail.Presenter.Magnifier;
using Prinovex.Model;
using Prinovex.Model.Data;
using Prinovex.Model.Manager;
using Prinovex.Model.Thubnail;
using Prinovex.Model.Thubnail.Myadorner;
using Prism.Services.Dialogs;
using Reactive.Bindings.Extensions;
using SydeNex;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Prinovex.Frame.Dialog.Thumbnail.Presenter
{
    /// <summary>
    /// OK/NG一覧ダイアログ：変更前と変更後のページを画像にして並べ、比較する組み合わせを決める。
    /// OK で (詳細差分, 被せ, DPI) を ContinueFunc に渡し、キャンセルで FinishFunc を呼ぶ。
    /// </summary>
    public class OldThumbnailPresenter : DialogBase<OldThumbnailWindow, OldThumbnailViewModel>
    {
        /// <summary>
        /// 1行（サムネイルとチェックボックス）の高さ
        /// </summary>
        private const int RowHeight = 200;

        /// <summary>
        /// Set by create through the setup callback, after the constructor has run, so it is first
        /// read in startCreateImages.
        /// </summary>
        private PDFPathTuple Paths { get; set; }
        /// <summary>
        /// Not used for rendering here; it is only passed on in the ContinueFunc tuple.
        /// </summary>
        private int SelectedDpi { get; set; }
        /// <summary>
        /// Used only to open the color settings dialog.
        /// </summary>
        private IDialogService DialogService { get; set; }

        /// <summary>
        /// ページ画像を作っている PDFManager。作り始めたときのインスタンスを持つ
        /// </summary>
        private PDFManager Manager { get; set; }
        /// <summary>
        /// The task of the current render run; the cancel command awaits it so that FinishFunc is
        /// called only after the run has ended.
        /// </summary>
        private Task<bool> Routine { get; set; }

        /// <summary>
        /// OK かキャンセルで閉じるとき true。ウィンドウの×で閉じたときだけ FinishFunc を呼ぶため
        /// </summary>
        private bool IsFinished { get; set; }

        /// <summary>
        /// Null when no drag is pending; startDrag sets it and cleanUpDrag clears it along with the
        /// other drag fields.
        /// </summary>
        private object DraggedData { get; set; }
        /// <summary>
        /// Position of the dragged item at press time; compared with the hovered index to choose
        /// the insertion marker.
        /// </summary>
        private int? DraggedItemIndex { get; set; }
        /// <summary>
        /// Screen point of the mouse press; mouse moves are measured against it to decide when a
        /// drag starts.
        /// </summary>
        private Point? InitialPosition { get; set; }
        private InsertionAdorner InsertionAdorner { get; set; }
        private DragContentAdorner DragContentAdorner { get; set; }
        /// <summary>
        /// The mouse position inside the pressed item's container, handed to DragContentAdorner
        /// when the drag starts.
        /// </summary>
        private Point MouseOffsetFromItem { get; set; }

        public override DialogType getType()
        {
            return DialogType.Thumbnail;
        }

        /// <summary>
        /// The arguments are stored through the setup callback, so they are in place before
        /// initialize runs.
        /// </summary>
        public static OldThumbnailPresenter create(PDFPathTuple paths, int dpi, IDialogService dialog_service)
        {
            return CreatePresenterHelper.create<OldThumbnailWindow, OldThumbnailViewModel, OldThumbnailPresenter>(null, null, p =>
            {
                p.Paths = paths;
                p.SelectedDpi = dpi;
                p.DialogService = dialog_service;
            });
        }

        /// <summary>
        /// Only subscriptions and view callbacks are wired here. None of them run until the user
        /// acts, by which time create has set Paths, SelectedDpi and DialogService.
        /// </summary>
        private OldThumbnailPresenter(OldThumbnailWindow v, OldThumbnailViewModel vm) : base(v, vm)
        {
            setupCommandObject();
            setupRowObject();
            setupDragObject();
        }

        /// <summary>
        /// 表示されてからページ画像を作り始める（呼び出し側が PDFManager を作り直したあとになる）
        /// </summary>
        public override void initialize()
        {
            // Hooked in initialize rather than in the constructor, so the handler sees the values
            // that create assigned.
            View.Loaded += (s, e) => startCreateImages();
        }

        public override void cleanUp()
        {
            // The checkbox presenters are not in Disposables, so each one is cleaned up here.
            foreach (var check_box in ViewModel.CheckBoxs)
            {
                check_box.CleanUp();
            }
        }

        #region ページ画像の作成

        private void startCreateImages()
        {
            ViewModel.MainText = (string)Application.Current.FindResource("creating_thumbnail");
            ViewModel.LoadingPageVisibility = Visibility.Visible;

            // A new PDFDiffData is built for each run and handed to the manager; continueToDiff
            // later fills its page lists.
            var diff_data = new PDFDiffData();
            diff_data.Prev.FileName = Paths.PrevPath;
            diff_data.Post.FileName = Paths.PostPath;
            // When no diff folder is given, its name comes from HashGenerator.run over both paths
            // joined; for example, "a.pdf" and "b.pdf" give run("a.pdfb.pdf").
            diff_data.DiffDirPath = Paths.DiffDir.empty() ? HashGenerator.run(Paths.PrevPath + Paths.PostPath) : Paths.DiffDir;

            // Keeps the instance that is rendering; cancel requests and continueToDiff use this
            // reference.
            Manager = PDFManager.Instance;
            Manager.PDFDiffData = diff_data;

            // Every callback that changes a bound list or view-model state goes through this
            // dispatcher's Invoke, which runs the change on the view's thread and waits for it.
            var dispatcher = View.Dispatcher;
            Manager.OnGetPrevCount = count => dispatcher.Invoke(() =>
            {
                addPages(ViewModel.PrevThumbnailList, count);
                ViewModel.PrevMax = count;
            });
            Manager.OnGetPostCount = count => dispatcher.Invoke(() =>
            {
                addPages(ViewModel.PostThumbnailList, count);
                ViewModel.PostMax = count;
            });
            Manager.OnGetPrevPageSizes = sizes => dispatcher.Invoke(() => setPageSizes(ViewModel.PrevThumbnailList, sizes));
            Manager.OnGetPostPageSizes = sizes => dispatcher.Invoke(() => setPageSizes(ViewModel.PostThumbnailList, sizes));
            // Only the last segment of the temporary folder is kept; for example, a path ending in
            // "\tmp\abc" gives "abc" for both the diff data and the view model.
            Manager.OnGetPrevTmpDirectoryPath = path => diff_data.Prev.DirPath = ViewModel.PrevPath = Path.GetFileName(path);
            Manager.OnGetPostTmpDirectoryPath = path => diff_data.Post.DirPath = ViewModel.PostPath = Path.GetFileName(path);
            // number is a zero-based index into the list, so the count callback must already have
            // added that entry.
            Manager.OnPrevCreatedImage = (path, number) => dispatcher.Invoke(() => setImage(ViewModel.PrevThumbnailList[number], path));
            Manager.OnPostCreatedImage = (path, number) => dispatcher.Invoke(() => setImage(ViewModel.PostThumbnailList[number], path));
            // The loading panel is hidden when the manager reports success.
            Manager.OnGetSuccess = _ => dispatcher.Invoke(() => ViewModel.LoadingPageVisibility = Visibility.Hidden);

            // The returned task is kept so that the cancel command can wait for the run to end.
            Routine = Manager.startRoutine(Paths.PrevPath, Paths.PostPath);
        }

        private void addPages(ObservableCollection<ThumbnailModel> list, int count)
        {
            // Entries are numbered 0 to count-1 with no image yet; updateRows then grows the
            // checkbox column to match.
            for (var i = 0; i < count; i++)
            {
                list.Add(new ThumbnailModel { Index = i });
            }
            updateRows();
        }

        private void setPageSizes(ObservableCollection<ThumbnailModel> list, System.Collections.Generic.List<SizeEx> sizes)
        {
            // Stops at the shorter of the two, so 5 sizes for 3 thumbnails set only the first 3.
            for (var i = 0; i < sizes.Count && i < list.Count; i++)
            {
                list[i].PageSize = sizes[i];
                // Shown as width and height, for example "595 x 842".
                list[i].PageSizeText = string.Format("{0} x {1}", sizes[i].Width, sizes[i].Height);
            }
        }

        private void setImage(ThumbnailModel thumbnail, string thumbnail_path)
        {
            thumbnail.ImageDir = Path.GetDirectoryName(thumbnail_path);
            // The as cast gives null when the loaded source is not a BitmapSource.
            thumbnail.ImageSource = ImageControlEx.getImageSource(thumbnail_path) as BitmapSource;
            thumbnail.ThumbnailVisibility = Visibility.Visible;
        }

        #endregion

        #region コマンド

        private void setupCommandObject()
        {
            // Each subscription goes into Disposables, so CleanUp ends all of them.
            ViewModel.RunOKCommand.Subscribe(_ => continueToDiff()).AddTo(Disposables);

            // This path cancels without waiting for the render task, unlike the cancel command
            // below.
            ViewModel.TransitionTopScreenCommand.Subscribe(_ =>
            {
                Manager.Cancel = true;
                IsFinished = true;
                FinishFunc();
            }).AddTo(Disposables);

            ViewModel.RunCreateThumbnailCancelCommand.Subscribe(async _ =>
            {
                // Hidden first, so the button is gone while the render run winds down.
                ViewModel.CancelVisible = Visibility.Hidden;
                Manager.Cancel = true;
                await Routine;
                IsFinished = true;
                FinishFunc();
            }).AddTo(Disposables);

            // Applies the header checkbox to every row; updateCounts then recomputes IsChekedAll
            // from the rows.
            ViewModel.RunAllCheckCommand.Subscribe(_ =>
            {
                foreach (var check_box in ViewModel.CheckBoxs)
                {
                    check_box.setChecked(ViewModel.IsChekedAll);
                }
                updateCounts();
            }).AddTo(Disposables);

            // Offset 0 inserts above the page and offset 1 inserts below it.
            ViewModel.RunInsertTopCommand.Subscribe(p => insertBlank(p as ThumbnailModel, 0)).AddTo(Disposables);
            ViewModel.RunInsertBottomCommand.Subscribe(p => insertBlank(p as ThumbnailModel, 1)).AddTo(Disposables);

            ViewModel.RunDeleteCommand.Subscribe(p =>
            {
                // listOf picks Prev when the page is there and otherwise Post; the row count is
                // recomputed because the lists changed length.
                listOf(p as ThumbnailModel).Remove(p as ThumbnailModel);
                updateRows();
                updateCounts();
            }).AddTo(Disposables);

            // 左右の回転ボタンは自分自身を渡す
            ViewModel.RunRotationCommand.Subscribe(p =>
            {
                var button = p as FrameworkElement;
                var thumbnail = button.DataContext as ThumbnailModel;
                var right = button is TrunRightButton;
                // Turning right adds 1 and turning left adds 3 to the rotation index, wrapped by
                // ROTATE.TYPE_SIZE.
                thumbnail.RotateType = (ROTATE.TYPE)(((int)thumbnail.RotateType + (right ? 1 : 3)) % ROTATE.TYPE_SIZE);
                // The original rotation is kept equal to the new one, so the stored rotation and
                // the shown rotation agree.
                thumbnail.OriginalRotateType = thumbnail.RotateType;
                if (thumbnail.ImageSource != null)
                {
                    // The displayed bitmap is turned 90 degrees in the same direction; a page
                    // whose image is not ready yet only has its rotation index changed.
                    thumbnail.ImageSource = new TransformedBitmap(thumbnail.ImageSource, new RotateTransform(right ? 90 : -90));
                }
            }).AddTo(Disposables);

            ViewModel.RunMoveCommand.Subscribe(p => movePage(p as ThumbnailModel)).AddTo(Disposables);

            ViewModel.RunZoomCommand.Subscribe(p =>
            {
                var magnifier = ThumbnailMagnifierPresenter.create();
                magnifier.PrevThumbnailList = ViewModel.PrevThumbnailList;
                magnifier.PostThumbnailList = ViewModel.PostThumbnailList;
                magnifier.PrevPath = ViewModel.PrevPath;
                magnifier.PostPath = ViewModel.PostPath;
                // The index is the page's position within whichever list holds it.
                magnifier.CurrentIndex = listOf(p as ThumbnailModel).IndexOf(p as ThumbnailModel);
                magnifier.setImageData();
                magnifier.View.Owner = View;
                magnifier.show();
            }).AddTo(Disposables);

            ViewModel.RunSettingColorCommand.Subscribe(_ =>
            {
                // The view model is told to refresh its colors only when the dialog closes with
                // OK.
                DialogService.ShowDialog("ColorSettingView", new DialogParameters(), result =>
                {
                    if (result.Result == ButtonResult.OK)
                    {
                        ViewModel.NotifyUpdatedColor();
                    }
                });
            }).AddTo(Disposables);
        }

        /// <summary>
        /// チェックされた行を差分のページにして、PDFManager に渡して先へ進む
        /// </summary>
        private void continueToDiff()
        {
            // The diff data built in startCreateImages, which already has the file names and the
            // folder.
            var diff_data = Manager.PDFDiffData;
            // Each ticked row adds one page to each side. For example, with 3 Prev pages, 5 Post
            // pages and all 5 rows ticked, Prev gets 3 real pages plus 2 blanks.
            for (var i = 0; i < ViewModel.CheckBoxs.Count; i++)
            {
                if (!ViewModel.CheckBoxs[i].getChecked())
                {
                    continue;
                }
                diff_data.Prev.Pages.Add(createPage(ViewModel.PrevThumbnailList, i));
                diff_data.Post.Pages.Add(createPage(ViewModel.PostThumbnailList, i));
            }
            // Equals the number of ticked rows, because both sides gain one page per ticked row.
            diff_data.DiffPageCount = diff_data.Prev.Pages.Count;
            diff_data.GrayScale = View.CheckGrayscale.IsChecked == true;
            // 戻ってきたとき・キャンセルのあとは前回の差分フォルダを使うので、前回の画像を消してから作る
            if (Directory.Exists(diff_data.getDiffDirFullPath()))
            {
                // Removed recursively, so no files from an earlier run remain in the folder.
                Directory.Delete(diff_data.getDiffDirFullPath(), true);
            }
            Directory.CreateDirectory(diff_data.getDiffDirFullPath());
            // Written to the current Instance, which is the reference the next stage reads.
            PDFManager.Instance.PDFDiffData = diff_data;

            // Set before ContinueFunc, so a window close that follows does not call FinishFunc.
            IsFinished = true;
            // The tuple holds the detailed-diff checkbox, the cover option and the DPI, in that
            // order.
            ContinueFunc((View.CheckDetailseDiff.IsChecked == true, ViewModel.IsCoverChecked, SelectedDpi));
        }

        /// <summary>
        /// 行 i のページ。リストが行に届かない側は空白
        /// </summary>
        private PDFPage createPage(ObservableCollection<ThumbnailModel> list, int i)
        {
            var page = new PDFPage();
            // A row beyond the end of this list gets a new, empty ThumbnailModel.
            page.set(i < list.Count ? list[i] : new ThumbnailModel());
            return page;
        }

        private ObservableCollection<ThumbnailModel> listOf(ThumbnailModel thumbnail)
        {
            return ViewModel.PrevThumbnailList.Contains(thumbnail) ? ViewModel.PrevThumbnailList : ViewModel.PostThumbnailList;
        }

        /// <summary>
        /// thumbnail の上（offset 0）か下（offset 1）に空白ページを入れる
        /// </summary>
        private void insertBlank(ThumbnailModel thumbnail, int offset)
        {
            var list = listOf(thumbnail);
            var blank = new ThumbnailModel
            {
                ThumbnailVisibility = Visibility.Visible,
                TurnLeftEnabled = false,
                LoupeEnabled = false,
            };
            // For a page at index 2, top inserts the blank at 2, pushing the page to 3, and bottom
            // inserts it at 3.
            list.Insert(list.IndexOf(thumbnail) + offset, blank);
            updateRows();
            updateCounts();
        }

        /// <summary>
        /// ページ番号を選んでページを移す。選んでいる間も移し、キャンセルで元の位置に戻す
        /// </summary>
        private void movePage(ThumbnailModel thumbnail)
        {
            // Page numbers in the selector are 1-based, so a page at index 4 is offered as page 5
            // of list.Count.
            var list = listOf(thumbnail);
            var page_select = PageSelectPresenter.create();
            page_select.UpdatePageSelection = page =>
            {
                // Each selection moves the page from where the previous selection left it and
                // records the new position.
                list.Move(page_select.prevIndex, page - 1);
                page_select.prevIndex = page - 1;
            };
            page_select.ContinueFunc = _ =>
            {
                page_select.destroy();
            };
            page_select.FinishFunc = () =>
            {
                // Cancelling moves the page from its last preview position back to the index it
                // started at.
                list.Move(page_select.prevIndex, page_select.initialIndex);
                page_select.destroy();
            };
            page_select.setData(list.IndexOf(thumbnail) + 1, list.Count);
            page_select.View.Owner = View;
            // The selector is modal; counts are refreshed after it closes, and the row count is
            // unchanged because Move keeps the list length.
            page_select.showAndWait();
            updateCounts();
        }

        #endregion

        #region 行

        private void setupRowObject()
        {
            // Runs when the window closes. After OK or a cancel it does nothing; otherwise, as
            // with the window's close button, it stops the manager and finishes once.
            View.ClosedAction = () =>
            {
                if (IsFinished)
                {
                    return;
                }
                Manager.Cancel = true;
                IsFinished = true;
                FinishFunc();
            };

            // チェックボックスはボタンを離したあとに切り替わるので、そのあとで数え直す
            View.CheckStackPanel_PreviewMouseLeftButtonUp = () =>
            {
                View.Dispatcher.BeginInvoke(new Action(updateCounts));
            };

            View.PageNo_ChangedCheckStatus = (is_checked) =>
            {
                // Blank pages are skipped, so they never show a page number or a page size.
                foreach (var thumbnail in ViewModel.PrevThumbnailList.Concat(ViewModel.PostThumbnailList).Where(t => !t.IsBlank))
                {
                    thumbnail.PageNoVisibility = is_checked ? Visibility.Visible : Visibility.Collapsed;
                }
            };

            View.PageSize_ChangedCheckStatus = (is_checked) =>
            {
                foreach (var thumbnail in ViewModel.PrevThumbnailList.Concat(ViewModel.PostThumbnailList).Where(t => !t.IsBlank))
                {
                    thumbnail.PageSizeVisibility = is_checked ? Visibility.Visible : Visibility.Collapsed;
                }
            };

            // 選んだページにだけメニューを出す
            View.PrevListBox_SelectionChanged = (index) => showInnerMenu(ViewModel.PrevThumbnailList, index);
            View.PostListBox_SelectionChanged = (index) => showInnerMenu(ViewModel.PostThumbnailList, index);
        }

        private void showInnerMenu(ObservableCollection<ThumbnailModel> list, int index)
        {
            for (var i = 0; i < list.Count; i++)
            {
                // An index of -1 hides the menu on every page.
                list[i].InnerMenuVisibility = i == index ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 長い方のリストに合わせて、チェックボックスの行を足すか減らす
        /// </summary>
        private void updateRows()
        {
            // For example, Prev 3 and Post 5 give 5 rows; deleting two Post pages gives 3, and the
            // last two checkbox rows are removed.
            var rows = Math.Max(ViewModel.PrevThumbnailList.Count, ViewModel.PostThumbnailList.Count);
            var check_boxs = ViewModel.CheckBoxs;
            while (check_boxs.Count < rows)
            {
                // The out overload returns the checkbox view, so it can be added to the panel.
                var check_box = ThumbnailCheckBoxPresenter.create(out ThumbnailCheckBox view);
                check_box.setCheckboxHeight(RowHeight);
                View.CheckStackPanel.Children.Add(view);
                check_boxs.Add(check_box);
            }
            while (check_boxs.Count > rows)
            {
                var last = check_boxs.Count - 1;
                // The panel children and the presenter list are trimmed at the same index, which
                // keeps them parallel.
                View.CheckStackPanel.Children.RemoveAt(last);
                check_boxs[last].CleanUp();
                check_boxs.RemoveAt(last);
            }
        }

        /// <summary>
        /// チェックされた行の、空白でないページを数える
        /// </summary>
        private void updateCounts()
        {
            var prev_count = 0;
            var post_count = 0;
            for (var i = 0; i < ViewModel.CheckBoxs.Count; i++)
            {
                if (!ViewModel.CheckBoxs[i].getChecked())
                {
                    continue;
                }
                // Rows beyond a list's end and blank pages are not counted for that side.
                if (i < ViewModel.PrevThumbnailList.Count && !ViewModel.PrevThumbnailList[i].IsBlank)
                {
                    prev_count++;
                }
                if (i < ViewModel.PostThumbnailList.Count && !ViewModel.PostThumbnailList[i].IsBlank)
                {
                    post_count++;
                }
            }
            ViewModel.PrevCount = prev_count;
            ViewModel.PostCount = post_count;
            // All returns true for an empty column, so with no rows IsChekedAll becomes true.
            ViewModel.IsChekedAll = ViewModel.CheckBoxs.All(check_box => check_box.getChecked());
        }

        #endregion

        #region ドラッグ＆ドロップ（同じリストの中でページを移す）

        private void setupDragObject()
        {
            View.PrevListBox_PreviewMouseLeftButtonDown = (itemsControl, point, draggedItem) =>
            {
                startDrag(itemsControl, point, draggedItem);
                // Pressing on the Prev list disables dropping on the Post list, so a drag stays
                // within one list; cleanUpDrag re-enables both.
                ViewModel.IsAllowDropPostList = false;
            };
            View.PostListBox_PreviewMouseLeftButtonDown = (itemsControl, point, draggedItem) =>
            {
                startDrag(itemsControl, point, draggedItem);
                ViewModel.IsAllowDropPrevList = false;
            };
            View.ListBox_PreviewMouseMove = (itemsControl, point) =>
            {
                // Nothing to do unless a press on an item has started a pending drag.
                if (DraggedData == null || InitialPosition == null || itemsControl == null)
                {
                    return;
                }
                // Movement within the system's minimum drag distance on both axes does not start a
                // drag.
                var delta = InitialPosition.Value - point;
                if (Math.Abs(delta.X) <= SystemParameters.MinimumHorizontalDragDistance &&
                    Math.Abs(delta.Y) <= SystemParameters.MinimumVerticalDragDistance)
                {
                    return;
                }
                DragContentAdorner = new DragContentAdorner(itemsControl, DraggedData, itemsControl.ItemTemplate, MouseOffsetFromItem);
                DragContentAdorner.SetScreenPosition(point);
                // DoDragDrop returns only after the drop or cancel, so the drag state can be
                // cleared right after it.
                DragDrop.DoDragDrop(itemsControl, DraggedData, DragDropEffects.Move);

                cleanUpDrag();
            };
            // A mouse release without a drag clears the pending state.
            View.PrevListBox_PreviewMouseUp = cleanUpDrag;
            View.PostListBox_PreviewMouseUp = cleanUpDrag;
            View.ListBox_PreviewDragEnter = (itemsControl, originalSource) =>
            {
                var target = originalSource as DependencyObject;
                // When the pointer is not over an item, the last item's container is marked
                // instead.
                var container = itemsControl.GetItemContainer(target) ?? itemsControl.GetLastContainer();
                var index = itemsControl.GetItemIndex(itemsControl.GetItemData(target));
                if (container == null)
                {
                    return;
                }
                // The previous marker is detached first, so only one insertion marker is shown.
                InsertionAdorner?.Detach();
                // The flag is true only when both indexes are known and the dragged item comes
                // after the target; for example, dragging index 5 over 2 gives true and over 7
                // gives false.
                InsertionAdorner = new InsertionAdorner(container, DraggedItemIndex != null && index != null && DraggedItemIndex > index);
            };
            View.ListBox_PreviewDragLeave = () =>
            {
                InsertionAdorner?.Detach();
                InsertionAdorner = null;
            };
            View.ListBox_PreviewDragOver = (point) =>
            {
                // Keeps the drag image under the pointer while the drag moves.
                DragContentAdorner?.SetScreenPosition(point);
            };
            View.ListBox_PreviewDrop = (itemsControl, originalSource) =>
            {
                // The target index is read before removal. For example, in A,B,C,D, dropping D on
                // B removes D and inserts it at 1, giving A,D,B,C. Dropping A on C gives B,C,A,D.
                var index = itemsControl.GetItemIndex(itemsControl.GetItemData(originalSource as DependencyObject));
                itemsControl.RemoveItem(DraggedData);
                if (index != null)
                {
                    itemsControl.InsertItemAt(index.Value, DraggedData);
                }
                else
                {
                    // A drop outside any item moves the page to the end of the list.
                    itemsControl.AddItem(DraggedData);
                }
                // The pairing of rows changed, so the counts are refreshed; the row count is
                // unchanged because the length is the same.
                updateCounts();
            };
        }

        private void startDrag(ItemsControl itemsControl, Point point, FrameworkElement draggedItem)
        {
            // A press outside any item leaves DraggedData null, so mouse moves ignore it.
            DraggedData = itemsControl.GetItemData(draggedItem);
            if (DraggedData == null)
            {
                return;
            }
            InitialPosition = point;
            // Measured in the pressed item's own coordinates.
            MouseOffsetFromItem = itemsControl.PointToItem(draggedItem, point);
            DraggedItemIndex = itemsControl.GetItemIndex(DraggedData);
        }

        private void cleanUpDrag()
        {
            InitialPosition = null;
            DraggedData = null;
            DraggedItemIndex = null;
            InsertionAdorner?.Detach();
            InsertionAdorner = null;
            DragContentAdorner?.Detach();
            DragContentAdorner = null;
            // Both lists accept drops again once the drag is over.
            ViewModel.IsAllowDropPrevList = true;
            ViewModel.IsAllowDropPostList = true;
        }

        #endregion
    }
}
