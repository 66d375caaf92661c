/*
 * Holds the state a file selection panel binds to: a source path and a destination path, four
 * flags that enable the file and folder buttons of each panel, and four commands supplied from
 * outside. Each property setter compares the new value with the stored one and raises a change
 * notification only when it differs, so bindings update once per real change. The commands have
 * public setters and are filled in by another object; cleanUp clears them before handing over to
 * the base class.
 */
#region インポート
using Core.ViewModel;
using Prinovex.Frame.Launcher.View.Support.FileSelect.support;
using System.Windows.Input;
#endregion

namespace Prinovex.Frame.Launcher.View.Support.FileSelect.ViewModel
{
    /// <summary>
    /// ファイルセレクトViewModel
    /// </summary>
    public class FileSelectViewModel : ViewModelBase
    {
        #region メンバ
        private string _before_text;
        private string _after_text;
        private bool _is_before_file_enabled = true;
        private bool _is_before_directory_enabled = true;
        private bool _is_after_file_enabled = true;
        private bool _is_after_directory_enabled = true;
        #endregion

        /// <summary>
        /// 変換前ファイルパネルのIDを取得する
        /// </summary>
        public string BeforeControlID 
        {
            // Returns a fixed identifier for the source panel, the same string on every call;
            // AfterControlID does the same for the destination panel.
            get
            {
                return "BeforeControl";
            }
		}
        /// <summary>
		/// 変換後ファイルパネル（フォルダ）のIDを取得する
		/// </summary>
        public string AfterControlID
        {
            get
            {
                return "AfterControl";
            }
		}

        #region プロパティ
        /// <summary>
        /// ファイル選択押下
        /// </summary>
        public ICommand FileSelectCommand { get; set; }
        /// <summary>
        /// フォルダ選択押下
        /// </summary>
        public ICommand FolderSelectCommand { get; set; }
        /// <summary>
        /// OKボタン押下
        /// </summary>
        public ICommand RunOKCommand { get; set; }
        /// <summary>
        /// キャンセルボタン押下
        /// </summary>
        public ICommand RunCancelCommand { get; set; }

        /// <summary>
        /// 変換前パス
        /// </summary>
        public string BeforeText
        {
            get { return _before_text; }
            set
            {
                // String == compares by value, so assigning the same path twice, for example
                // "a.txt" and then "a.txt" again, raises BeforeText only once; the name passed to
                // onPropertyChanged must match the property name for bindings to refresh.
                if (_before_text == value) { return; }
                _before_text = value;
                onPropertyChanged("BeforeText");
            }
        }
        /// <summary>
        /// 変換後パス
        /// </summary>
        public string AfterText
        {
            get { return _after_text; }
            set
            {
                if (_after_text == value) { return; }
                _after_text = value;
                onPropertyChanged("AfterText");
            }
        }
        /// <summary>
        /// 変換前ファイルパネル - ファイル選択ボタンが有効かどうかのバインド
        /// </summary>
        public bool IsBeforeFileEnabled 
        {
            get { return _is_before_file_enabled; }
            set
            {
                // The four button flags start true, so both buttons of both panels are enabled
                // until a caller sets one of them to false.
                if (_is_before_file_enabled == value) { return; }
                _is_before_file_enabled = value;
                onPropertyChanged("IsBeforeFileEnabled");
            }
        }
        /// <summary>
        /// 変換前ファイルパネル - フォルダ選択ボタンが有効かどうかのバインド
        /// </summary>
        public bool IsBeforeDirectoryEnabled
        {
            get { return _is_before_directory_enabled; }
            set
            {
                if (_is_before_directory_enabled == value) { return; }
                _is_before_directory_enabled = value;
                onPropertyChanged("IsBeforeDirectoryEnabled");
            }
        }
        /// <summary>
        /// 変換後ファイルパネル - ファイル選択ボタンが有効かどうかのバインド
        /// </summary>
        public bool IsAfterFileEnabled
        {
            get { return _is_after_file_enabled; }
            set
            {
                if (_is_after_file_enabled == value) { return; }
                _is_after_file_enabled = value;
                onPropertyChanged("IsAfterFileEnabled");
            }
        }
        /// <summary>
        /// 変換後ファイルパネル - フォルダ選択ボタンが有効かどうかのバインド
        /// </summary>
        public bool IsAfterDirectoryEnabled
        {
            get { return _is_after_directory_enabled; }
            set
            {
                if (_is_after_directory_enabled == value) { return; }
                _is_after_directory_enabled = value;
                onPropertyChanged("IsAfterDirectoryEnabled");
            }
        }
        #endregion

        /// <summary>
        /// 破棄
        /// </summary>
        public override void cleanUp()
        {
            // Clears the four externally assigned commands before the base class runs its own
            // cleanup.
            FileSelectCommand = null;
            FolderSelectCommand = null;
            RunOKCommand = null;
            RunCancelCommand = null;
            base.cleanUp();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileSelectViewModel()
        {
            // Both paths start as empty strings rather than null, so bound text fields show
            // nothing and the setters' comparisons start from a non-null value.
            _before_text = "";
            _after_text = "";
        }
    }
}
