/*
 * Holds one comparison between the Prev and Post PDF data: a per-page list of diff results, a diff
 * page count and a folder name that is relative to ConfigPath.ConfigDir, all persisted under
 * DataContract names. Callers append pages with addPageInfo, and getOutputPDFData then turns that
 * list into output records. The path getters build image file names inside the diff folder from a
 * page index. Several path getters and the output step read the global stamp status from
 * UserInfoManager.Instance, so their results follow that setting at call time.
 */
using iTextSharp.text;
using Prinovex.Core.Config;
using Prinovex.Model.Manager;
using SydeNex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;

namespace Prinovex.Model.Data
{
    //======================================================================================
    // PDFの差分データ
    //======================================================================================
    [DataContract]
    public class PDFDiffData
    {
        #region 基本データ
        [DataMember(Name = "prev")]
        public PDFData Prev { private set; get; }
        [DataMember(Name = "post")]
        public PDFData Post { private set; get; }
        // ページ情報
        [DataMember(Name = "pages")]
        public List<PageInfo> PageInfoList { private set; get; }
        [DataMember(Name = "last_index")]
        public int LastIndex { set; get; }
        /// <summary>
        /// 差分表示フォルダ名
        /// </summary>
        [DataMember(Name = "diffdir")]
        public string DiffDirPath { set; get; }
        /// <summary>
        /// Reads true if either side is grayscale. Writing creates any missing side and sets both
        /// sides to the same value, so after a write the getter returns exactly that value.
        /// </summary>
        [DataMember(Name = "grayscale")]
        public bool GrayScale
        {
            get
            {
                return Prev.GrayScale || Post.GrayScale;
            }
            set
            {
                if (Prev == null)
                {
                    Prev = new PDFData();
                }
                if (Post == null)
                {
                    Post = new PDFData();
                }

                Prev.GrayScale = value;
                Post.GrayScale = value;
            }
        }

        #region 差分ページ数
        /// <summary>
        /// The page count is persisted as a string under "diffcount", and DiffPageCount below is
        /// the typed view of it.
        /// </summary>
        [DataMember(Name = "diffcount")]
        private string DiffPageCountStr { set; get; }

        [IgnoreDataMember]
        public int DiffPageCount
        {
            get
            {
                // Parsing fails while the string is null or not numeric, for example before any
                // count has been set. The error is then logged and 0 is returned, which makes
                // every bounds-checked path getter below return null.
                try
                {
                    return int.Parse(DiffPageCountStr);
                }
                catch (Exception error)
                {
                    Log.write(error);
                    return 0;
                }
            }
            set
            {
                try
                {
                    DiffPageCountStr = string.Format("{0}", value);
                }
                catch (Exception error)
                {
                    Log.write(error);
                }
            }
        }
        #endregion
        #endregion

        #region コンストラクタ
        /// <summary>
        /// Ensures that Prev, Post and the page list are non-null for objects built through this
        /// constructor, so GrayScale and the path getters can read them.
        /// </summary>
        public PDFDiffData()
        {
            if (Prev == null)
            {
                Prev = new PDFData();
            }
            if (Post == null)
            {
                Post = new PDFData();
            }
            PageInfoList = new List<PageInfo>();
        }
        #endregion

        #region API
        /// <summary>
        /// ページデータを差分リストに追加して、追加されたデータを返す
        /// </summary>
        /// <param name="index"></param>
        /// <param name="prev_size"></param>
        /// <param name="diff_size"></param>
        /// <returns></returns>
        public PageInfo addPageInfo(int index, MSize prev_size, MSize diff_size, Rectangle paper_size, DiffStatus diff_status, bool is_covered, int cover_level, float option_threshold)
        {
            // Pages are appended in call order. The index is stored on the PageInfo but not
            // checked against the list position, so PageInfoList[i] describes page i only when
            // pages are added in ascending order from 0; getThumbnailPath and getImagePath rely on
            // that position.
            PageInfo page_info = new PageInfo(index, prev_size);
            page_info.DiffSize = diff_size.clone();
            page_info.OutputSize = paper_size;
            page_info.DiffStatus = diff_status;
            page_info.IsCoverUsed = is_covered;
            page_info.CoverLevel = cover_level;
            page_info.OptionThreshold = option_threshold;
            // The page's transform is read, adjusted by scaled_size with the Prev page size, and
            // then written back through setTransform.
            var transform = page_info.Transform;
            transform.scaled_size(prev_size);
            page_info.setTransform(transform);
            PageInfoList.Add(page_info);
            return page_info;
        }

        /// <summary>
        /// PDF出力のために値をまとめる
        /// </summary>
        /// <returns></returns>
        public List<PDFOutputData> getOutputPDFData()
        {
            List<PDFOutputData> output_data = new List<PDFOutputData>();
            // Produces one output record per page, in list order. Each record receives the
            // relative diff folder and the stamp status current at call time.
            foreach (PageInfo page in PageInfoList)
            {
                output_data.Add(page.generatePDFOutputData(DiffDirPath, UserInfoManager.Instance.StampStatus));
            }
            return output_data;
        }

        /// <summary>
        /// 差分ファイルのパスを取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string getDiffFilePath(int index)
        {
            // Gives a path relative to the config folder; for example, index 3 gives
            // DiffDirPath\3.png.
            return getDiffFilePathInner(index, "{0}.png");
        }

        /// <summary>
        /// 差分ファイルのパスを取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private string getDiffFilePathInner(int index, string format)
        {
            // Valid indices run from 0 to DiffPageCount-1. With DiffPageCount 5, an index of 5 or
            // -1 returns null instead of a path.
            if (index < 0 || DiffPageCount <= index)
            {
                return null;
            }
            return Path.Combine(DiffDirPath, string.Format(format, index));
        }

        /// <summary>
        /// 差分ファイルのパスを取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string getDiffFileFullPath(int index)
        {
            // The absolute counterpart of getDiffFilePath, with ConfigDir prepended and the same
            // range rule.
            return getDiffFileFullPathInner(index, "{0}.png");
        }

        /// <summary>
        /// 差分+スタンプファイルの絶対パス取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public string getDiffStampFileFullPath(int index)
        {
            // Uses an s suffix, so index 3 gives ConfigDir\DiffDirPath\3s.png.
            return getDiffFileFullPathInner(index, "{0}s.png");
        }

        /// <summary>
        /// Adds a leading underscore for the thumbnail form, so index 3 gives _3s.png; out-of-range
        /// indices return null.
        /// </summary>
        public string getDiffStampThumbnailFullFilePath(int index)
        {
            return getDiffFileFullPathInner(index, "_{0}s.png");
        }

        /// <summary>
        /// 差分フォルダのフルパスを返却
        /// </summary>
        /// <returns></returns>
        public string getDiffDirFullPath()
        {
            return Path.Combine(Core.Config.ConfigPath.ConfigDir, DiffDirPath);
        }

        /// <summary>
        /// 差分ファイルのフルパスを取得
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private string getDiffFileFullPathInner(int index, string format)
        {
            if (index < 0 || DiffPageCount <= index)
            {
                return null;
            }
            return Path.Combine(Core.Config.ConfigPath.ConfigDir, DiffDirPath, string.Format(format, index));
        }
        
        /// <summary>
        /// 差分サムネイルのパスを取得 no_add
        /// </summary>
        /// <param name="index">ページ</param>
        /// <returns></returns>
        public string getThumbnailPath(int index)
        {
            try
            {
                string file_path_part = "";
                // The s suffix is used only when stamping is on and the page has no diff; for
                // example, index 2 gives _2s.png in that case and _2.png otherwise. Here the index
                // limit comes from PageInfoList, not from DiffPageCount: an out-of-range index
                // throws inside the try and yields null.
                if (UserInfoManager.Instance.StampStatus != StampStatus.None && !PageInfoList[index].HasDiff)
                {
                    file_path_part = "s";
                }
                return Path.Combine(Core.Config.ConfigPath.ConfigDir, DiffDirPath, string.Format("_{0}{1}.png", index, file_path_part));
            }
            catch (Exception error)
            {
                Log.write(error);
                return null;
            }
        }

        /// <summary>
        /// 画像のパスを取得
        /// </summary>
        /// <param name="index"></param>
        /// <param name="use_diff_dir">差分フォルダ指定</param>
        /// <returns></returns>
        public string getImagePath(int index, bool use_diff_dir)
        {
            try
            {
                string file_path_part = "";
                string parent_dir;
                // Only the parent folder changes between the diff folder and the Prev PDF's own
                // folder. File naming and the stamp suffix rule are the same as for thumbnails,
                // without the underscore.
                if (use_diff_dir)
                {
                    parent_dir = DiffDirPath;
                }
                else
                {
                    parent_dir = Prev.DirPath;
                }

                if (UserInfoManager.Instance.StampStatus != StampStatus.None && !PageInfoList[index].HasDiff)
                {
                    file_path_part = "s";
                }
                return Path.Combine(Core.Config.ConfigPath.ConfigDir, parent_dir, string.Format("{0}{1}.png", index, file_path_part));
            }
            catch (Exception error)
            {
                Log.write(error);
                return null;
            }
        }

        /// <summary>
        /// スタンプ付加前の画像を差分フォルダに保存
        /// </summary>
        /// <param name="index"></param>
        /// <param name="original_path"></param>
        public void CreateBackUpDiffImage(int index, string original_path)
        {
            try
            {
                string copy_file_path = Path.Combine(Core.Config.ConfigPath.ConfigDir, DiffDirPath, string.Format("{0}_bk.png", index));
                // A backup is written only once per index, so later calls keep the first copy
                // made. Copy errors, such as a missing source file, are logged and ignored.
                if (!File.Exists(copy_file_path))
                {
                    File.Copy(original_path, copy_file_path);
                }
            }
            catch(Exception error)
            {
                Log.write(error);
            }
        }

        public string GetBackupDiffImagePath(int index)
        {
            // Builds the same name that CreateBackUpDiffImage writes. There is no existence or
            // range check, so the returned file may not exist.
            return Path.Combine(Core.Config.ConfigPath.ConfigDir, DiffDirPath, string.Format("{0}_bk.png", index));
        }
        #endregion
    }
}
