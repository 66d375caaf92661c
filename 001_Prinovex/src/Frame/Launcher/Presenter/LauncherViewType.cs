using System.Windows;

namespace Prinovex.Frame.Launcher.Presenter {
    /// <summary>
    /// ランチャーの表示内容
    /// </summary>
    public enum LauncherViewType: int {
        /// <summary>
        /// Numbering starts at 1, so FileSelect is 2 and License is 3.
        /// </summary>
        Main                   = 1   // メイン
      , FileSelect                   // ファイル選択
      , License                      // ライセンス説明
    };
}
