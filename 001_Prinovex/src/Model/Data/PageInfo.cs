/*
 * Per-page comparison state under a data contract: PrevSizes in three variants, output size,
 * rectangles, transforms, diff status and editing flags. TransformIndex picks the variant: Basic
 * for the normal case, Auto for automatic scaling and Edit for mask editing. PrevSize reads the
 * Edit slot when IsCutEdited, else Auto when IsAutoScaled, else Basic, while Transform and
 * setTransform use only the Auto or Basic slot by IsAutoScaled. The constructor sizes the arrays,
 * PrevSizeRenewSize snapshots the current size into the Edit slot, and generatePDFOutputData names
 * the page's image file from Index, diff status and stamp status.
 */
using iTextSharp.text;
using Prinovex.Model.Manager;
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;

namespace Prinovex.Model.Data
{
    /// <summary>
    /// TransformIndex から、該当する数値を取り出すメソッドを提供する
    /// </summary>
    public static class TransformIndexEx
    {
        /// <summary>
        /// Casts the uint enum to int for array indexing, e.g. Edit gives 2.
        /// </summary>
        public static int value(this PageInfo.TransformIndex ti)
        {
            return (int)ti;
        }
    }

    [DataContract]
    public class PageInfo
    {
        /// <summary>
        /// トランスフォームを格納するインデックス
        /// </summary>
        public enum TransformIndex : uint
        {
            /// <summary>
            /// 基本トランスフォームを格納するインデックス
            /// </summary>
            Basic = 0,

            /// <summary>
            ///  自動拡大縮小時のトランスフォームを格納するインデックス
            /// </summary>
            Auto = 1,

            /// <summary>
            /// マスク編集時のトランスフォームを格納するインデックス
            /// </summary>
            Edit = 2
        }

        [DataMember(Name = "index")]
        public int Index {
            get; private set;
        } = -1;

        [DataMember(Name = "prev_auto")]
        public Model.MSize PrevAuto
        {
            get; set;
        } = new Model.MSize { Width = 0, Height = 0 };

        [DataMember(Name = "prev_size")]
        public Model.MSize[] PrevSizes
        {
            get; private set;
        }

        [IgnoreDataMember]
        public Model.MSize PrevSize
        {
            get
            {
                int index = TransformIndex.Basic.value();

                // Edit wins over Auto: with both IsCutEdited and IsAutoScaled true the index is 2.
                if (this.IsCutEdited == true)
                {
                    index = TransformIndex.Edit.value();
                }
                else if (this.IsAutoScaled == true)
                {
                    index = TransformIndex.Auto.value();
                }

                return PrevSizes[index];
            }
        }

        [IgnoreDataMember]
        public iTextSharp.text.Rectangle OutputSize
        {
            get;
            set;
        }

        [DataMember(Name = "output_size")]
        private Model.FSize OutputSizeInner
        {
            // Reads OutputSize.Width and Height, so OutputSize must be set before this member is
            // serialized.
            get
            {
                return new FSize
                {
                    Width = OutputSize.Width,
                    Height = OutputSize.Height
                };
            }
            set
            {
                // Rebuilds the iTextSharp rectangle from the stored width and height, since the
                // Rectangle itself is not serialized.
                OutputSize = new Rectangle(value.Width, value.Height);
            }
        }

        [DataMember(Name = "rects")]
        public Model.MRect[] Rects
        {
            get; set;
        }

        [DataMember(Name = "transforms")]
        public Model.TransformInfo[] Transforms
        {
            get; private set;
        }

        [DataMember(Name = "diff_size")]
        public Model.MSize DiffSize { get; set; } = new Model.MSize { Width = 0, Height = 0 };

        [DataMember(Name = "auto_scaled")]
        public bool IsAutoScaled
        {
            get; set;
        }

        [DataMember(Name = "linear_scaled")]
        public bool IsLinearScaled
        {
            get; set;
        }

        [DataMember(Name = "blur_used")]
        public bool IsBlurUsed
        {
            get; set;
        }

        [DataMember(Name = "cover_used")]
        public bool IsCoverUsed
        {
            get; set;
        }

        [DataMember(Name = "cut_edited")]
        public bool IsCutEdited
        {
            get; set;
        }

        [DataMember(Name = "cover_level")]
        public int CoverLevel
        {
            get; set;
        }

        [DataMember(Name = "diff_status")]
        public DiffStatus DiffStatus
        {
            // New pages start as PostOnly, so HasDiff is false until DiffStatus is set to
            // DiffExists.
            get; set;
        } = DiffStatus.PostOnly;

        /// <summary>
        /// 抽出ルールの設定値（オプション）
        /// </summary>
        [DataMember(Name = "option_threshold", IsRequired = false)]
        public float OptionThreshold
        {
            get; set;
        } = 80.0f;

        [IgnoreDataMember]
        public TransformInfo Transform
        {
            get
            {
                // Only the Basic or Auto slot is read here; Transforms has no Edit slot.
                if (IsAutoScaled == false)
                {
                    return Transforms[TransformIndex.Basic.value()];
                }
                else
                {
                    return Transforms[TransformIndex.Auto.value()];
                }
            }
        }

        [IgnoreDataMember]
        public bool HasDiff
        {
            get { return DiffStatus == DiffStatus.DiffExists; }
        }

        public PDFOutputData generatePDFOutputData(string dir_path, StampStatus stamp_status)
        {
            var postfix = "";
            // The "s" suffix is added only when a stamp is applied and the page has no diff: Index
            // 3 gives "3s.png", otherwise "3.png".
            if (stamp_status != StampStatus.Nothing)
            {
                if (!HasDiff)
                {
                    postfix = "s";
                }
            }
            var filename = string.Format("{0}{1}.png", Index, postfix);
            // The image path is ConfigDir, then dir_path, then the file name, joined with
            // Path.Combine.
            return new PDFOutputData
            {
                OutputSize = OutputSize,
                PagePath = Path.Combine(Core.Config.ConfigPath.ConfigDir, dir_path, filename)
            };
        }

        public PageInfo(int index, Model.MSize prev_size)
        {
            // Transforms holds two entries (Basic, Auto) and PrevSizes three (Basic, Auto, Edit);
            // each PrevSizes slot is filled from its own prev_size.clone() call.
            Transforms = new TransformInfo[2];
            Transforms[TransformIndex.Basic.value()] = new TransformInfo();
            Transforms[TransformIndex.Auto.value()] = new TransformInfo();

            PrevSizes = new Model.MSize[3];
            PrevSizes[TransformIndex.Basic.value()] = prev_size.clone();
            PrevSizes[TransformIndex.Auto.value()] = prev_size.clone();
            PrevSizes[TransformIndex.Edit.value()] = prev_size.clone();

            this.Index = index;
        }

        public void PrevSizeRenewSize()
        {
            // Builds a fresh array that keeps the Basic and Auto entries, then replaces the whole
            // PrevSizes array at the end.
            Model.MSize[] prev_sizes = new Model.MSize[3];
            prev_sizes[TransformIndex.Basic.value()] = PrevSizes[TransformIndex.Basic.value()];
            prev_sizes[TransformIndex.Auto.value()] = PrevSizes[TransformIndex.Auto.value()];
            
            try
            {
                Trace.WriteLine(string.Format("PrevSizeRenewSize: {0} - {1}", PrevSize.Width, PrevSize.Height));
                // The Edit slot takes the size PrevSize currently resolves to, read from the old
                // array; with IsCutEdited false and IsAutoScaled true it takes the Auto entry.
                prev_sizes[TransformIndex.Edit.value()] = PrevSize;
            }
            catch (Exception ex)
            {
                // If reading PrevSize throws, the exception is only traced and the Edit slot stays
                // null.
                Trace.WriteLine("Exception: " + ex.Message);
            }
            

            PrevSizes = prev_sizes;
        }
    }

    /// <summary>
    /// setTransform 拡張メソッドを提供
    /// </summary>
    public static class PageInfoExt
    {
        /// <summary>
        /// Transforms 配列の該当する要素を設定する
        /// </summary>
        /// <param name="trans"></param>
        public static void setTransform(this PageInfo info, TransformInfo trans)
        {
            // Writes the same slot the Transform getter reads, chosen by IsAutoScaled; IsCutEdited
            // is not considered.
            if (info.IsAutoScaled == true)
            {
                info.Transforms[PageInfo.TransformIndex.Auto.value()] = trans;
            }
            else
            {
                info.Transforms[PageInfo.TransformIndex.Basic.value()] = trans;
            }
        }
    }
}
