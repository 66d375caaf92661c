/*
 * Holds one compared document's serialized data and resolves absolute image paths under ConfigDir.
 * FixRotate writes a row's pending rotation into both its image files, swaps the stored size for
 * turns other than the half turn, then clears the pending value.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace Prinovex.Model.Data
{
    //======================================================================================
    // 比較する文書1つ分のデータ（ページ画像のフォルダと、差分の行ごとのページ）
    //======================================================================================
    [DataContract]
    public class PDFData
    {
        /// <summary>
        /// 元ファイルのパス
        /// </summary>
        [DataMember(Name = "filename")]
        public string FileName { get; set; }

        /// <summary>
        /// ページ画像のフォルダ名（ConfigDir からの相対）。ページ i の画像は "{i}.png"、サムネイルは "_{i}.png"
        /// </summary>
        [DataMember(Name = "dir")]
        public string DirPath { get; set; }

        [DataMember(Name = "grayscale")]
        public bool GrayScale { get; set; }

        /// <summary>
        /// 差分の行ごとのページ。空白の行は PageNo が -1
        /// </summary>
        [DataMember(Name = "pages")]
        public List<PDFPage> Pages { get; set; } = new List<PDFPage>();

        /// <summary>
        /// 行 index のページ画像の絶対パス
        /// </summary>
        public string getPageFullFilePath(int index)
        {
            return Path.Combine(Core.Config.ConfigPath.ConfigDir, DirPath, Pages[index].FileName);
        }

        /// <summary>
        /// 行 index の相手側にページがないときに置く白紙画像の絶対パス
        /// </summary>
        public string getBlankFullFilePath(int index)
        {
            // The name uses the row index and Pages is not read, so row 3 gives "3_blank.png" even
            // for a row past the end of the list.
            return Path.Combine(Core.Config.ConfigPath.ConfigDir, DirPath, string.Format("{0}_blank.png", index));
        }

        /// <summary>
        /// 行 index の切り抜き編集画像の絶対パス
        /// </summary>
        public string getCutoutEditFullFilePath(int index)
        {
            // DirPath is ignored, so every PDFData instance resolves the same file for a given
            // index.
            return Path.Combine(Core.Config.ConfigPath.ConfigDir, "CutImageFolder", string.Format("{0}.png", index));
        }

        /// <summary>
        /// サムネイル画面で回したページの画像（本体とサムネイル）を回し、ページサイズの縦横を合わせる。回したあとは回転なしに戻す
        /// </summary>
        public void FixRotate(int index)
        {
            var page = Pages[index];
            // A row with a negative Index, or one with no pending rotation, leaves both files and
            // the stored size untouched.
            if (page.Index < 0 || page.PreRotate == ROTATE.TYPE.NO_ROTATE)
            {
                return;
            }

            var dir = Path.Combine(Core.Config.ConfigPath.ConfigDir, DirPath);
            ImageDiffManager.RotateImage(Path.Combine(dir, page.FileName), page.PreRotate);
            ImageDiffManager.RotateImage(Path.Combine(dir, "_" + page.FileName), page.PreRotate);
            // Any turn except the half turn swaps the sides, so a 595 by 842 size becomes 842 by
            // 595 and keeps its RotateType.
            if (page.PreRotate != ROTATE.TYPE.CLOCK_WISE_180)
            {
                var size = page.GetPageSize();
                page.SetPageSize(SizeEx.Create(size.Height, size.Width, size.RotateType));
            }
            // The reset comes after both files are rewritten, so a repeated call does nothing, and
            // if RotateImage throws, the pending rotation stays.
            page.PreRotate = ROTATE.TYPE.NO_ROTATE;
        }
    }
}
