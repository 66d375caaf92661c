/*
 * Backs a page where the user names a source and a target, each by typing into a box or picking a
 * file with a dialog, and then confirms to start a conversion. Picking a file writes its path into
 * BeforeText or AfterText. The path-changed commands read a box and, when it names an existing
 * file or folder, disable the control of the opposite kind on the other side, which keeps both
 * sides the same kind. OK validates each side through CheckAndGetPath, asks for confirmation when
 * the two paths are equal, and publishes GoToThumbnailDialogEvent with the paths and SelectedDpi.
 * Entering the page or cancelling clears all four path strings.
 */
using Core.ViewModel;
using Prinovex.Frame.Dialog.Confirm.Presenter;
using Prinovex.Model.Data;
using Prinovex.Model.Events;
using Prinovex.Model.Manager;
using SydeNex;
using Prism.Events;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using System.Linq;
using Application = System.Windows.Application;

namespace Prinovex.Frame.Launcher.ViewModel.Support
{
    /// <summary>
    /// Page view model for picking the source and target of a conversion. Each side's box shows
    /// its text (BeforeText/AfterText), typed or picked with the file button, and OK compares
    /// what the boxes show.
    /// </summary>
    public class FileSelectViewModel : ViewModelBase
    {
        /// <summary>
        /// 元ファイル表示テキスト
        /// </summary>
        public ReactiveProperty<string> BeforeText { get; } = new ReactiveProperty<string>(string.Empty);

        /// <summary>
        /// 変換後ファイル表示テキスト
        /// </summary>
        public ReactiveProperty<string> AfterText { get; } = new ReactiveProperty<string>(string.Empty);

        /// <summary>
        /// 元ファイルパス
        /// </summary>
        public ReactiveProperty<string> BeforePath { get; } = new ReactiveProperty<string>(string.Empty);

        /// <summary>
        /// 変換後ファイルパス
        /// </summary>
        public ReactiveProperty<string> AfterPath { get; } = new ReactiveProperty<string>(string.Empty);

        /// <summary>
        /// 元ファイルファイルセレクトコントロール有効化
        /// </summary>
        public ReactiveProperty<bool> IsBeforeFileEnabled { get; } = new ReactiveProperty<bool>(true);

        /// <summary>
        /// 元ファイルディレクトリセレクトコントロール有効化
        /// </summary>
        public ReactiveProperty<bool> IsBeforeDirectoryEnabled { get; } = new ReactiveProperty<bool>(true);

        /// <summary>
        /// 変換後ファイルファイルセレクトコントロール有効化
        /// </summary>
        public ReactiveProperty<bool> IsAfterFileEnabled { get; } = new ReactiveProperty<bool>(true);

        /// <summary>
        /// 変換後ファイルディレクトリセレクトコントロール有効化
        /// </summary>
        public ReactiveProperty<bool> IsAfterDirectoryEnabled { get; } = new ReactiveProperty<bool>(true);

        /// <summary>
        /// 選択中DPI
        /// </summary>
        public ReactiveProperty<int> SelectedDpi { get; } = new ReactiveProperty<int>(0);

        /// <summary>
        /// 画像ファイルを選択する
        /// </summary>
        public ReactiveCommand<string> FileSelectCommand { get; } = new ReactiveCommand<string>();

        /// <summary>
        /// OKボタン押下したときのコマンド
        /// </summary>
        public ReactiveCommand RunOKCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// キャンセルボタン押下したときのコマンド
        /// </summary>
        public ReactiveCommand RunCancelCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 元ファイルテキスト変更したときのコマンド
        /// </summary>
		public ReactiveCommand BeforePathChangedCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 変換後ファイルテキスト変更したときのコマンド
        /// </summary>
		public ReactiveCommand AfterPathChangedCommand { get; } = new ReactiveCommand();

        /// <summary>
        /// 元ファイルコントロールID
        /// </summary>
        public string BeforeControlID { get { return "BeforeControl"; } }

        /// <summary>
        /// 変換後ファイルコントロールID
        /// </summary>
        public string AfterControlID { get { return "AfterControl"; } }

        /// <summary>
        /// フォルダを選択する
        /// </summary>
        public ICommand FolderSelectCommand { get; set; } = null;

        /// <summary>
        /// ナビゲーションサービス
        /// </summary>
		private IRegionNavigationService NavigationService { get; set; }

        /// <summary>
        /// イベントアグリゲーター
        /// </summary>
		IEventAggregator EventAggregator { get; }

		#region Method

		#region コンストラクタ

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="eventAggregator"></param>
		public FileSelectViewModel(IEventAggregator eventAggregator)
        {
            //イベントアグリゲーター初期化
            this.EventAggregator = eventAggregator;

            // キャンセルボタン押下時のコマンド
            RunCancelCommand
                .Subscribe(() =>
                {
                    // 1ページ戻る
                    if( NavigationService?.Journal.CanGoBack ?? false )
                    {
                        // The paths are cleared before GoBack, so the boxes are empty on the next
                        // visit. When the journal cannot go back, or OnNavigatedTo has not yet
                        // stored a NavigationService, the command does nothing and the text stays.
                        ClearPath();
                        NavigationService.Journal.GoBack();
                    }
                })
                .AddTo(this.Disposables);

            // 元ファイルテキスト変更したときのコマンド
            BeforePathChangedCommand
                .Subscribe(() =>
                {
                    // The box's text is checked here, whether typed or picked with the dialog.
                    string path = this.BeforeText.Value;
                    // Both target controls are enabled first, so a restriction left by an earlier
                    // value is lifted when the box is emptied or stops naming something that
                    // exists. Example: a source box holding an existing file disables only the
                    // target folder control, and changing it to a missing path re-enables both.
                    this.IsAfterFileEnabled.Value = true;
                    this.IsAfterDirectoryEnabled.Value = true;

                    // パスが空なら処理終了
                    if (StringEx.empty(path))
                    {
                        return;
                    }

                    // File is tested before Directory. A string that names neither gives None, and
                    // both target controls stay enabled.
                    FileSystemType type = GetFileSystemType(path);

                    if (type == FileSystemType.None)
                    {
                        return;
                    }
                    else if (type == FileSystemType.File)
                    {
                        // ファイルパスが指定されているため、変換後のフォルダ選択を無効化
                        this.IsAfterDirectoryEnabled.Value = false;
                    }
                    else
                    {
                        // フォルダパスが指定されているため、変換後のファイル選択を無効化
                        this.IsAfterFileEnabled.Value = false;
                    }
                })
                .AddTo(this.Disposables);

            // 変換後ファイルテキスト変更したときのコマンド
            AfterPathChangedCommand
                .Subscribe(() =>
                {
                    string path = this.AfterText.Value;
                    // Mirrors the source handler: the kind of the target path decides which source
                    // control is disabled.
                    this.IsBeforeFileEnabled.Value = true;
                    this.IsBeforeDirectoryEnabled.Value = true;

                    // パスが空なら処理終了
                    if (StringEx.empty(path))
                    {
                        return;
                    }

                    FileSystemType type = GetFileSystemType(path);

                    if (type == FileSystemType.None)
                    {
                        return;
                    }
                    else if (type == FileSystemType.File)
                    {
                        // ファイルパスが指定されているため、元ファイルのフォルダ選択を無効化
                        this.IsBeforeDirectoryEnabled.Value = false;
                    }
                    else
                    {
                        // フォルダパスが指定されているため、元ファイルのファイル選択を無効化
                        this.IsBeforeFileEnabled.Value = false;
                    }
                })
                .AddTo(this.Disposables);

            // ファイル選択コマンド初期化
            FileSelectCommand
                .Subscribe(id =>
                {
                    // The filter offers four entries: all supported types, PDF, TIFF, and images
                    // (png, jpg, jpeg). Their labels are looked up in application resources.
                    var commonDialog = new OpenFileDialog()
                    {
                        Title = (string)Application.Current.FindResource("select_file1"),
                        Filter = $"{Application.Current.FindResource("all_file")}|*.pdf;*.png;*.jpg;*.jpeg;*.tiff;*.tif|pdf {Application.Current.FindResource("file")} | *.pdf|TIFF{Application.Current.FindResource("file")}|*.tiff;*.tif|{Application.Current.FindResource("image_file")}|*.png;*.jpg;*.jpeg;" ,
                        RestoreDirectory = true
                    };

                    // A cancelled dialog leaves the box as it is; a pick goes into the box.
                    var picked = commonDialog.ShowDialog() == DialogResult.OK;
                    // FileName is read before Dispose, because the dialog is released right after.
                    string selectedPath = commonDialog.FileName;
                    commonDialog.Dispose();
                    if (!picked) return;

                    // 変換後ファイル選択
                    if (id.Equals(this.AfterControlID))
                    {
                        // id is compared only with AfterControlID; any other value, including
                        // BeforeControlID, fills the source box.
                        this.AfterText.Value = selectedPath;
                    }
                    // 元ファイル選択
                    else
                    {
                        this.BeforeText.Value = selectedPath;
                    }
                })
                .AddTo(this.Disposables);

            // OKボタン押下時のコマンド
            RunOKCommand
                .Subscribe(() =>
                {
                    // 元ファイルパスを取得する
                    string beforePath = CheckAndGetPath(this.BeforeText.Value, this.BeforePath.Value, "before");

                    // 元ファイルパスを取得できなかったら終了
                    if (string.IsNullOrWhiteSpace(beforePath))
                    {
                        // CheckAndGetPath has already shown its message, so the command just stops
                        // here and the target is never checked.
                        return;
                    }

                    // 変換後ファイルパスを取得する
                    string afterPath = CheckAndGetPath(this.AfterText.Value, this.AfterPath.Value, "after");

                    // 変換後ファイルパスを取得できなかったら終了
                    if (string.IsNullOrWhiteSpace(afterPath))
                    {
                        // Same rule for the target; at this point the source has already passed.
                        return;
                    }

                    // 元のファイルパスと変換後のファイルパスが同じ場合確認する
                    // Letter case is ignored, as in Windows paths.
                    if (string.Equals(beforePath, afterPath, StringComparison.OrdinalIgnoreCase))
                    {
                        // Example: "A.pdf" and "a.pdf" count as the same path. When runConfirm
                        // returns true, the command returns and nothing is published; otherwise it
                        // goes on.
                        if (ConfirmPresenter.runConfirm(
                            message: (string)Application.Current.FindResource("samefile"),
                            title: (string)Application.Current.FindResource("confirm"),
                            type: ConfirmType.YesNo,
                            topmost: true))
                        {
                            return;
                        }
                    }

                    //元ファイルと変換先ファイルをセットする
                    var pdfPathTuple = new PDFPathTuple(beforePath, afterPath, "");

                    // This is a case-sensitive substring test on the whole path, so "a.PNG" does
                    // not match. When both paths match, each image is loaded only to trace its
                    // resolution and is disposed by using. Nothing here changes the values that
                    // are published.
                    if(beforePath.Contains(".png") && afterPath.Contains(".png"))
                    {
                        using (var image = Image.FromFile(beforePath) as Bitmap)
                        {
                            Trace.WriteLine($"変更前 -> 水平解像度: {image.HorizontalResolution}dpi, 垂直解像度: {image.VerticalResolution}");
                        }

                        using (var image = Image.FromFile(afterPath) as Bitmap)
                        {
                            Trace.WriteLine($"変更後 -> 水平解像度: {image.HorizontalResolution}dpi, 垂直解像度: {image.VerticalResolution}");
                        }
                    }


                    // The payload pairs the path tuple with SelectedDpi.Value, which starts at 0
                    // and is not changed anywhere in this class.
                    this.EventAggregator.GetEvent<GoToThumbnailDialogEvent>().Publish((pdfPathTuple, SelectedDpi.Value));
                })
                .AddTo(this.Disposables);
		}

        /// <summary>
        /// ページから離れる時の処理
        /// </summary>
        public override void CleanUp()
        {
            // The folder command is dropped before the base cleanup. This class never assigns it
            // anything but null, so any other value comes from outside.
            this.FolderSelectCommand = null;
            base.CleanUp();
        }

        /// <summary>
        /// ページに入った時の処理
        /// </summary>
        /// <param name="navigationContext">ナビゲーションに関する情報を提供するナビゲーションコンテキスト</param>
        public override void OnNavigatedTo(NavigationContext navigationContext)
        {
            base.OnNavigatedTo(navigationContext);
            // Stored here so the cancel command can go back; until this runs, cancel does nothing.
            this.NavigationService = navigationContext.NavigationService;

            // パス関連情報をクリア
            ClearPath();
        }

        #endregion

        #region プライベートメソッド

        /// <summary>
        /// パスからファイルシステム種別を取得する
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>ファイルシステム種別</returns>
        private FileSystemType GetFileSystemType(string path)
        {
            // ファイルが存在した場合ファイル種別を返す
            if (File.Exists(path))
            {
                // File.Exists is false for folders, for empty paths and for malformed paths, so
                // all of these fall through to the directory test.
                return FileSystemType.File;
            }

            // フォルダが存在した場合ファイル種別を返す
            if (Directory.Exists(path))
            {
                return FileSystemType.Directory;
            }

            // Reached when the path names neither an existing file nor an existing folder.
            return FileSystemType.None;
        }

        /// <summary>
        /// パス情報をクリアする
        /// </summary>
        private void ClearPath()
        {
            // Only the four strings are reset. The Is...Enabled flags keep whatever the last
            // path-changed command set.
            this.BeforeText.Value = string.Empty;
            this.AfterText.Value = string.Empty;
            this.BeforePath.Value = string.Empty;
            this.AfterPath.Value = string.Empty;
        }

        /// <summary>
        /// パス情報をチェックして返す
        /// </summary>
        /// <param name="textOrg">直接入力したパス情報</param>
        /// <param name="pathOrg">ダイアログで選択したパス情報</param>
        /// <param name="keyword">キーワード</param>
        /// <returns>パス情報</returns>
		private string CheckAndGetPath(string textOrg, string pathOrg, string keyword)
        {
            // resultMsg holds a resource key, and it stays empty only when the path is returned.
            string resultMsg = "";
			string path = pathOrg;
            
            // A non-empty pathOrg takes priority over the typed text. In this class BeforePath and
            // AfterPath are only ever set to empty, so the text is what gets checked unless they
            // are set from outside.
            if (StringEx.empty(path))
            {
                // The text is used when no path is given; the file button fills the text.
                path = textOrg;
            }

            // パスが空ならエラー
            if (StringEx.empty(path))
            {
                // Keys are built from keyword. Example: "before" gives specify_before_file here,
                // or exit_before_file when the path exists as neither a file nor a folder.
                resultMsg = "specify_" + keyword + "_file";
            }
            else if (GetFileSystemType(path) == FileSystemType.None)
            {
                resultMsg = "exit_" + keyword + "_file";
            }
            else if (!CheckExt(path))
            {
                // A folder such as "out" has an empty extension, so it also lands here.
                resultMsg = "not_pdffile";
            }
            else
            {
                return path;
            }

            // The message is shown as an OK-only dialog before null is returned. Callers test the
            // result with IsNullOrWhiteSpace and simply stop, so this dialog is the only feedback
            // the user gets.
            ConfirmPresenter.runConfirm(
                message: (string)Application.Current.FindResource(resultMsg),
                title: (string)Application.Current.FindResource("confirm"),
                type: ConfirmType.OKOnly,
                topmost: true);

            return null;
        }

        /// <summary>
        /// 拡張子が適切なものか調べる
        /// </summary>
        /// <param name="path">パス</param>
        /// <returns>チェック結果</returns>
        private static bool CheckExt(string path)
        {
            // Only the last extension counts, and it is lower-cased first. So "scan.TIF" passes,
            // while "report.pdf.bak" gives ".bak" and fails.
            var extList = new[] { ".pdf", ".tiff", ".tif", ".jpeg", ".jpg", ".png" };
            string ext = System.IO.Path.GetExtension(path).ToLower();
            return extList.Contains(ext);
        }

        #endregion

		#endregion

        /// <summary>
        /// ファイルシステム種別
        /// </summary>
        private enum FileSystemType : int
        {
            /// <summary>
            /// These values are only compared with each other in this class; the numbers themselves
            /// are not used here.
            /// </summary>
            File = 0,
            Directory = 1,
            None = 2,
        }
	}
}
