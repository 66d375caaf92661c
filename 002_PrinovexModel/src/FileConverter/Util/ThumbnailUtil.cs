/*
 * Computes a thumbnail size that keeps the original aspect ratio and is never larger than the
 * original image.
 */
using System;
using SydeNex;

namespace Prinovex.Model.FileConverter.Util
{
    public static class ThumbnailUtil
    {
        // 必要なサイズとオリジナルのサイズから、サムネイルサイズを計算して、返します
        // 必要なサイズが大きい場合、オリジナルのサイズを返します
        public static MSize calcThumbnailSize(MSize required_size, MSize org_size)
        {
            // サイズチェック
            if (org_size.Width == 0 || org_size.Height == 0)
            {
                throw new ArgumentException("org_size can't width==0 and height==0", "org_size");
            }
            if (required_size.Width == 0 || required_size.Height == 0)
            {
                return org_size;
            }

            MSize ret_size = required_size;
            // どちらが長いか
            if (org_size.Width > org_size.Height)
            {
                // The longer original side takes the requested length and the other side is scaled
                // to match, e.g. original 400x200 with required 100x100 gives 100x50; only that
                // side is fitted, so required 100x10 still gives 100x50.
                ret_size.Height = (int)(((double)org_size.Height / (double)org_size.Width) * ret_size.Width);
            }
            else
            {
                ret_size.Width = (int)(((double)org_size.Width / (double)org_size.Height) * ret_size.Height);
            }
            // A scaled size bigger than the original on either side falls back to the original,
            // e.g. original 80x40 with required 100x100 scales to 100x50, so 80x40 is returned.
            if (ret_size.Width > org_size.Width || ret_size.Height > org_size.Height)
            {
                return org_size;
            }
            return ret_size;
        }
    } // end of class
} // end of namespace
