/*
 * Small value types shared across the model: integer, float and double sizes and rectangles,
 * points, colors, and a settings block laid out for marshalling. ImageBridge carries a GDI bitmap
 * handle with its size, and its helper turns that handle into a frozen WPF image or a PNG file,
 * deleting the handle as it does so. DoubleRect maps its corners from one WPF element's
 * coordinates into another's.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;
using SydeNex;
using System.IO;
using System.Windows.Media.Imaging;

namespace Prinovex.Model
{
    public struct MSize
    {
        public int Width { get; set; }
        public int Height { get; set; }

        public MSize(int w = 0, int h = 0)
        {
            Width = w;
            Height = h;
        }

        /// <summary>
        /// Struct assignment already copies both fields; this returns an equal, separate value.
        /// </summary>
        public MSize clone()
        {
            return new MSize()
            {
                Width = Width,
                Height = Height,
            };
        }
    }

    public struct PointD
    {
        public double X { get; set; }

        public double Y { get; set; }
    }

    public struct FSize
    {
        public float Width
        {
            get;
            set;
        }
        public float Height
        {
            get;
            set;
        }
    }

    public struct SizeEx
    {
        public int Width { get; set; }
        public int Height { get; set; }

        public ROTATE.TYPE RotateType { get; set; }

        /// <summary>
        /// All arguments are optional, so Create() gives a 0 by 0 size with rotation CLOCK_WISE_0.
        /// </summary>
        public static SizeEx Create(int w = 0, int h = 0, ROTATE.TYPE rotateType = ROTATE.TYPE.CLOCK_WISE_0)
        {
            return new SizeEx()
            {
                Width = w,
                Height = h,
                RotateType = rotateType,
            };
        }
    }

    public struct Translate
    {
        public int X { get; set; }
        public int Y { get; set; }
    }

    //abgrで構成されるイメージ
    public struct ImageBridge
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public IntPtr HBitmap { get; set; }
    }

    //ImageBridge拡張
    public static class ImageBridgeHelper
    {
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// Deletes the GDI bitmap only when the handle is non-zero. The bridge arrives by value, so
        /// the caller's variable keeps its handle and must not be used again afterwards.
        /// </summary>
        public static void dispose(this ImageBridge bride)
        {
            if (bride.HBitmap != IntPtr.Zero)
            {
                DeleteObject(bride.HBitmap);
            }
            bride.HBitmap = IntPtr.Zero;
        }

        /// <summary>
        /// A bridge is usable only with a positive width, a positive height and a non-zero handle;
        /// source returns null and saveToPng returns false otherwise.
        /// </summary>
        public static bool valid(this ImageBridge bride)
        {
            return bride.Width > 0 && bride.Height > 0 && bride.HBitmap != IntPtr.Zero;
        }

        /// <summary>
        /// Writes one PNG frame, creating or overwriting output_path. Getting the source deletes
        /// the GDI bitmap, so a bridge can be saved or shown once, not both. Errors go to the trace
        /// output and return false.
        /// </summary>
        public static bool saveToPng(this ImageBridge bride, string output_path)
        {
            var source = bride.source();
            if(source == null)
            {
                System.Diagnostics.Trace.WriteLine("source is null");
                return false;
            }

            try
            {
                using (var stream = new FileStream(output_path, FileMode.Create, FileAccess.Write))
                {
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(source as BitmapSource));
                    encoder.Save(stream);
                }

                return true;
            }
            catch(Exception e)
            {
                System.Diagnostics.Trace.WriteLine("ImageBridgeの保存に失敗しました: " + e.Message);
                return false;
            }
        }

        public static ImageSource source(this ImageBridge bride)
        {
            if(!bride.valid())
            {
                return null;
            }

            var bitmap = bride.HBitmap;
            try
            {
                // Copies the bitmap's pixels into a WPF BitmapSource; freezing it lets other
                // threads use the result.
                var source = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(bitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                source.Freeze();
                return source;
            }
            finally
            {
                // Runs whether or not the copy succeeded, so a valid bridge's handle is released
                // here every time.
                bride.dispose();
            }
        }
    }

    
    public struct MRect
    {
        public int x0 { get; set; }
        public int y0 { get; set; }
        public int x1 { get; set; }
        public int y1 { get; set; }
    }

    public struct RGB
    {
        public int r { get; set; }
        public int g { get; set; }
        public int b { get; set; }
    }

    /// <summary>
    /// Bools are marshalled as one byte each and Cover_level as four bytes, and fields keep
    /// declaration order, so reordering or retyping a field changes the native layout.
    /// </summary>
    public struct DiffInfo
    {
        [MarshalAs(UnmanagedType.U1)]
        public bool Use_bulur;
        [MarshalAs(UnmanagedType.U1)]
        public bool Details_diff;
        [MarshalAs(UnmanagedType.U1)]
        public bool Full_cover;

        [MarshalAs(UnmanagedType.U4)]
        public int Cover_level;
        public MSize Karnel_size;
        [MarshalAs(UnmanagedType.R4)]
        public float option_threshold;

        public DiffInfo clone()
        {
            return new DiffInfo()
            {
                Use_bulur = Use_bulur,
                Details_diff = Details_diff,
                Full_cover = Full_cover,
                Cover_level = Cover_level,
                //ここだけ構造体なので値渡し
                Karnel_size = Karnel_size.clone(),
                option_threshold = option_threshold,
            };
        }
    }

    public struct DoubleRect
    {
        public double Top { get; set; }
        public double Left { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        /// <summary>
        /// Moves the rectangle without resizing it: Left 10, Top 5 shifted by (3, -2) becomes Left
        /// 13, Top 3.
        /// </summary>
        public void Transform(double x, double y)
        {
            Left += x;
            Top += y;
        }

        /// <summary>
        /// Returns the corners top-left, top-right, bottom-right and bottom-left, each mapped from
        /// children's coordinates into parent's, so the polygon still covers the rectangle when the
        /// child is offset or transformed.
        /// </summary>
        public PointCollection ToPointCollection(UIElement children, UIElement parent)
        {
            PointCollection collections = new PointCollection();

            Point point = new Point();
            point.X = Left;
            point.Y = Top;
            point = children.TranslatePoint(point, parent);
            collections.Add(point);


            point.X = Left + Width;
            point.Y = Top;
            point = children.TranslatePoint(point, parent);
            collections.Add(point);


            point.X = Left + Width;
            point.Y = Top + Height;
            point = children.TranslatePoint(point, parent);
            collections.Add(point);

            point.X = Left;
            point.Y = Top + Height;
            point = children.TranslatePoint(point, parent);
            collections.Add(point);

            return collections;
        }
    }

    public class EditManager
    {

        public int PageNumber { get; set; }
        public string Path { get; set; }

    }

}
