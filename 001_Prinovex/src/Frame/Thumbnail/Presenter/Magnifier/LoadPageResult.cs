/*
 * Three outcomes a page load reports; each member's comment gives its meaning.
 */
namespace Prinovex.Frame.Thumbnail.Presenter.Magnifier
{
    public enum LoadPageResult
    {
        CantOpen, // 不正なファイル
        Blank,    // 存在しないパス
        OK        // 正常に動作した
    }
}
