/*
 * Runs the launcher page where the user picks a before path and an after path, each a PDF or TIFF
 * file or a folder, and hands them on as a pair. initialize installs the dialog, run and cancel
 * commands and the path-change callbacks. The callbacks keep the two sides to the same kind by
 * disabling file or folder selection opposite an existing path. The run command validates both
 * paths in order and, on success, passes a PDFPathTuple to ContinueFunc and clears the texts;
 * cancel calls BackFunc instead. cleanUp detaches the callbacks before the base cleanup.
 */
using Core.Helper;
using Prinovex.Core.Command;
using Prinovex.Frame.Dialog.Confirm.Presenter;
using Prinovex.Frame.Launcher.View.Support.FileSelect.View;
using Prinovex.Frame.Launcher.View.Support.FileSelect.ViewModel;
using Prinovex.Model.Manager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Launcher.View.Support.FileSelect.Presenter
{
    public class FileSelectPresenter : LauncherBase<FileSelectView, FileSelectViewModel>
    {
        public override void cleanUp()
        {
            // The callbacks capture this presenter, so they are removed here before the base
            // cleanup runs.
            View.BeforTextBox.OnChangedPath = null;
            View.AfterTextBox.OnChangedPath = null;

            base.cleanUp();
        }

        public override void initialize()
        {
            base.initialize();

            this.setupCommandObject();

            // Both after selectors are re-enabled first, so an empty or missing path leaves the
            // after side unrestricted. An existing file then disables after-folder selection, and
            // an existing folder disables after-file selection.
            View.BeforTextBox.OnChangedPath = () =>
            {
                var path = View.BeforTextBox.TextBlock.Text;

                ViewModel.IsAfterFileEnabled = true;
                ViewModel.IsAfterDirectoryEnabled = true;

                if (Util.StringEx.empty(path)) return;

                var type = getFileSystemType(path);
                if (FileSystemType.None == type) return;

                if (FileSystemType.File == type)
                    ViewModel.IsAfterDirectoryEnabled = false;
                else
                    ViewModel.IsAfterFileEnabled = false;
            };

            // Mirror of the before callback: the after path decides which before selector stays
            // enabled.
            View.AfterTextBox.OnChangedPath = () =>
            {
                var path = View.AfterTextBox.TextBlock.Text;

                ViewModel.IsBeforeFileEnabled = true;
                ViewModel.IsBeforeDirectoryEnabled = true;

                if (Util.StringEx.empty(path)) return;

                var type = getFileSystemType(path);
                if (FileSystemType.None == type) return;

                if (FileSystemType.File == type)
                    ViewModel.IsBeforeDirectoryEnabled = false;
                else
                    ViewModel.IsBeforeFileEnabled = false;
            };
        }

        public static FileSelectPresenter create(out FileSelectView v)
        {
            return CreatePresenterHelper.create<FileSelectView, FileSelectViewModel, FileSelectPresenter>(out v);
        }

        public override LauncherType getType()
        {
            return LauncherType.FileSelect;
        }

        #region Private Method
        private FileSelectPresenter(FileSelectView v, FileSelectViewModel vm) : base(v, vm) { }

        /// <summary>
        /// The file test comes first, so a path that exists as a file is never reported as a
        /// directory. A path that exists as neither, including an empty one, yields None.
        /// </summary>
        private FileSystemType getFileSystemType(string path)
        {
            if (File.Exists(path)) return FileSystemType.File;
            if (Directory.Exists(path)) return FileSystemType.Directory;
            return FileSystemType.None;
        }

        private void setupCommandObject()
        {
            ViewModel.FileSelectCommand = new DelegateCommand()
            {
                ExecuteHandler = p =>
                {
                    System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
                    ofd.Title = (string)Application.Current.FindResource("select_file1");
                    ofd.Filter = "pdf " + (string)Application.Current.FindResource("file") + "|*.pdf|TIFFファイル|*.tiff;*.tif";
                    ofd.RestoreDirectory = true;

                    // A cancelled dialog yields an empty string, which is still written to the
                    // chosen box and so clears its path.
                    var selectPath = ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK ? ofd.FileName : "";
                    ofd.Dispose();

                    var id = p as string;
                    TextBox textBox = null;
                    // The command parameter names the target box: a match with AfterControlID
                    // selects the after box, and any other value selects the before box.
                    if (id.Equals(ViewModel.AfterControlID))
                    {
                        View.AfterTextBox.Path = selectPath;
                        textBox = View.AfterTextBox.TextBlock;
                    }
                    else
                    {
                        View.BeforTextBox.Path = selectPath;
                        textBox = View.BeforTextBox.TextBlock;
                    }

                    // Moving the caret to the end and scrolling to that character's right edge
                    // keeps the file name at the end of a long path in view.
                    textBox.CaretIndex = textBox.Text.Length;

                    var rect = textBox.GetRectFromCharacterIndex(textBox.CaretIndex);
                    textBox.ScrollToHorizontalOffset(rect.Right);
                }
            };

            ViewModel.FolderSelectCommand = new DelegateCommand()
            {
                ExecuteHandler = p =>
                {
                    System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
                    fbd.Description = (string)Application.Current.FindResource("select");
                    fbd.RootFolder = Environment.SpecialFolder.MyComputer;

                    // Unlike the file command, a cancelled folder dialog returns without touching
                    // either text. The chosen folder also goes through the view model rather than
                    // the text box.
                    if (System.Windows.Forms.DialogResult.OK != fbd.ShowDialog()) return;

                    var id = p as string;
                    if (id.Equals(ViewModel.AfterControlID))
                        ViewModel.AfterText = fbd.SelectedPath;
                    else
                        ViewModel.BeforeText = fbd.SelectedPath;
                }
            };

            ViewModel.RunOKCommand = new DelegateCommand()
            {
                ExecuteHandler = p =>
                {
                    // Paths are read from the view boxes and copied back into the view model, so
                    // both agree before validation.
                    var before = View.BeforTextBox.Path;
                    var after = View.AfterTextBox.Path;

                    ViewModel.BeforeText = before;
                    ViewModel.AfterText = after;

                    // Each check shows one message and stops. The order is empty, then existence,
                    // then extension (two folders skip it for the folder check below), then same
                    // path, then page size.
                    if (Util.StringEx.empty(before))
                    {
                        ConfirmPresenter.runConfirm((string)Application.Current.FindResource("specify_before_file"),
                                                    (string)Application.Current.FindResource("confirm"),
                                                    ConfirmType.OKOnly, true);
                        return;
                    }

                    if (Util.StringEx.empty(after))
                    {
                        ConfirmPresenter.runConfirm((string)Application.Current.FindResource("specify_after_file"),
                                                    (string)Application.Current.FindResource("confirm"),
                                                    ConfirmType.OKOnly, true);
                        return;
                    }

                    if (FileSystemType.None == getFileSystemType(before))
                    {
                        ConfirmPresenter.runConfirm((string)Application.Current.FindResource("exit_before_file"),
                                                    (string)Application.Current.FindResource("confirm"),
                                                    ConfirmType.OKOnly, true);
                        return;
                    }

                    if (FileSystemType.None == getFileSystemType(after))
                    {
                        ConfirmPresenter.runConfirm((string)Application.Current.FindResource("exit_after_file"),
                                                    (string)Application.Current.FindResource("confirm"),
                                                    ConfirmType.OKOnly, true);
                        return;
                    }

                    // Unless both paths are folders, both must pass checkFile; for example, a .pdf
                    // paired with a plain folder, or a .docx with a .pdf, stops here.
                    if (!(Directory.Exists(before) && Directory.Exists(after)) && (!checkFile(before) || !checkFile(after)))
                    {
                        ConfirmPresenter.runConfirm((string)Application.Current.FindResource("not_pdffile"),
                                                    (string)Application.Current.FindResource("confirm"),
                                                    ConfirmType.OKOnly, true);
                        return;
                    }

                    // Letter case is ignored, as in Windows paths; a path written in another form
                    // still counts as different. A true dialog result stops the run.
                    if (string.Equals(before, after, StringComparison.OrdinalIgnoreCase))
                    {
                        var result = ConfirmPresenter.runConfirm((string)Application.Current.FindResource("samefile"),
                                                                 (string)Application.Current.FindResource("confirm"),
                                                                 ConfirmType.YesNo, true);

                        if (result) return;
                    }

                    // Page sizes are checked only when both extensions are exactly lowercase .pdf;
                    // .PDF or TIFF pairs and folders go straight on.
                    if (Path.GetExtension(before) == ".pdf" && Path.GetExtension(after) == ".pdf")
                    {
                        /* Size */
                        List<Model.SizeEx> listPreSize = Model.PDFConvert.iTextPDFConverter.getPageSizes(before);
                        List<Model.SizeEx> listPostSize = Model.PDFConvert.iTextPDFConverter.getPageSizes(after);

                        if (Model.PDFConvert.iTextPDFConverter.checkLargerThanA1(listPreSize, -1) ||
                        Model.PDFConvert.iTextPDFConverter.checkLargerThanA1(listPostSize, -1))
                        {
                            var result = ConfirmPresenter.runConfirm("サイズが大きすぎるページがあります。\n最適化のため縮小されますがよろしいですか？",
                                                                     "確認",
                                                                     ConfirmType.OKCancel, true);
                            // The oversize prompt uses OKCancel, and a true result from it ends
                            // the run before the tuple is built.
                            if (result) return;
                        }
                    }

                    var tuple = new Model.Data.PDFPathTuple(before, after, "");

                    /* Directory */
                    if (!checkFile(before) || !checkFile(after))
                    {
                        string message = (string)Application.Current.FindResource("no_exit_pdffile");

                        // The message appears only for a folder without a .pdf file, and the run
                        // stops only if runConfirm then returns true; the after folder is checked
                        // the same way.
                        if (!checkDirectory(before) && ConfirmPresenter.runConfirm(message,
                            (string)Application.Current.FindResource("confirm"),
                            ConfirmType.OKOnly, true)) return;


                        if (!checkDirectory(after) && ConfirmPresenter.runConfirm(message,
                            (string)Application.Current.FindResource("confirm"),
                            ConfirmType.OKOnly, true)) return;
                    }

                    // The texts are cleared after the tuple is handed on, so the view model no
                    // longer holds the paths.
                    ContinueFunc(tuple);
                    ClearText();
                }
            };

            ViewModel.RunCancelCommand = new DelegateCommand()
            {
                ExecuteHandler = p =>
                {
                    // Cancel hands on no data and clears the texts the same way as a successful
                    // run.
                    BackFunc(null);
                    ClearText();
                }
            };
        }

        private void ClearText()
        {
            ViewModel.BeforeText = null;
            ViewModel.AfterText = null;
        }

        /// <summary>
        /// Compares the extension exactly as returned, with its dot. 'scan.tif' gives '.tif' and
        /// passes, while 'scan.TIF' or 'scan.Pdf' fails, as does a folder name without an
        /// extension.
        /// </summary>
        private bool checkFile(string path)
        {
            if (Path.GetExtension(path) == ".pdf" || Path.GetExtension(path) == ".PDF" ||
                Path.GetExtension(path) == ".tiff" || Path.GetExtension(path) == ".tif")
                return true;

            return false;
        }

        private bool checkDirectory(string path)
        {
            // Lists only the folder's top level; the first .pdf match returns true, and an empty
            // list falls through to false.
            foreach (String filePath in Directory.GetFiles(path, "*.pdf"))
                if (filePath != "") return true;

            return false;
        }
        #endregion
        public Action ClosedAction { get; set; }
    }
}
