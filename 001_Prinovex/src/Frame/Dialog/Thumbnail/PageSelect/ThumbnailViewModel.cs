/*
 * Holds the bindable state of a thumbnail dialog that shows two lists of ThumbnailModel pages side
 * by side, each with a file name, a page counter label and a drop permission flag, plus a paper
 * size text, a loading overlay visibility and a memory warning. All behaviour lives in ICommand
 * properties that other code assigns; this class only stores values and raises change
 * notifications. Each counter label is computed on read from a count and a sum, and either setter
 * raises the label's notification. CleanUp drops the commands and both page lists before the base
 * cleanup runs.
 */
using Core.ViewModel;
using Prinovex.Frame.Dialog.Thumbnail.Presenter.CheckBox;
using Prinovex.Model.Thubnail;
using SydeNex;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Prinovex.Frame.Dialog.Thumbnail.PageSelect
{
    public class ThumbnailViewModel : ViewModelBase
    {
        /// <summary>
        /// The constructor does not create this one, so it stays null until CheckBoxThumbnail
        /// receives a non-empty collection, and CleanUp leaves it as is.
        /// </summary>
        ObservableCollection<ThumbnailModel> _check_box_thumbnail;
        ObservableCollection<ThumbnailModel> _prev_thumbnai_list;
        ObservableCollection<ThumbnailModel> _post_thumbnai_list;
        List<ThumbnailCheckBoxPresenter> _check_boxs;

        /// <summary>
        /// Starts true, as ThumbnailCheckBoxViewModel.IsChecked does.
        /// </summary>
        bool _is_cheked_all = true;
        bool _is_allow_drop_prev_list = true;
        bool _is_allow_drop_post_list = true;

        string _size_of_paper_text = "";
        string _prev_file_name = "";
        string _post_file_name = "";


        /// <summary>
        /// Each count and sum pair feeds its counter label; a max field is read only by its own
        /// setter's equality check.
        /// </summary>
        int _prev_count = 0;
        int _prev_sum = 0;
        int _prev_max = 0;

        int _post_count = 0;
        int _post_sum = 0;
        int _post_max = 0;

        Visibility _loading_page_visibility = Visibility.Hidden;

        /// <summary>
        /// Default text for a 32-bit process. WarningText swaps in the 64-bit text on read, so this
        /// value is shown only when Is64BitProcess is false.
        /// </summary>
        string _warning_text = "ご使用中の環境は、３２ビット環境です。" + Environment.NewLine +
                                   "同環境では、Ａ１サイズ以上のデータの場合エラーが発生することが" + Environment.NewLine +
                                   "考えられますので、Ａ２サイズ以下でのご使用をお願いします。";

        /// <summary>
        /// Creates both page lists and the check box list up front, so their getters return empty
        /// collections rather than null before anything is assigned.
        /// </summary>
        public ThumbnailViewModel() : base()
        {
            _prev_thumbnai_list = new ObservableCollection<ThumbnailModel>();
            _post_thumbnai_list = new ObservableCollection<ThumbnailModel>();
            _check_boxs = new List<ThumbnailCheckBoxPresenter>();
        }

        /// <summary>
        /// After this runs, PrevThumbnailList and PostThumbnailList return null, so nothing should
        /// read them once cleanup has started.
        /// </summary>
        public override void CleanUp()
        {
            RunOKCommand = null;
            RunCancelCommand = null;

            RunAllCheckCommand = null;

            RunInsertTopCommand = null;
            RunInsertBottomCommand = null;

            RunDeleteCommand = null;

            RunRotationCommand = null;
            RunZoomCommand = null;

            RunSettingColorCommand = null;

            RunCheckboxesHeightSetCommand = null;

            _prev_thumbnai_list = null;
            _post_thumbnai_list = null;

            base.CleanUp();
        }

        /// <summary>
        /// These setters raise no notification, so a binding that has already read a command will
        /// not see a later assignment.
        /// </summary>
        public ICommand RunOKCommand { set; get; }
        public ICommand RunCancelCommand { set; get; }

        public ICommand RunAllCheckCommand { set; get; }

        public ICommand RunInsertTopCommand { set; get; }
        public ICommand RunInsertBottomCommand { set; get; }

        public ICommand RunDeleteCommand { set; get; }

        public ICommand RunRotationCommand { set; get; }
        public ICommand RunZoomCommand { set; get; }

        public ICommand RunSettingColorCommand { set; get; }

        public ICommand RunCheckboxesHeightSetCommand { set; get; }

        public bool IsChekedAll
        {
            set
            {
                if (_is_cheked_all == value) return;
                _is_cheked_all = value;
                RaisePropertyChanged("IsChekedAll");
            }
            get
            {
                return _is_cheked_all;
            }
        }

        public bool IsAllowDropPrevList
        {
            set
            {
                if (_is_allow_drop_prev_list == value) return;
                _is_allow_drop_prev_list = value;
                RaisePropertyChanged("IsAllowDropPrevList");
            }
            get
            {
                return _is_allow_drop_prev_list;
            }
        }

        public bool IsAllowDropPostList
        {
            set
            {
                if (_is_allow_drop_post_list == value) return;
                _is_allow_drop_post_list = value;
                RaisePropertyChanged("IsAllowDropPostList");
            }
            get
            {
                return _is_allow_drop_post_list;
            }
        }



        public ObservableCollection<ThumbnailModel> CheckBoxThumbnail
        {
            set
            {
                // An empty value, by CollectionEx.empty, is ignored, and so is the instance
                // already held. ObservableCollection does not override Equals, so only the same
                // reference counts as equal and a new collection with the same items still
                // replaces the old one.
                if (CollectionEx.empty(value) ||
                    Equals(value, _check_box_thumbnail)) return;
                _check_box_thumbnail = value;
                RaisePropertyChanged("CheckBoxThumbnail");
            }
            get
            {
                return _check_box_thumbnail;
            }
        }

        public ObservableCollection<ThumbnailModel> PrevThumbnailList
        {
            set
            {
                if (CollectionEx.empty(value) ||
                    Equals(value, _prev_thumbnai_list)) return;
                _prev_thumbnai_list = value;
                RaisePropertyChanged("PrevThumbnailList");
            }
            get
            {
                return _prev_thumbnai_list;
            }
        }

        public ObservableCollection<ThumbnailModel> PostThumbnailList
        {
            set
            {
                if (CollectionEx.empty(value) ||
                    Equals(value, _post_thumbnai_list)) return;
                _post_thumbnai_list = value;
                RaisePropertyChanged("PostThumbnailList");
            }
            get
            {
                return _post_thumbnai_list;
            }
        }

        public List<ThumbnailCheckBoxPresenter> CheckBoxs
        {
            set
            {
                // Same rule as the collection properties above, applied to a plain List, which
                // raises no change events of its own when items are added or removed later.
                if (CollectionEx.empty(value) ||
                    Equals(value, _check_boxs)) return;

                _check_boxs = value;
                RaisePropertyChanged("CheckBoxs");
            }
            get
            {
                return _check_boxs;
            }
        }


        public string SizeOfPaperText
        {
            set
            {
                // String == compares contents, so assigning an equal string raises nothing.
                if (value == _size_of_paper_text) return;
                _size_of_paper_text = value;
                RaisePropertyChanged("SizeOfPaperText");
            }
            get
            {
                return _size_of_paper_text;
            }
        }

        public string PrevFileName
        {
            set
            {
                if (value == _prev_file_name) return;
                _prev_file_name = value;
                RaisePropertyChanged("PrevFileName");
            }
            get
            {
                return _prev_file_name;
            }
        }

        public string PostFileName
        {
            set
            {
                if (value == _post_file_name) return;
                _post_file_name = value;
                RaisePropertyChanged("PostFileName");
            }
            get
            {
                return _post_file_name;
            }
        }

        public int PrevCount
        {
            set
            {
                if (value == _prev_count) return;
                _prev_count = value;
                // Raises the notification for the label, not for PrevCount itself, so the composed
                // text refreshes whenever either of its inputs changes.
                RaisePropertyChanged("PrevSumText");
            }
            get
            {
                return _prev_count;
            }
        }

        public int PrevSum
        {
            set
            {
                if (value == _prev_sum) return;
                _prev_sum = value;
                RaisePropertyChanged("PrevSumText");
            }
            get
            {
                return _prev_sum;
            }
        }

        /// <summary>
        /// Write-only. It resets the label to a full total by giving the sum and the count the same
        /// value; PrevMax itself raises no notification.
        /// </summary>
        public int PrevMax
        {
            set
            {
                if (value == _prev_max) return;
                _prev_max = value;
                // Each assignment raises PrevSumText only if it changes its field, so the label
                // can be recomputed twice, once with the new sum and the old count, then with both
                // new.
                PrevSum = value;
                PrevCount = value;
            }
        }

        public string PrevSumText
        {
            get
            {
                // Count 3 and sum 5 give the prefix followed by "( 3/5 )".
                var result = "変更前( " + PrevCount.ToString() + "/" + PrevSum.ToString() + " )";
                // With a zero sum the slash form is kept: count 0 gives "( 0/0 )", and count 2
                // gives "( 2/0 )".
                if (PrevSum == 0)
                {
                    return result;
                }
                // Count 5 and sum 5 collapse to the prefix followed by "( 5 )", which is what
                // setting PrevMax produces.
                if (PrevCount == PrevSum)
                {
                    result = "変更前( " + PrevSum.ToString() + " )";
                }
                return result;
            }
        }

        public int PostCount
        {
            set
            {
                if (value == _post_count) return;
                _post_count = value;
                RaisePropertyChanged("PostSumText");
            }
            get
            {
                return _post_count;
            }
        }

        public int PostSum
        {
            set
            {
                if (value == _post_sum) return;
                _post_sum = value;
                RaisePropertyChanged("PostSumText");
            }
            get
            {
                return _post_sum;
            }
        }

        public int PostMax
        {
            set
            {
                if (value == _post_max) return;
                _post_max = value;
                PostSum = value;
                PostCount = value;
            }
        }

        /// <summary>
        /// Same rules as PrevSumText, with its own prefix, driven by PostCount and PostSum.
        /// </summary>
        public string PostSumText
        {
            get
            {
                var result = "変更後( " + PostCount.ToString() + "/" + PostSum.ToString() + " )";
                if (PostSum == 0)
                {
                    return result;
                }
                if (PostCount == PostSum)
                {
                    result = "変更後( " + PostSum.ToString() + " )";
                }
                return result;
            }
        }

        /// <summary>
        /// Starts Hidden rather than Collapsed, so the overlay keeps its layout space while it is
        /// invisible.
        /// </summary>
        public Visibility LoadingPageVisibility
        {
            set
            {
                if (_loading_page_visibility == value) return;
                _loading_page_visibility = value;
                RaisePropertyChanged("LoadingPageVisibility");
            }
            get
            {
                return _loading_page_visibility;
            }
        }


        /// <summary>
        /// Chosen on every read from the process bitness, not the OS bitness. The 64-bit text
        /// overwrites the field, so after one read in a 64-bit process the 32-bit text is never
        /// returned again.
        /// </summary>
        public string WarningText
        {
            get
            {
                if (Environment.Is64BitProcess == true)
                {
                    _warning_text = "ご使用中の環境は、６４ビット環境です。" + Environment.NewLine +
                                    "同環境では、Ａ０サイズ以上のデータの場合エラーが発生することが" + Environment.NewLine +
                                    "考えられますので、Ａ１サイズ以下でのご使用をお願いします。";
                }

                return _warning_text;
            }
        }

    }
}
