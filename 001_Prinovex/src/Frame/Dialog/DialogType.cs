/*
 * Names the kinds of dialog the application opens, from file selection and thumbnails to settings,
 * authentication, errors, scaling and page layout. Members carry no explicit values, so each takes
 * its position from zero: Confirm is 3.
 */
using System;

namespace Prinovex.Frame.Dialog {
    public enum DialogType {
        Fileselect,                     // 01.ファイル選択
        Thumbnail,                      // 02.OK／NG一覧
        Progress,                       // 03.進捗状況詳細
        Confirm,                        // 04.保存確認 (☆)
        Setting,                        // 05.設定
        ProxySetting,                   // 05.プロキシ設定ダイアログ
        Version,                        // 07.バージョン確認,
        Auth,                           // 08.認証ダイアログ
        SystemInfo,                     // 09.情報表示
        ErrorMessage,                   // 10.エラーメッセージ
        ScalingSetting,                 // 11.スケーリング設定
        PageSelect,                     // 12.ページ選択レイアウトダイアログ
        ProxyAuthSetting,               // 13.プロキシ認証ダイアログ
    }
}
