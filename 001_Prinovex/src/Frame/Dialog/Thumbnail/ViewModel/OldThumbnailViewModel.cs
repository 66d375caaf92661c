/*
 * Holds the bindable state of a dialog that shows two thumbnail lists, one for pages before a
 * change and one for after. It also carries a check box list, page counters, drop flags and
 * visibility switches. Each command is an ICommand property assigned from outside and cleared
 * again by cleanUp, so no command logic lives here. The notifying setters raise onPropertyChanged
 * only on a real change, and the page counters feed the composed PrevSumText and PostSumText
 * labels, whose prefixes come from application resources. The three colour brushes are built fresh
 * from UserInfoManager on each read, and nothing here raises a change for them.
 */
using Core.ViewModel;
using Prinovex.Frame.Dialog.Thumbnail.Presenter.CheckBox;
using Prinovex.Model.Manager;
using Prinovex.Model.Thubnail;
using SydeNex;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace Prinovex.Frame.Dialog.Thumbnail.ViewModel
{
	/// <summary>
	/// サムネイル ViewModelクラス
	/// </summary>
	public class OldThumbnailViewModel : ViewModelBase
	{
		#region メンバー変数
		/// <summary>
		/// Backs AllCheckBoxChanger and has no initializer, so it starts false, while the check-all
		/// and drop flags below start true.
		/// </summary>
		private bool _all_check_box_changer;
		/// <summary>変更前サムネイルリスト</summary>
		private ObservableCollection<ThumbnailModel> _prev_thumbnai_list;
		/// <summary>変更後サムネイルリスト</summary>
		private ObservableCollection<ThumbnailModel> _post_thumbnai_list;
		/// <summary>チェックボックスリスト</summary>
		private List<ThumbnailCheckBoxPresenter> _check_boxs;
		/// <summary>全チェック状態</summary>
		private bool _is_cheked_all = true;
		/// <summary>変更前ドロップ可能</summary>
		private bool _is_allow_drop_prev_list = true;
		/// <summary>変更後ドロップ可能</summary>
		private bool _is_allow_drop_post_list = true;
		/// <summary>変更前ページ数</summary>
		private int _prev_count;
		/// <summary>変更前合計ページ数</summary>
		private int _prev_sum;
		/// <summary>変更前最大値</summary>
		private int _prev_max;
		/// <summary>変更後ページ数</summary>
		private int _post_count;
		/// <summary>変更後合計ページ数</summary>
		private int _post_sum;
		/// <summary>変更後最大値</summary>
		private int _post_max;
		/// <summary>キャンセルボタン表示</summary>
		private Visibility _cancel_visible;
		/// <summary>表示ページ</summary>
		private Visibility _loading_page_visibility = Visibility.Hidden;
		#endregion
        /// <summary>
        /// 初期化
        /// </summary>
        public OldThumbnailViewModel()
		{
			// Both thumbnail lists and the check box list start empty rather than null, so callers
			// can enumerate them from construction; for the thumbnail lists this holds only until
			// cleanUp.
			this._prev_thumbnai_list = new ObservableCollection<ThumbnailModel>();
			this._post_thumbnai_list = new ObservableCollection<ThumbnailModel>();
			this._check_boxs = new List<ThumbnailCheckBoxPresenter>();
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public override void cleanUp()
		{
			// Drops the command references and both thumbnail lists before handing over to the
			// base cleanup; afterwards PrevThumbnailList and PostThumbnailList return null, while
			// CheckBoxs still returns its list.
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
			RunCreateThumbnailCancelCommand = null;
			this._prev_thumbnai_list = null;
			this._post_thumbnai_list = null;

			base.cleanUp();
		}
        #region プロパティ ViewModel
        /// <summary>
        /// OKボタン押下
        /// </summary>
        public ICommand RunOKCommand { get; set; }
		/// <summary>
		/// キャンセルボタン押下
		/// </summary>
		public ICommand RunCancelCommand { get; set; }
		/// <summary>
		/// 全チェックボタン押下
		/// </summary>
		public ICommand RunAllCheckCommand { get; set; }
		/// <summary>
		/// 先頭に挿入ボタン押下
		/// </summary>
		public ICommand RunInsertTopCommand { get; set; }
		/// <summary>
		/// 末尾に挿入ボタン押下
		/// </summary>
		public ICommand RunInsertBottomCommand { get; set; }
		/// <summary>
		/// 削除ボタン押下
		/// </summary>
		public ICommand RunDeleteCommand { get; set; }
		/// <summary>
		/// 回転ボタン押下
		/// </summary>
		public ICommand RunRotationCommand { get; set; }
		/// <summary>
		/// 倍率ボタン押下
		/// </summary>
		public ICommand RunZoomCommand { get; set; }
		/// <summary>
		/// カラー設定ボタン押下
		/// </summary>
		public ICommand RunSettingColorCommand { get; set; }
		/// <summary>
		/// チェックボックス間隔設定
		/// </summary>
		public ICommand RunCheckboxesHeightSetCommand { get; set; }
		/// <summary>
		/// バックグラウンドワーカー終了
		/// </summary>
		public ICommand RunCreateThumbnailCancelCommand { get; set; }
        #endregion
        #region プロパティ色設定
        /// <summary>
        /// 変更前色を取得
        /// </summary>
        public Brush PrevColor => new SolidColorBrush(UserInfoManager.Instance.PrevColor);
		/// <summary>
		/// 変更後色を取得
		/// </summary>
		public Brush PostColor => new SolidColorBrush(UserInfoManager.Instance.PostColor);
		/// <summary>
		/// 共通色を取得
		/// </summary>
		public Brush BaseColor => new SolidColorBrush(UserInfoManager.Instance.BaseColor);
        #endregion
        #region プロパティ フラグ
        /// <summary>
        /// 全チェック押下状態
        /// </summary>
        public bool IsChekedAll
        {
			// Starts true from its field initializer; the setter returns early on an equal value,
			// the same guard the other notifying setters use, so re-setting a flag raises no
			// notification.
			get { return this._is_cheked_all; }
			set
			{
				if (this._is_cheked_all == value)
				{
					return;
				}
				this._is_cheked_all = value;
				this.onPropertyChanged("IsChekedAll");
			}
		}
		/// <summary>
		/// 変更前チェックボックスの変更あり
		/// </summary>
		public bool AllCheckBoxChanger
		{
			get { return this._all_check_box_changer; }
			set
			{
				if (this._all_check_box_changer == value)
				{
					return;
				}
				this._all_check_box_changer = value;
				this.onPropertyChanged("AllCheckBoxChanger");
			}
		}
		/// <summary>
		/// 変更前ドロップ可能
		/// </summary>
		public bool IsAllowDropPrevList
		{
			get { return this._is_allow_drop_prev_list; }
			set
			{
				if (this._is_allow_drop_prev_list == value)
				{
					return;
				}
				this._is_allow_drop_prev_list = value;
				this.onPropertyChanged("IsAllowDropPrevList");
			}
		}
		/// <summary>
		/// 変更後ドロップ可能
		/// </summary>
		public bool IsAllowDropPostList
		{
			get { return this._is_allow_drop_post_list; }
			set
			{
				if (this._is_allow_drop_post_list == value)
				{
					return;
				}
				this._is_allow_drop_post_list = value;
				this.onPropertyChanged("IsAllowDropPostList");
			}
		}
		#endregion
		#region プロパティ リスト系
		/// <summary>
		/// 変更前サムネイルリスト
		/// </summary>
		public ObservableCollection<ThumbnailModel> PrevThumbnailList
		{
			get { return this._prev_thumbnai_list; }
			set
			{
				// A value is ignored when value.empty() returns true or when it is the same
				// instance as the current list; otherwise it is stored and announced. The same
				// guard protects PostThumbnailList. Item changes inside the collection are
				// reported by ObservableCollection itself, not by this setter.
				if (value.empty() || object.Equals(value, this._prev_thumbnai_list)) { return; }
				this._prev_thumbnai_list = value;
				this.onPropertyChanged("PrevThumbnailList");
			}
		}
		/// <summary>
		/// 変更後サムネイルリスト
		/// </summary>
		public ObservableCollection<ThumbnailModel> PostThumbnailList
		{
			get { return this._post_thumbnai_list; }
			set
			{
				if (value.empty() || object.Equals(value, this._post_thumbnai_list)) { return; }
				this._post_thumbnai_list = value;
				this.onPropertyChanged("PostThumbnailList");
			}
		}
		/// <summary>
		/// チェックボックスリスト
		/// </summary>
		public List<ThumbnailCheckBoxPresenter> CheckBoxs
		{
			get { return this._check_boxs; }
			set
			{
				// The same guard applies here, but List<T> raises no change events, so edits to
				// the existing list reach bindings only if a new list instance is assigned.
				if (value.empty() || object.Equals(value, this._check_boxs)) { return; }
				this._check_boxs = value;
				this.onPropertyChanged("CheckBoxs");
			}
		}
		#endregion
		#region プロパティ 変更前
		/// <summary>
		/// 変更前ページ数
		/// </summary>
		public int PrevCount
		{
			get { return this._prev_count; }
			set
			{
				if (value == this._prev_count)
				{
					return;
				}
				// The count is announced only through PrevSumText, the label built from it; no
				// change is raised under the name PrevCount.
				this._prev_count = value;
				this.onPropertyChanged("PrevSumText");
			}
		}
		/// <summary>
		/// 変更前合計ページ数
		/// </summary>
		public int PrevSum
		{
			get { return this._prev_sum; }
			set
			{
				if (value == this._prev_sum)
				{
					return;
				}
				this._prev_sum = value;
				this.onPropertyChanged("PrevSumText");
			}
		}
		/// <summary>
		/// 前最大値
		/// </summary>
		public int PrevMax
		{
			// Write-only: it sets both PrevSum and PrevCount to the same value. For example,
			// PrevMax = 12 makes both 12, and PrevSumText shows the single-number form; a later
			// PrevCount = 5 gives the 5/12 form. Setting PrevMax to 12 again stops at the guard,
			// so the count stays 5.
			set
			{
				if (value == this._prev_max)
				{
					return;
				}
				this._prev_max = value;
				this.PrevSum = value;
				this.PrevCount = value;
			}
		}
		/// <summary>
		/// 変更前合計テキスト
		/// </summary>
		public string PrevSumText
		{
			get {
				// With PrevCount 3 and PrevSum 12, the result is the change_before resource
				// followed by "( 3/12 )". FindResource throws when the key is missing, so the
				// resource must be defined in the application.
				string s = string.Format("{0}( {1}/{2} )", Application.Current.FindResource("change_before"), this.PrevCount, this.PrevSum);
				// The short form needs a non-zero sum: 12 and 12 give "( 12 )", but 0 and 0 stay
				// in the long form "( 0/0 )".
				if (this.PrevSum != 0 && this.PrevCount == this.PrevSum)
				{
					s = string.Format("{0}( {1} )", Application.Current.FindResource("change_before"), this.PrevSum);
				}
				return s;
			}
		}
		#endregion
		#region プロパティ 変更後
		/// <summary>
		/// 変更後ページ数
		/// </summary>
		public int PostCount
		{
			get { return this._post_count; }
			set
			{
				if (value == this._post_count)
				{
					return;
				}
				this._post_count = value;
				this.onPropertyChanged("PostSumText");
			}
		}
		/// <summary>
		/// 変更後合計ページ数
		/// </summary>
		public int PostSum
		{
			get { return this._post_sum; }
			set
			{
				if (value == this._post_sum)
				{
					return;
				}
				this._post_sum = value;
				this.onPropertyChanged("PostSumText");
			}
		}
		/// <summary>
		/// 後最大値
		/// </summary>
		public int PostMax
		{
			// Write-only like PrevMax: one value sets PostSum and PostCount together, so
			// PostSumText switches to its single-number form; repeating the last value returns
			// early.
			set
			{
				if (value == this._post_max)
				{
					return;
				}
				this._post_max = value;
				this.PostSum = value;
				this.PostCount = value;
			}
		}
		/// <summary>
		/// 変更後合計テキスト
		/// </summary>
		public string PostSumText
		{
			get {
				// Same composition as PrevSumText with the change_after resource: PostCount 7 and
				// PostSum 10 give "( 7/10 )", 10 and 10 give "( 10 )", and 0 and 0 keep "( 0/0 )".
				string s = string.Format("{0}( {1}/{2} )", Application.Current.FindResource("change_after"), this.PostCount, this.PostSum);
				if (this.PostSum != 0 && this.PostCount == this.PostSum)
				{
					s = string.Format("{0}( {1} )", Application.Current.FindResource("change_after"), this.PostSum);
				}
				return s;
			}
		}
        #endregion
        #region プロパティ 表示制御
        /// <summary>
        /// ローディングページ表示
        /// </summary>
        public Visibility LoadingPageVisibility
        {
			get { return this._loading_page_visibility; }
			set
			{
				if (this._loading_page_visibility == value)
				{
					return;
				}
				this._loading_page_visibility = value;
				this.onPropertyChanged("LoadingPageVisibility");
			}
		}
		/// <summary>
		/// 警告テキスト
		/// </summary>
		private string _warning_text = $"{Application.Current.FindResource("warningtext32_0")}{System.Environment.NewLine}{Application.Current.FindResource("warningtext32_1")}{System.Environment.NewLine}{Application.Current.FindResource("warningtext32_2")}";
		/// <summary>
		/// The 32-bit text in the field initializer is built when the view model is constructed, so
		/// Application.Current must exist and hold the three warningtext32 resources by then. In a
		/// 64-bit process, the getter replaces the field with the warningtext64 lines.
		/// </summary>
		public string WarningText
		{
			get {
				// This checks the process, not the operating system, so a 32-bit process on a
				// 64-bit OS keeps the 32-bit text. No change notification is raised for this text.
				if (System.Environment.Is64BitProcess)
				{
					_warning_text = $"{Application.Current.FindResource("warningtext64_0")}{System.Environment.NewLine}{Application.Current.FindResource("warningtext64_1")}{System.Environment.NewLine}{Application.Current.FindResource("warningtext64_2")}";
				}
				return this._warning_text;
			}
		}
		/// <summary>
		/// メインテキスト
		/// </summary>
		private string _main_text = "";
		public string MainText
		{
			get { return this._main_text; }
			set
			{
				// Uses string equality, so assigning equal text from another string instance
				// raises nothing; the field starts as an empty string.
				if (this._main_text == value) { return; }
				this._main_text = value;
				this.onPropertyChanged("MainText");
			}
		}
		/// <summary>
		/// キャンセルボタン表示
		/// </summary>
		public Visibility CancelVisible
		{
			// The backing field has no initializer, so this starts at Visibility.Visible, the
			// enum's zero value, until a caller changes it.
			get { return this._cancel_visible; }
			set
			{
				if (this._cancel_visible == value)
				{
					return;
				}
				this._cancel_visible = value;
				this.onPropertyChanged("CancelVisible");
			}
		}
		#endregion
		/// <summary>
		/// 変更前PDFパス
		/// </summary>
		public string PrevPath { get; set; }
		/// <summary>
		/// 変更後PDFパス
		/// </summary>
		public string PostPath { get; set; }
	}
}
