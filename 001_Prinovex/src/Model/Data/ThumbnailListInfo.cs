/*
 * Data contracts for the thumbnail list: directories and page counts for both documents, display
 * options, and one ThumbnailRowInfo per row pairing a prev page index with a post page index,
 * along with their sizes, rotations, check state, blank type and auto-scaling flag.
 */
using Prinovex.Model.Thubnail;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows;
using Prinovex.Model.Manager;

namespace Prinovex.Model.Data
{
    [DataContract]
    public class ThumbnailListInfo
    {
		// コンストラクタ
		public ThumbnailListInfo(){
            // Starts Row empty so callers can add rows without a null check.
            Row = new List<ThumbnailRowInfo>();
        }

        [DataMember(Name = "prev_dir")]
        public string Prev_Dir { get; set; }

        [DataMember(Name = "post_dir")]
        public string Post_Dir { get; set; }

        [DataMember(Name = "diff_dir")]
        public string Diff_Dir { get; set; }

        [DataMember(Name = "row")]
        public List<ThumbnailRowInfo> Row { get; set; }

        [DataMember(Name = "prev_count")]
        public int Prev_Page_Count { get; set; }

        [DataMember(Name = "post_count")]
        public int Post_Page_Count { get; set; }

        [DataMember(Name = "gray_scale")]
        public bool IsGrayScaled { get; set; }

        /// <summary>
        /// The Name string, not the property name, is the serialized key, so changing it changes
        /// the stored field.
        /// </summary>
        [DataMember(Name = "detailse_diff")]
        public bool IsDetailseDiff { get; set; }

    }

    [DataContract]
    public class ThumbnailRowInfo
    {
        /// <summary>
        /// Property names differ from their contract names; only the Name strings define the
        /// serialized keys.
        /// </summary>
        [DataMember(Name = "prev_index")]
        public int PrevIndex { get; set; }
        [DataMember(Name = "post_index")]
        public int PostIndex { get; set; }
        [DataMember(Name = "prev_pagesize")]
        public SizeEx Prev_PageSize { get; set; }
        [DataMember(Name = "post_pagesize")]
        public SizeEx Post_PageSize { get; set; }
        [DataMember(Name = "check_status")]
        public bool Check_Status { get; set; }
        [DataMember(Name = "blank_exist")]
        public BlankType Blank_Exist { get; set; }
        [DataMember(Name = "autoscaling_status")]
        public bool AutoScaling_Status { get; set; }
        [DataMember(Name = "prev_rotate_status")]
        public ROTATE.TYPE Prev_ROTATE { get; set; }
        [DataMember(Name = "post_rotate_status")]
        public ROTATE.TYPE Post_ROTATE { get; set; }
	}
}
