/*
 * Disposable contract for asynchronously loading a file's images and thumbnails of a requested
 * size.
 */
using System;
using System.Threading.Tasks;

namespace Prinovex.Model.FileConverter
{
    public interface IFileConverter : IDisposable
    {
        Task loadImagesAsync();

        Task loadThumbnailsAsync(MSize size);
    }
}
