/*
 * Describes a loaded file: its type (UNKNOWN until set), page count and per-page sizes.
 */
using System.Collections.Generic;

namespace Prinovex.Model.FileConverter.Data
{
    public class FileInfo
    {
        public FileType FileType { get; set; } = FileType.UNKNOWN;

        public int NumOfPages { get; set; }
        public List<MSize> PageSizeList { get; set; }
    }
}
