/*
 * Implements IFileConverter from a path and a type string. The constructor and both async loaders
 * have empty bodies, so awaiting a loader completes at once and nothing is loaded, and Dispose
 * likewise does nothing.
 */
using Prinovex.Model.FileConverter.Data;
using SydeNex;
using System;
using System.Threading.Tasks;

namespace Prinovex.Model.FileConverter
{
    public sealed class ImageFileConverter : IFileConverter
    {
        public ImageFileConverter(string path, string type)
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
            // デフォルトの実装では特に何もしない
        }

        #endregion
    }
}
