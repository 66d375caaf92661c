/*
 * Wraps a GDI bitmap handle with its pixel size and converts it to a frozen WPF image or a PNG
 * file. source copies the pixels, then deletes the GDI handle in a finally block. saveToPng goes
 * through source, so it also consumes the handle.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Prinovex.Model
{
    public struct ImageBride
    {
        public Int32 Width { get; set; }
        public Int32 Height { get; set; }
        public IntPtr HBitmap { get; set; }
    }

    public static class ImageBrideHelper
    {
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        static extern bool DeleteObject(IntPtr hObject);

        public static void dispose(this ImageBride bride)
        {
            if (bride.HBitmap!=IntPtr.Zero)
            {
                DeleteObject(bride.HBitmap);
            }
            bride.HBitmap = IntPtr.Zero;
        }

        public static bool valid(this ImageBride bride)
        {
            // A zero or negative size, or a zero handle, counts as invalid, so source returns null
            // and saveToPng returns false.
            return bride.Width > 0 && bride.Height > 0 && bride.HBitmap != IntPtr.Zero;
        }

        public static bool saveToPng(this ImageBride bride,String output_path)
        {
            var source = bride.source();
            if (source==null)
            {
                return false;
            }
            try
            {
                using (var fstream = new System.IO.FileStream(output_path, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    var encoder = new PngBitmapEncoder();
                    // The cast holds, since source returns the BitmapSource built by
                    // CreateBitmapSourceFromHBitmap.
                    encoder.Frames.Add(BitmapFrame.Create(source as BitmapSource));
                    encoder.Save(fstream);
                }
                return true;
            }
            catch (Exception)
            {
                // Any file or encoding error is reported as false instead of thrown.
                return false;
            }
           
        }


        public static ImageSource source(this ImageBride bride) 
        {
            if (!bride.valid())
            {
                return null;
            }

            var hBitmap = bride.HBitmap;
            try
            {
              var  bitmapSource =  Imaging.CreateBitmapSourceFromHBitmap(
                    hBitmap,
                    IntPtr.Zero,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());

                // Freezing makes the copied bitmap read-only and usable from other threads.
                bitmapSource.Freeze();

              return bitmapSource;
            }
            finally
            {
              // Runs on success or exception, so the GDI handle is deleted whether or not the copy
              // worked.
              bride.dispose();
            }
        }


    }

}
