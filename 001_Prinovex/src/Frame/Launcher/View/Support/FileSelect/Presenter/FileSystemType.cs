/*
 * Kinds of file system entry: none, file or directory, numbered from zero.
 */
namespace Prinovex.Frame.Launcher.View.Support.FileSelect.Presenter {
    /// <summary>
    /// ファイルシステムの種類。
    /// </summary>
    public enum FileSystemType: int {
        None = 0
      , File
      , Directory
    };
}
