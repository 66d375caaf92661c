/*
 * Data contract for a PDF comparison result: the prev and post documents, per-page shift, original
 * page size, scale and rotation lists, and the diff directory. The page count is stored as a
 * string member and exposed through an integer property that parses it on read and formats it on
 * write. Inside this namespace Size means the struct declared below, not System.Drawing.Size,
 * because the namespace's own types are found before imported ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;

namespace Prinovex.Model.Converter
{
    [DataContract]
    public class OldPDFDiffData
    {
        [DataMember(Name = "prev")]
        public Prinovex.Model.Data.PDFData Prev { get; set; }

        [DataMember(Name = "post")]
        public Prinovex.Model.Data.PDFData Post { get; set; }

        [DataMember(Name = "shift")]
        public List<PDFShift> DiffShift { get; set; }

        [DataMember(Name = "original_page_size")]
        public List<Size> OriginalPageSize { get; set; }

        [DataMember(Name = "scale")]
        public List<Size> DiffScale { get; set; }

        [DataMember(Name = "angle")]
        public List<float> DiffRotateAngle { get; set; }

        [DataMember(Name = "last_index")]
        public int LastIndex { get; set; }

        [DataMember(Name = "diffdir")]
        public String DiffDirPath { get; set; }

        /// <summary>
        /// Serialized form of DiffPageCount; being private does not keep it out of the contract.
        /// </summary>
        [DataMember(Name = "diffcount")]
        private string DiffPageCountStr { get; set; }

        [IgnoreDataMember]
        public int DiffPageCount
        {
            get
            {
                try
                {
                    // A null or non-numeric string makes int.Parse throw, so the count reads as 0
                    // after logging.
                    return int.Parse(DiffPageCountStr);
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
                    DiffPageCountStr = string.Format("{0}", value);
                }
                catch (Exception e)
                {
                    SydeNex.Log.write(e);
                }
            }
        }

    }



    public struct Size{
        public uint Width { get; set; }
        public uint Height { get; set; }
        public uint Rotation { get; set; }
    }

    [DataContract]
    public class PDFShift
    {
        [DataMember(Name = "x")]
        public int x { get; set; }
        [DataMember(Name = "y")]
        public int y { get; set; }
    }
}
