/*
 * Writes a PNG copy of an image scaled so its longer side equals size, keeping the proportions
 * given by the height and width arguments.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using Prinovex.Model;

namespace SydeNex
{
    public static class ImageHelper
    {
        public static bool resizeImage(string original_path, string resize_path, int height, int width, int size)
        {
            return runResizeImage(original_path, resize_path, height, width, size);
        }

        /// <summary>
        /// height and width must be nonzero: the division runs outside the try, so a zero throws
        /// DivideByZeroException to the caller. Example: height 600, width 800 and size 200 give
        /// 200 by 150; height 800 and width 600 give 150 by 200.
        /// </summary>
        private static bool runResizeImage(string original_path, string resize_path, int height, int width, int size)
        {
            if(!System.IO.File.Exists(original_path)) {
                return false;
            }

            var w = size;
            var h = (size * height) / width;
            if(height > width) {
                w = (size * width) / height;
                h = size;
            } else if(height == width) {
                w = size;
                h = size;
            }
            var fmt = PixelFormat.Format32bppArgb;

            try {
                using(Image imgOrg = Image.FromFile(original_path)) {
                    using(Bitmap bmp = new Bitmap(w, h, fmt)) {
                        using(Graphics g = Graphics.FromImage(bmp)) {
                            g.DrawImage(imgOrg, new Rectangle(0, 0, w, h));
                            // Always PNG, whatever resize_path's extension; the 32-bit ARGB bitmap
                            // keeps transparency.
                            bmp.Save(resize_path, ImageFormat.Png);
                        }
                    }

                }
            } catch(Exception e) {
                Log.write(e);
                return false;
            }
            return true;
        }
    }
}
