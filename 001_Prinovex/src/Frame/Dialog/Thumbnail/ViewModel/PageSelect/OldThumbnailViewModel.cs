/*
 * View model for a thumbnail page-selection dialog that holds two observable thumbnail lists, one
 * for before and one for after, together with their check box presenters and the dialog's bound
 * flags, texts and visibilities. Most setters skip unchanged values and raise a change
 * notification for the view. The count, sum and max integers feed localized header texts built
 * from application resources. The colour brushes are read from the user settings manager, and the
 * warning text is rebuilt from a WMI query of installed memory each time it is read. The commands
 * are created here with no handlers attached in this class.
 */
#region

using Core.ViewModel;
using Prinovex.Frame.Dialog.Thumbnail.Presenter.CheckBox;
using Prinovex.Model.Manager;
using Prinovex.Model.Thubnail;
using SydeNex;
using Reactive.Bindings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Management;
using System.Windows;
using System.Windows.Media;

#endregion

namespace Prinovex.Frame.Dialog.Thumbnail.ViewModel.PageSelect
{
    public class OldThumbnailViewModel : ViewModelBase
    {
        #region Property

        #region ReactiveCommand

        public ReactiveCommand RunOKCommand { get; } = new ReactiveCommand();

        public ReactiveCommand TransitionTopScreenCommand { get; } = new ReactiveCommand();

        public ReactiveCommand RunAllCheckCommand { get; } = new ReactiveCommand();

        public ReactiveCommand RunInsertTopCommand { get; } = new ReactiveCommand();

        public ReactiveCommand RunInsertBottomCommand { get; } = new ReactiveCommand();

        public ReactiveCommand RunDeleteCommand { get; } = new ReactiveCommand();

        public ReactiveCommand RunMoveCommand { get; } = new ReactiveCommand();

        public ReactiveCommand RunRotationCommand { get; } = new ReactiveCommand();

        public ReactiveCommand RunZoomCommand { get; } = new ReactiveCommand();

        public ReactiveCommand RunSettingColorCommand { get; } = new ReactiveCommand();

        public ReactiveCommand RunCheckboxesHeightSetCommand { get; } = new ReactiveCommand();

        public ReactiveCommand RunCreateThumbnailCancelCommand { get; } = new ReactiveCommand();

        #endregion

        #region Member

        private bool _all_check_box_changer;
        private bool _is_cover_checked;
        /// <summary>
        /// Starts true, so the all-check state begins as checked.
        /// </summary>
        private bool _is_cheked_all = true;
        /// <summary>
        /// Both drop flags start true, so each list accepts drops until the view model turns it
        /// off.
        /// </summary>
        private bool _is_allow_drop_prev_list = true;
        private bool _is_allow_drop_post_list = true;

        private ObservableCollection<ThumbnailModel> _prev_thumbnai_list;
        private ObservableCollection<ThumbnailModel> _post_thumbnai_list;

        private List<ThumbnailCheckBoxPresenter> _check_boxs;

        private int _prev_count;
        private int _prev_sum;
        private int _prev_max;
        private int _post_count;
        private int _post_sum;
        private int _post_max;

        /// <summary>
        /// The loading overlay starts hidden.
        /// </summary>
        private Visibility _loading_page_visibility = Visibility.Hidden;

        private string _warning_text;

        private string _main_text = "";

        /// <summary>
        /// Left at the enum default, which is Visibility.Visible, so the cancel control shows until
        /// it is set.
        /// </summary>
        private Visibility _cancel_visible;

        #endregion

        public OldThumbnailViewModel()
        {
            _prev_thumbnai_list = new ObservableCollection<ThumbnailModel>();
            _post_thumbnai_list = new ObservableCollection<ThumbnailModel>();
            _check_boxs = new List<ThumbnailCheckBoxPresenter>();
        }

        /// <summary>
        /// Drops the two thumbnail lists before the base cleanup, so the list getters return null
        /// after this call. The check box list is left in place.
        /// </summary>
        public override void CleanUp()
        {
            _prev_thumbnai_list = null;
            _post_thumbnai_list = null;
            base.CleanUp();
        }

        /// <summary>
        /// Each brush property builds a new SolidColorBrush from the manager on every read, so
        /// raising these three notifications makes bindings pick up colours changed in the user
        /// settings.
        /// </summary>
        public void NotifyUpdatedColor()
        {
            RaisePropertyChanged(nameof(PrevColor));
            RaisePropertyChanged(nameof(PostColor));
            RaisePropertyChanged(nameof(BaseColor));
        }

        public Brush PrevColor => new SolidColorBrush(UserInfoManager.Instance.PrevColor);

        public Brush PostColor => new SolidColorBrush(UserInfoManager.Instance.PostColor);

        public Brush BaseColor => new SolidColorBrush(UserInfoManager.Instance.BaseColor);

        /// <summary>
        /// Like the other simple properties, the setter returns early on an equal value, so no
        /// notification is raised for a repeated assignment.
        /// </summary>
        public bool IsChekedAll
        {
            get { return _is_cheked_all; }
            set
            {
                if (_is_cheked_all == value) return;
                _is_cheked_all = value;
                RaisePropertyChanged(nameof(IsChekedAll));
            }
        }

        public bool AllCheckBoxChanger
        {
            get { return _all_check_box_changer; }
            set
            {
                if (_all_check_box_changer == value) return;
                _all_check_box_changer = value;
                RaisePropertyChanged(nameof(AllCheckBoxChanger));
            }
        }

        public bool IsCoverChecked
        {
            get { return _is_cover_checked; }
            set
            {
                if (_is_cover_checked == value) return;
                _is_cover_checked = value;
                RaisePropertyChanged(nameof(IsCoverChecked));
            }
        }

        public bool IsAllowDropPrevList
        {
            get { return _is_allow_drop_prev_list; }
            set
            {
                if (_is_allow_drop_prev_list == value) return;
                _is_allow_drop_prev_list = value;
                RaisePropertyChanged(nameof(IsAllowDropPrevList));
            }
        }

        public bool IsAllowDropPostList
        {
            get { return _is_allow_drop_post_list; }
            set
            {
                if (_is_allow_drop_post_list == value) return;
                _is_allow_drop_post_list = value;
                RaisePropertyChanged(nameof(IsAllowDropPostList));
            }
        }

        public ObservableCollection<ThumbnailModel> PrevThumbnailList
        {
            get => _prev_thumbnai_list;
            set
            {
                // Assignments are ignored when empty() reports true or when the same collection
                // instance is passed again, so an empty collection never replaces the current one
                // through this setter.
                if (value.empty() || Equals(value, _prev_thumbnai_list)) return;
                _prev_thumbnai_list = value;
                RaisePropertyChanged(nameof(PrevThumbnailList));
            }
        }

        public ObservableCollection<ThumbnailModel> PostThumbnailList
        {
            get => _post_thumbnai_list;
            set
            {
                if (value.empty() || Equals(value, _post_thumbnai_list)) return;
                _post_thumbnai_list = value;
                RaisePropertyChanged(nameof(PostThumbnailList));
            }
        }

        public List<ThumbnailCheckBoxPresenter> CheckBoxs
        {
            get => _check_boxs;
            set
            {
                // Same guard as the thumbnail lists: an empty list or the current instance is
                // ignored.
                if (value.empty() || Equals(value, _check_boxs)) return;
                _check_boxs = value;
                RaisePropertyChanged(nameof(CheckBoxs));
            }
        }

        public int PrevCount
        {
            get { return _prev_count; }
            set
            {
                if (value == _prev_count) return;
                _prev_count = value;
                // Only PrevSumText is notified, because the view reads the count through that
                // text.
                RaisePropertyChanged(nameof(PrevSumText));
            }
        }

        public int PrevSum
        {
            get { return _prev_sum; }
            set
            {
                if (value == _prev_sum) return;
                _prev_sum = value;
                RaisePropertyChanged(nameof(PrevSumText));
            }
        }

        /// <summary>
        /// Write-only: a new maximum resets both the sum and the count to it, which switches
        /// PrevSumText to its single-number form. For example, PrevMax = 12 gives PrevSum 12 and
        /// PrevCount 12, so the text ends in "( 12 )". The stored _prev_max serves only to skip
        /// repeated values.
        /// </summary>
        public int PrevMax
        {
            set
            {
                if (value == _prev_max) return;
                _prev_max = value;
                PrevSum = value;
                PrevCount = value;
            }
        }

        public string PrevSumText
        {
            get
            {
                // Builds the resource text plus "( count/sum )". For example, count 3 and sum 10
                // give "( 3/10 )".
                var ret = Application.Current.FindResource("change_before") + "( " + PrevCount + "/" + PrevSum + " )";
                // The short "( sum )" form is used only when the count equals a nonzero sum, so 0
                // and 0 still show as "( 0/0 )".
                if (PrevSum != 0 && PrevCount == PrevSum)
                    ret = Application.Current.FindResource("change_before") + "( " + PrevSum + " )";
                return ret;
            }
        }

        public int PostCount
        {
            get { return _post_count; }
            set
            {
                if (value == _post_count) return;
                _post_count = value;
                RaisePropertyChanged(nameof(PostSumText));
            }
        }

        public int PostSum
        {
            get { return _post_sum; }
            set
            {
                if (value == _post_sum) return;
                _post_sum = value;
                RaisePropertyChanged(nameof(PostSumText));
            }
        }

        /// <summary>
        /// Mirrors PrevMax for the after list: it resets PostSum and PostCount together to the new
        /// value.
        /// </summary>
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

        public string PostSumText
        {
            get
            {
                var ret = Application.Current.FindResource("change_after") + "( " + PostCount + "/" + PostSum + " )";
                // Same rule as the before text: the short form is used only when the count equals
                // a nonzero sum.
                if (PostSum != 0 && PostCount == PostSum)
                    ret = Application.Current.FindResource("change_after") + "( " + PostSum + " )";

                return ret;
            }
        }

        public Visibility LoadingPageVisibility
        {
            get => _loading_page_visibility;
            set
            {
                if (_loading_page_visibility == value) return;
                _loading_page_visibility = value;
                RaisePropertyChanged(nameof(LoadingPageVisibility));
            }
        }

        /// <summary>
        /// 警告用のテキスト
        /// </summary>
        public string WarningText
        {
            get
            {
                // This runs a WMI query on every read of the property and is never cached. The
                // text is rebuilt from the installed memory each time.
                // The class, its instance collection and each instance are disposed after use.
                using (var mc = new ManagementClass("Win32_OperatingSystem"))
                using (var instances = mc.GetInstances())
                foreach (var mo in instances)
                {
                    // TotalVisibleMemorySize is reported by WMI in kilobytes, and ConvertByte
                    // turns it into gigabytes with one decimal.
                    var (gb, str) = ConvertByte(mo["TotalVisibleMemorySize"]);
                    // Below 8 GB the p1 resource lines are used, and otherwise the p2 lines. For
                    // example, 7.8 picks p1 and 8.0 picks p2. When several instances are returned,
                    // the last one's text is kept. When none are returned, the previous
                    // _warning_text is returned, which is null before the first successful read.
                    if (gb < 8)
                    {
                        _warning_text = Application.Current.FindResource("warningtext_0") + str + Application.Current.FindResource("warningtext_1") + Environment.NewLine + Application.Current.FindResource("warningtext_p1_1") + Environment.NewLine + Application.Current.FindResource("warningtext_p1_2");
                    }
                    else
                    {
                        _warning_text = Application.Current.FindResource("warningtext_0") + str + Application.Current.FindResource("warningtext_1") + Environment.NewLine + Application.Current.FindResource("warningtext_p2_1") + Environment.NewLine + Application.Current.FindResource("warningtext_p2_2");
                    }
                    mo.Dispose();
                }
                return _warning_text;
            }
        }

        public string MainText
        {
            get => _main_text;
            set
            {
                if (_main_text == value) return;
                _main_text = value;
                RaisePropertyChanged(nameof(MainText));
            }
        }

        public Visibility CancelVisible
        {
            get => _cancel_visible;
            set
            {
                if (_cancel_visible == value) return;
                _cancel_visible = value;
                RaisePropertyChanged(nameof(CancelVisible));
            }
        }

        #endregion

        /// <summary>
        /// Plain auto-properties with no change notification, so bindings do not see later
        /// assignments.
        /// </summary>
        public string PrevPath { get; set; }

        public string PostPath { get; set; }

        private (double, string) ConvertByte(object obj)
        {
            // The value is parsed through its string form as an Int32 and divided by 1024 twice,
            // kilobytes to gigabytes, then rounded to one decimal with halves away from zero. For
            // example, 8,178,892 KB gives 7.80 and so 7.8. A value above Int32.MaxValue kilobytes,
            // about 2048 GB, makes Convert.ToInt32 throw OverflowException.
            var valGB = Math.Round(Convert.ToInt32(Convert.ToString(obj)) / 1024.0 / 1024, 1, MidpointRounding.AwayFromZero);
            var strGB = $"{valGB}GB";
            // Writes the converted value to the registered trace listeners.
            Trace.WriteLine($"Value: {valGB}, {strGB}");
            return (valGB, strGB);
        }
    }
}
