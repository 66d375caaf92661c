/*
 * Holds the bindable state of a dialog that shows a thumbnail list for check boxes and two
 * thumbnail lists for pages before and after a change. It also carries a paper-size label, the two
 * file names, page counters and drop flags. Each command is an ICommand property assigned from
 * outside and cleared again by cleanUp, so no command logic lives here. The notifying setters
 * raise onPropertyChanged only on a real change, and the page counters feed the composed
 * PrevSumText and PostSumText labels, which, like the warning text, are fixed Japanese strings
 * built in code.
 */
using Core.ViewModel;
using Prinovex.Frame.Dialog.Thumbnail.Presenter.CheckBox;
using Prinovex.Model.Thubnail;
using SydeNex;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

namespace Prinovex.Frame.Dialog.Thumbnail.ViewModel
{
	/// <summary>
	/// サムネイル ViewModelクラス
	/// </summary>
	public class ThumbnailViewModel : ViewModelBase
	{
		#region メンバー変数
		/// <summary>サムネイルリスト</summary>
		private ObservableCollection<ThumbnailModel> _check_box_thumbnail;
		/// <summary>変更前サムネイルリスト</summary>
		private ObservableCollection<ThumbnailModel> _prev_thumbnai_list;
		/// <summary>変更後サムネイルリスト</summary>
		private ObservableCollection<ThumbnailModel> _post_thumbnai_list;
		/// <summary>チェックボックスリスト</summary>
		private List<ThumbnailCheckBoxPresenter> _check_boxs;
		/// <summary>全チェック状態</summary>
		private bool _is_cheked_all = true;
		/// <summary>ドロップ可能</summary>
		private bool _is_allow_drop_prev_list = true;
		/// <summary>
		/// Backs IsAllowDropPostList and, like the before-change flag, starts true.
		/// </summary>
		private bool _is_allow_drop_post_list = true;
		/// <summary>用紙サイズ</summary>
		private string _size_of_paper_text = "";
		/// <summary>変更前ファイル名</summary>
		private string _prev_file_name = "";
		/// <summary>変更後ファイル名</summary>
		private string _post_file_name = "";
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
		/// <summary>表示ページ</summary>
		private Visibility _loading_page_visibility = Visibility.Hidden;
		#endregion
        /// <summary>
        /// 初期化
        /// </summary>
        public ThumbnailViewModel()
		{
			// The before and after lists and the check box list start empty, but
			// _check_box_thumbnail is left null, so CheckBoxThumbnail returns null until a list is
			// assigned.
			this._prev_thumbnai_list = new ObservableCollection<ThumbnailModel>();
			this._post_thumbnai_list = new ObservableCollection<ThumbnailModel>();
			this._check_boxs = new List<ThumbnailCheckBoxPresenter>();
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public override void cleanUp()
		{
			// Drops the command references and the before and after lists, then runs the base
			// cleanup; CheckBoxThumbnail and CheckBoxs keep their collections.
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
        #endregion
        #region プロパティ フラグ
        /// <summary>
        /// 全チェック押下状態
        /// </summary>
        public bool IsChekedAll
        {
			// Starts true from its field initializer; like the other notifying setters, it returns
			// early on an equal value, so no redundant notification is raised.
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
		/// 変更前ドロップ可能
		/// </summary>
		public bool IsAllowDropPrevList
		{
			// Starts true, as does IsAllowDropPostList; each flag is announced under its own name.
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
		/// サムネイルリスト
		/// </summary>
		public ObservableCollection<ThumbnailModel> CheckBoxThumbnail
		{
			get { return this._check_box_thumbnail; }
			set
			{
				// A value is ignored when value.empty() returns true or when it is the same
				// instance as the current one; the same guard protects the other three list
				// setters.
				if (value.empty() || object.Equals(value, this._check_box_thumbnail)) { return; }
				this._check_box_thumbnail = value;
				this.onPropertyChanged("CheckBoxThumbnail");
			}
		}
		/// <summary>
		/// 変更前サムネイルリスト
		/// </summary>
		public ObservableCollection<ThumbnailModel> PrevThumbnailList
		{
			get { return this._prev_thumbnai_list; }
			set
			{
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
				// List<T> raises no change events, so edits to the existing list reach bindings
				// only when a new instance passes the guard.
				if (value.empty() || object.Equals(value, this._check_boxs)) { return; }
				this._check_boxs = value;
				this.onPropertyChanged("CheckBoxs");
			}
		}
        #endregion
        #region プロパティ 用紙・変更前・変更後

        /// <summary>
        /// 用紙サイズのテキスト
        /// </summary>
        public string SizeOfPaperText
        {
			get { return this._size_of_paper_text; }
			set
			{
				// The text setters here compare with string equality and start from an empty
				// string, so assigning equal text raises nothing.
				if(value == this._size_of_paper_text) { return; }
				this._size_of_paper_text = value;
				this.onPropertyChanged("SizeOfPaperText");
			}
		}
		/// <summary>
		/// PDFファイル名、変更前
		/// </summary>
		public string PrevFileName
        {
			get { return this._prev_file_name; }
			set
            {
				if (value == this._prev_file_name) { return; }
				this._prev_file_name = value;
				this.onPropertyChanged("PrevFileName");
            }
        }
		/// <summary>
		/// PDFファイル名、変更後
		/// </summary>
		public string PostFileName
		{
			get { return this._post_file_name; }
			set
			{
				if (value == this._post_file_name) { return; }
				this._post_file_name = value;
				this.onPropertyChanged("PostFileName");
			}
		}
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
				// The count is announced only through PrevSumText, the label built from it.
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
			// Write-only: one value sets PrevSum and PrevCount together. PrevMax = 12 makes both
			// 12, so PrevSumText reads 変更前( 12 ); a later PrevCount = 5 gives 変更前( 5/12 ). Setting
			// PrevMax to 12 again stops at the guard and leaves the count at 5.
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
				// PrevCount 3 and PrevSum 12 give 変更前( 3/12 ); the short form below needs a
				// non-zero sum, so 0 and 0 stay as 変更前( 0/0 ).
				string s = "変更前( " + this.PrevCount + "/" + this.PrevSum + " )";
				if (this.PrevSum != 0 && this.PrevCount == this.PrevSum)
				{
					s = "変更前( " + this.PrevSum + " )";
				}
				return s;
			}
		}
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
				// As with PrevCount, only PostSumText is announced.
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
			// Write-only like PrevMax: one value sets PostSum and PostCount together and switches
			// PostSumText to its single-number form; repeating the last value returns early.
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
				// Same rule with the 変更後 prefix: PostCount 7 and PostSum 10 give 変更後( 7/10 ), 10
				// and 10 give 変更後( 10 ), and 0 and 0 keep the long form.
				string s = "変更後( " + this.PostCount + "/" + this.PostSum + " )";
				if (this.PostSum != 0 && this.PostCount == this.PostSum)
				{
					s = "変更後( " + this.PostSum + " )";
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
			// Starts as Hidden from its field initializer and is announced only on a real change.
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
		private string _warning_text = "ご使用中の環境は、３２ビット環境です。" + System.Environment.NewLine + "同環境では、Ａ１サイズ以上のデータの場合エラーが発生することが"
			+ System.Environment.NewLine + "考えられますので、Ａ２サイズ以下でのご使用をお願いします。";
		/// <summary>
		/// Both warning texts are fixed strings with line breaks from Environment.NewLine, joined
		/// in code rather than read from application resources.
		/// </summary>
		public string WarningText
		{
			get {
				// This checks the process bitness, not the operating system. The 32-bit text from
				// the field initializer is replaced on every read in a 64-bit process.
				if (System.Environment.Is64BitProcess)
				{
					_warning_text = "ご使用中の環境は、６４ビット環境です。" + System.Environment.NewLine + "同環境では、Ａ０サイズ以上のデータの場合エラーが発生することが"
					+ System.Environment.NewLine + "考えられますので、Ａ１サイズ以下でのご使用をお願いします。";
				}
				return this._warning_text;
			}
		}
  #endregion
}
}
