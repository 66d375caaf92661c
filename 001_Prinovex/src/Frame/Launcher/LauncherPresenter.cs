using System;

namespace Prinovex.Frame.Launcher {
    /// <summary>
    /// ランチャーダイアログタイプ
    /// </summary>
    public enum LauncherType {
        /// <summary>
        /// Values run from 0 in order, so Main is also the value of an unassigned field.
        /// </summary>
        Main,               // メイン画面
        FileSelect,         // ファイル選択ページ
        License,            // 使用許諾
        OfflineError,
        TimeError,
        VersionError,
        LimitedAccessError
    }

    /// <summary>
    /// ランチャープレゼンターインターフェース
    /// </summary>
    public interface ILauncherPresenter  {
        /// <summary>
        /// 続けるボタンイベント処理
        /// </summary>
        Action<object> ContinueFunc { get; set; }

        /// <summary>
        /// 戻るボタンイベント処理
        /// </summary>
        Action<object> BackFunc { get; set; }

        /// <summary>
        /// Tells which launcher screen this presenter drives.
        /// </summary>
        LauncherType getType();
    }
}
