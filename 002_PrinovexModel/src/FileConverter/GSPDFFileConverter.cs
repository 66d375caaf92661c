/*
 * Implements IFileConverter from a file path. The constructor, both async loaders and Dispose have
 * empty bodies, so awaiting either loader completes at once with nothing loaded or released.
 */
using Prinovex.Model.FileConverter.Data;
using SydeNex;
using System;
using System.Threading.Tasks;

namespace Prinovex.Model.FileConverter
{
    public sealed class GSPDFFileConverter : IFileConverter
    {
        public GSPDFFileConverter(string path)
        {

        }

        #region IFileConverter members
        public async Task loadImagesAsync()
        {
        }

        public async Task loadThumbnailsAsync(MSize size)
        {
        }

        #endregion

        #region IDisposable members
        public void Dispose()
        {
        }
        #endregion
    }
}
