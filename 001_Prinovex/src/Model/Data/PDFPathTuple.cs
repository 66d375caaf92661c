/*
 * Holder of the prev and post PDF paths and an optional diff directory, settable only through the
 * constructor or deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Prinovex.Model.Data
{
    [DataContract]
    public class PDFPathTuple
    {
        [DataMember(Name = "prev")]
        public string PrevPath { get; private set; }

        [DataMember(Name = "post")]
        public string PostPath { get; private set; }

        [DataMember(Name = "diff_dir")]
        public string DiffDir { get; private set; }

        public PDFPathTuple( string prev_path, string post_path, string diff_dir = "" )
        {
            // Null prev or post paths are rejected with ArgumentException; diff_dir defaults to an
            // empty string but may be passed as null.
            this.PrevPath = prev_path ?? throw new System.ArgumentException("prev_path must not set null");
            this.PostPath = post_path ?? throw new System.ArgumentException("post_path must not set null");
            this.DiffDir = diff_dir;
        }
    }
}
