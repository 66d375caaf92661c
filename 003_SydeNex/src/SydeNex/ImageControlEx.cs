/*
 * Loads image files into WPF ImageSource objects, fully decoded and frozen. It returns null rather
 * than throwing when the file is missing or unreadable; update and the async form both build on
 * getImageSource.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Prinovex.StreamEx;
using System.IO;

namespace SydeNex
{
    public static class ImageControlEx
    {
        /// <summary>
        /// Leaves the existing Source untouched when loading fails.
        /// </summary>
        public static bool update(this Image image, string fpath)
        {
            var result = getImageSource(fpath);
            if(result == null) {
                return false;
            }
            image.Source = result;
            return true;
        }

        public static ImageSource getImageSource(string fpath)
        {
            try {
                if(!System.IO.File.Exists(fpath)) {
                    return null;
                }

                using(FileStream fileStream = System.IO.File.OpenRead(fpath))
                using(var wrappingStream = new WrappingStream(fileStream)) {
                    var bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.CreateOptions = BitmapCreateOptions.None;
                    // OnLoad decodes all pixels during EndInit, so the file can be closed when the
                    // using blocks end.
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.StreamSource = wrappingStream;
                    bmp.EndInit();
                    // Freezing makes the bitmap read-only and usable from other threads, which the
                    // async form needs since it loads on a thread-pool thread.
                    bmp.Freeze();
                    return bmp;
                }
            } catch(Exception) {
                return null;
            }
        }

        public async static Task<ImageSource> getImageSourceAsync(string fpath)
        {
            return await Task.Run(() => {
                return getImageSource(fpath);
            });
        }
    }
}
