/*
 * Every read of either property allocates a new blank 100 by 50 bitmap, which the caller must
 * dispose.
 */
using System.Drawing;

namespace Prinovex.Properties
{
    /// <summary>
    /// 画像リソース。スタンプ画像（P_01ts_50: 変更後のみ、P_03ts_50: 変更前のみ）は空白の画像
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap P_01ts_50 => new Bitmap(100, 50);

        internal static Bitmap P_03ts_50 => new Bitmap(100, 50);
    }
}
