/*
 * Holds the state for a dialog with a before path and an after path: the text of each, and whether
 * file and folder selection are enabled for each. The four commands are assigned from outside and
 * dropped again in cleanUp. The text and flag setters raise a change notification only when the
 * value really differs. The two control ID properties return fixed strings that a view can pass as
 * command parameters to tell the two pickers apart.
 */
using Core.ViewModel;
using System;
using System.Windows.Input;

namespace Prinovex.Frame.Dialog.Fileselect.ViewModel {
    /// <summary>
    /// ファイル選択ダイアログのビューモデル。
    /// </summary>
    public class FileSelectViewModel : ViewModelBase {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public FileSelectViewModel() {
            // Both texts start as empty strings rather than null, so bound views begin with an
            // empty path.
            _before_text = "";
            _after_text = "";
        }

        /// <summary>
        /// クリーンアップ
        /// </summary>
        override public void cleanUp() {
            // The command references are cleared before base.cleanUp runs, so the view model no
            // longer holds the handlers its owner assigned.
            FileSelectCommand = null;
            FolderSelectCommand = null;
            RunOKCommand = null;
            RunCancelCommand = null;
            base.cleanUp();
        }

        /// <summary>
        /// ファイル選択
        /// </summary>
        public ICommand FileSelectCommand { get; set; }

        /// <summary>
        /// フォルダ選択
        /// </summary>
        public ICommand FolderSelectCommand { get; set; }
        public ICommand RunOKCommand { get; set; }
        public ICommand RunCancelCommand { get; set; }

        /// <summary>
        /// 処理前のコントロールID名の文字列取得。
        /// </summary>
        public string BeforeControlID {
            get {
                // This is a constant, not stored state, and AfterControlID likewise always returns
                // AfterControl.
                return "BeforeControl";
            }
        }

        /// <summary>
        /// 処理後のコントロールID名の文字列取得。
        /// </summary>
        public string AfterControlID {
            get {
                return "AfterControl";
            }
        }

        /// <summary>
        /// 処理前のテキスト文字列
        /// </summary>
        public string BeforeText {
            get {
                return this._before_text;
            }
            set {
                // The early return on an equal string means that assigning the path already held,
                // for example re-entering the same text, raises no BeforeText notification.
                if(this._before_text == value) {
                    return;
                }
                this._before_text = value;
                this.onPropertyChanged("BeforeText");
            }
        }

        /// <summary>
        /// 処理後のテキスト文字列
        /// </summary>
        public string AfterText {
            get {
                return this._after_text;
            }
            set {
                if(this._after_text == value) {
                    return;
                }
                this._after_text = value;
                this.onPropertyChanged("AfterText");
            }
        }



        /// <summary>
        /// 処理前のファイル選択有効フラグ
        /// </summary>
        public bool IsBeforeFileEnabled {
            get {
                return this._is_before_file_enabled;
            }
            set {
                // Because the values are compared with Equals, only a real flip from true to false
                // or back notifies the view.
                if(this._is_before_file_enabled.Equals(value)) {
                    return;
                }
                this._is_before_file_enabled = value;
                this.onPropertyChanged("IsBeforeFileEnabled");
            }
        }

        /// <summary>
        /// 処理前のディレクトリ選択有効フラグ
        /// </summary>
        public bool IsBeforeDirectoryEnabled {
            get {
                return this._is_before_directory_enabled;
            }
            set {
                if(this._is_before_directory_enabled.Equals(value)) {
                    return;
                }
                this._is_before_directory_enabled = value;
                this.onPropertyChanged("IsBeforeDirectoryEnabled");
            }
        }

        /// <summary>
        /// 処理後のファイル選択有効フラグ
        /// </summary>
        public bool IsAfterFileEnabled {
            get {
                return this._is_after_file_enabled;
            }
            set {
                if(this._is_after_file_enabled.Equals(value)) {
                    return;
                }
                this._is_after_file_enabled = value;
                this.onPropertyChanged("IsAfterFileEnabled");
            }
        }

        /// <summary>
        /// 処理後のディレクトリ選択有効フラグ
        /// </summary>
        public bool IsAfterDirectoryEnabled {
            get {
                return this._is_after_directory_enabled;
            }
            set {
                if(this._is_after_directory_enabled.Equals(value)) {
                    return;
                }
                this._is_after_directory_enabled = value;
                this.onPropertyChanged("IsAfterDirectoryEnabled");
            }
        }

        string _before_text;
        string _after_text;
        /// <summary>
        /// All four flags start true, so both pickers allow file and folder selection until the
        /// owner turns one off.
        /// </summary>
        bool _is_before_file_enabled = true;
        bool _is_before_directory_enabled = true;
        bool _is_after_file_enabled = true;
        bool _is_after_directory_enabled = true;
    }
}
