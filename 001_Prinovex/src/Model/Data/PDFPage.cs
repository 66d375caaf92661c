/*
 * Serializable record of one PDF page: its index, page number, and original page size plus an
 * optional resized size. A resized size equal to SizeEx.Create(0, 0, ROTATE.TYPE.NONE) means none
 * is set; while that holds, GetPageSize and SetPageSize act on PageSize, otherwise on the resized
 * size. The index is kept as a string member and parsed by the Index property.
 */
using Prinovex.Model.Thubnail;
using System;
using System.Runtime.Serialization;
using Prinovex.Model.Manager;

namespace Prinovex.Model.Data
{
    [DataContract]
    public class PDFPage
    {
        /// <summary>
        /// Copies index, page number and size from a thumbnail, clears any resized size and takes
        /// its original rotation.
        /// </summary>
        public void set(ThumbnailModel thumb_model)
        {
            this.Index = thumb_model.Index;
            this.PageNo = thumb_model.PageNo;
            this.PageSize = thumb_model.PageSize;
            ResizedPageSize = SizeEx.Create(0, 0, ROTATE.TYPE.NONE);
            PreRotate = thumb_model.OriginalRotateType;
        }

        [IgnoreDataMember]
        public int Index { 
            get 
            {
                try
                {
                    // Falls back to 0 after logging if the stored string is not a number.
                    return int.Parse(IndexStr);
                }
                catch (Exception e)
                {
                    SydeNex.Log.write(e);
                    return 0;
                }
            }

            set
            {
                try
                {
                    this.IndexStr = string.Format("{0}", value);
                }
                catch (Exception e)
                {
                    SydeNex.Log.write(e);
                }
            }
        }

        [DataMember(Name = "index")]
        private string IndexStr { get; set; } = "-1";

        [DataMember(Name = "page_no")]
        public int PageNo { get; set; } = -1;

        [DataMember(Name = "page_size")]
        public SizeEx PageSize { private get; set; }
        /// <summary>
        /// Has no DataMember, so it is not part of the data contract.
        /// </summary>
        public ROTATE.TYPE PreRotate { get; set; }

        [DataMember(Name = "page_resized_size")]
        SizeEx ResizedPageSize { get; set; }
        [IgnoreDataMember]
        public string FileName {
            get
            {
                // The default index string "-1" gives an empty name; index 5 gives "5.png".
                if (this.Index >= 0)
                {
                    return string.Format("{0}.png", this.Index);
                }
                return "";
            }
        }

        public SizeEx GetPageSize()
        {
            if (!ResizedPageSize.Equals(SizeEx.Create(0, 0, ROTATE.TYPE.NONE)))
            {
                System.Diagnostics.Trace.WriteLine("GetPageSize() >> Returned ResizedPageSize");
                return ResizedPageSize;
            }
            return PageSize;
        }

        public void SetPageSize(SizeEx size_ex)
        {
            // Writes to whichever size GetPageSize would return, so a set resized size is replaced
            // and PageSize is kept.
            if (!ResizedPageSize.Equals(SizeEx.Create(0, 0, ROTATE.TYPE.NONE)))
            {
                ResizedPageSize = size_ex;
                return;
            }
            this.PageSize = size_ex;
        }

        public void SetResizedPageSize(int width, int height, ROTATE.TYPE rotate)
        {
            ResizedPageSize = SizeEx.Create(width, height, rotate);
        }

        public void ResetResizedPageSize()
        {
            ResizedPageSize = SizeEx.Create(0, 0, ROTATE.TYPE.NONE);
        }

    }
}
