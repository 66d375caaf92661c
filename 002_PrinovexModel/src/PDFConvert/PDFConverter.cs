/*
 * Converts between PDF files and page images with two engines. iTextPDFConverter reads page
 * geometry through PdfReader, snapping each page to a standard A or B sheet turned to match the
 * page's rotation, copies pages into new PDFs, and rebuilds a PDF from page images, optionally
 * stamping them and keeping untouched pages from the existing file. MagickNETPDFConverter
 * rasterizes with Magick.NET: loadPage renders one page into an image the caller passes to
 * savePage2Image and then disposePageObj, getNumOfPages counts pages with a low-resolution read,
 * and saveImages2PDF joins numbered PNG files into one PDF.
 */
using System;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;
using System.IO;

using ImageMagick;
using System.Collections.Generic;
using SydeNex;
using iTextSharp.text.pdf;
using iTextSharp.text;

using System.Drawing;
using System.Drawing.Imaging;
using Rectangle = iTextSharp.text.Rectangle;

namespace Prinovex.Model.PDFConvert
{
    /// <summary>
    /// Instance methods work on the PDF path passed to the constructor; the static methods take
    /// their own path or sizes and need no instance.
    /// </summary>
    public class iTextPDFConverter
    {
        private string _pdf_path;

        public iTextPDFConverter(string pdf_path)
        {
            this._pdf_path = pdf_path;
        }
     
        public static void check(string pdf_path)
        {
            try
            {
                // PDFを開く
                using (PdfReader reader = new PdfReader(pdf_path))
                {
                    string producer = reader.Info["Producer"];
                }
            }
            catch (Exception)
            {

            }
         }
        
        /// <summary>
        /// Returns one SizeEx per page, in page order and in PDF points; iText numbers pages from
        /// 1, hence n + 1. Each media size is snapped by getSize to a standard sheet within 10
        /// points, then oriented as the page is shown after its rotation.
        /// </summary>
        public static List<SizeEx> getPageSizes(string pdf_path)
        {
            List<SizeEx> ret = new List<SizeEx>();

            // PDFを開く
            using (PdfReader reader = new PdfReader(pdf_path))
            {

                // ページ数を取得
                int nPageNum = reader.NumberOfPages;

                for (int n = 0; n < nPageNum; n++)
                {
                    Rectangle raw_size = reader.GetPageSize(n + 1);

                    var sheet = getSize((int)raw_size.Width, (int)raw_size.Height);

                    SizeEx size = SizeEx.Create(0, 0);
                    size.Width = raw_size.Width <= raw_size.Height ? (int)PageSize.A4.Width : (int)PageSize.A4.Height;
                    size.Height = raw_size.Width <= raw_size.Height ? (int)PageSize.A4.Height : (int)PageSize.A4.Width;
                    // The rotation is folded into width and height, so every entry carries
                    // CLOCK_WISE_0.
                    size.RotateType = ROTATE.TYPE.CLOCK_WISE_0;

                    if (sheet != null)
                    {
                        var angle = reader.GetPageRotation(n + 1);
                        // Item2 is true when the media size matched the sheet sideways. Sides are
                        // swapped when a sideways match meets a rotation within 22.5 degrees of 0
                        // or 180, or a direct match meets one near 90 or 270. Example: media
                        // 842x595 at rotation 0 matches A4 (595x842) sideways and becomes 842x595;
                        // media 595x842 at rotation 90 matches directly and also becomes 842x595.
                        if ((sheet.Item2 && ((angle >= 342.5 || angle <= 22.5) || (angle >= 157.5 && angle <= 202.5))) ||
                            (!sheet.Item2 && ((angle >= 67.5 && angle <= 112.5) || (angle >= 247.5 && angle <= 292.5))))
                        {
                            //  回転することになったので、width と heightを入れ替える
                            size.Width = (int)sheet.Item1.Height;
                            size.Height = (int)sheet.Item1.Width;
                        }
                        else
                        {
                            // Otherwise the sheet's portrait dimensions are kept, e.g. media
                            // 842x595 at rotation 90 gives 595x842.
                            size.Width = (int)sheet.Item1.Width;
                            size.Height = (int)sheet.Item1.Height;
                        }
                    }
                    
                    ret.Add(size);
                    
                }
            }
            return ret;
        }


        /// <summary>
        /// Copies each page into its own one-page PDF document, written to a file named after the
        /// 1-based page number with a .png extension in the current working directory. Returns true
        /// once every page is written, and false after logging on the first exception.
        /// </summary>
        public bool savePage2Image(MSize size, string out_fname)
        {
            try
            {
                // PDFを開く
                using (PdfReader reader = new PdfReader(this._pdf_path))
                {
                    // ページ数を取得
                    int pageNum = reader.NumberOfPages;

                    // 選択したページから網羅的に
                    for (int idx = 1; idx <= pageNum; idx++)
                    {
                        Document document = new Document(); // 新規文章
                        using (FileStream fs = new FileStream(string.Format("{0}.png", idx), FileMode.Create))
                        using (PdfWriter writer = PdfWriter.GetInstance(document, fs))
                        {

                            // The document must be open before DirectContent is taken and pages
                            // are added; SetPageSize affects only pages started after it, so it
                            // precedes NewPage to give each copy the page's rotated size.
                            document.Open();
                            PdfContentByte cb = writer.DirectContent;
                            document.SetPageSize(reader.GetPageSizeWithRotation(idx));
                            document.NewPage();

                            // ページをimportしてページ上に当て込む
                            PdfImportedPage importedPage = writer.GetImportedPage(reader, idx);
                            // The identity matrix places the imported page unscaled at the origin,
                            // so the copy keeps the source geometry.
                            cb.AddTemplate(importedPage, 1, 0, 0, 1, 0, 0);
                            // Closing the document finishes the PDF before the writer and the
                            // stream are disposed.
                            document.Close();
                        };
                    }

                }
                return true;

            }
            catch (System.Exception ex)
            {
                Log.write(ex);
                return false;
            }
        }

        /// <summary>
        /// Same one-page copy as above for a single page: page_num is 1-based as in iText, and the
        /// output goes to out_fname.
        /// </summary>
        public bool savePage2Image(MSize size, string out_fname, int page_num)
        {
            try
            {
                // PDFを開く
                using (PdfReader reader = new PdfReader(this._pdf_path))
                {
                    Document document = new Document(); // 新規文章
                    using (FileStream fs = new FileStream(out_fname, FileMode.Create))
                    using (PdfWriter writer = PdfWriter.GetInstance(document, fs))
                    {

                        document.Open();
                        PdfContentByte cb = writer.DirectContent;
                        document.SetPageSize(reader.GetPageSizeWithRotation(page_num));
                        document.NewPage();

                        // ページをimportしてページ上に当て込む
                        PdfImportedPage importedPage = writer.GetImportedPage(reader, page_num);
                        cb.AddTemplate(importedPage, 1, 0, 0, 1, 0, 0);
                        document.Close();

                    }
                }

                return true;

            }
            catch (System.Exception ex)
            {
                Log.write(ex);
                return false;
            }
        }

        /// <summary>
        /// Rebuilds pdf_path with one page per entry of output_pdf_data, in list order. With
        /// update_page at -1 every page is drawn from its image; otherwise the existing file is
        /// read, each index other than update_page (0-based) is copied from source page i + 1, and
        /// only update_page comes from its image, so the existing PDF needs at least as many pages
        /// as the list has entries. Output is written to a temporary file that replaces pdf_path
        /// only after the whole document is finished; any failure is logged and returns false.
        /// </summary>
        public bool saveImages2PDF(string pdf_path, List<Model.PDFOutputData> output_pdf_data, 
                                   System.Drawing.Image stamp_image = null, int update_page = -1)
        {
            var tmp_path = "";
            PdfReader reader = null;

            try
            {
                if(update_page != -1)
                {
                    // The reader stays open for the whole loop because imported pages are read
                    // while the new document is written.
                    reader = new PdfReader(pdf_path);
                }

                Document document = new Document(); // 新規文章
                // A separate _dst file is written because the original can still be read for
                // imported pages while the new PDF is built.
                tmp_path = pdf_path + "_dst";
                using (FileStream fs = new FileStream(tmp_path, FileMode.Create))
                using (PdfWriter writer = PdfWriter.GetInstance(document, fs))
                {
                    document.Open();

                    // 選択したページから加えていく
                    for (int i = 0; i < output_pdf_data.Count; i++)
                    {
                        var data = output_pdf_data[i];

                        Console.WriteLine(i.ToString() + ", " + update_page.ToString() + " < " + output_pdf_data.Count.ToString());

                        if (update_page != -1 && i != update_page && reader != null)
                        { 
                            // 元のpdfのページを復元して文章に当て込んでいく
                            Rectangle size = reader.GetPageSize(i + 1);
                            document.SetPageSize(size);
                            document.NewPage();
                            PdfContentByte cb = writer.DirectContent;
                            // The untouched page is copied at its own media size, unscaled at the
                            // origin.
                            cb.AddTemplate(writer.GetImportedPage(reader, (i + 1)), 0, 0);
                        }
                        else
                        {
                            //  現ページは置き換え
                            Rectangle size = data.OutputSize;
                            // The replaced page takes the entry's OutputSize; the size must be set
                            // before NewPage to apply to this page.
                            document.SetPageSize(size);
                            document.NewPage();

                            iTextSharp.text.Image images;
                            var stamp_path = "";
                            if (stamp_image != null)
                            {
                                stamp_path = data.PagePath + "_stamped";
                                using (Bitmap org = new Bitmap(data.PagePath))
                                using (var graphics = Graphics.FromImage(org))
                                {
                                    // The stamp is drawn one eighth as wide as the page image with
                                    // its aspect ratio kept, flush with the bottom edge and inset
                                    // from the right by a sixth of its own width. Example: a
                                    // 1600x2000 page and a 400x200 stamp give w_n 200 and h_n 100,
                                    // drawn at (1367, 1900).
                                    int w_n = org.Width / 8, 
                                        h_n = (stamp_image.Height * w_n) / stamp_image.Width;
                                    graphics.DrawImage(stamp_image,
                                                       org.Width - w_n - w_n / 6, org.Height - h_n,
                                                       w_n, h_n);
                                    Console.WriteLine(stamp_path);
                                    // The stamped copy goes to its own PNG, so the page image at
                                    // PagePath is left unchanged.
                                    org.Save(stamp_path, ImageFormat.Png);
                                }
                                images = iTextSharp.text.Image.GetInstance(new Uri(stamp_path));
                            }
                            else
                            {
                                images = iTextSharp.text.Image.GetInstance(new Uri(data.PagePath));
                            }
                     
                            images.SetAbsolutePosition(0, 0);
                            // ScaleAbsolute stretches the image to exactly the page size, so it
                            // fills the page whatever its pixel size or aspect ratio.
                            images.ScaleAbsolute(size.Width, size.Height);
                            // 9 is iText's strongest compression level for the image stream.
                            images.CompressionLevel = 9;

                            document.Add(images);

                            // Removes the temporary stamped PNG after its image has been added to
                            // the document.
                            if (File.Exists(stamp_path))
                            {
                                File.Delete(stamp_path);
                            }

                        }

                    }
                                   
                    document.Close();
                }
                // The reader is closed before pdf_path is deleted and replaced, so nothing still
                // reads the file being replaced.
                if(reader != null)
                {
                    reader.Close();
                }

                //  置き換え
                if (File.Exists(pdf_path))
                {
                    // The finished temporary file then takes the original's place by delete, copy
                    // and delete, leaving only pdf_path.
                    File.Delete(pdf_path);
                }
                File.Copy(tmp_path, pdf_path);
                File.Delete(tmp_path);

            }
            catch (System.Exception ex)
            {
                // On failure the reader is closed and the partial temporary file removed before
                // returning false.
                Log.write(ex);
                reader?.Close();
                if (File.Exists(tmp_path))
                {
                    File.Delete(tmp_path);
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Snaps a size in points to the first sheet among A0 to A4, then B0 to B4, that matches
        /// within 10 points per side in either orientation, returning iText's portrait rectangle
        /// and whether the sides were swapped. Example: 600x845 gives A4 with false, 845x600 gives
        /// A4 with true. With no match it returns a rectangle of the given size and false.
        /// </summary>
        public static Tuple<Rectangle, bool> getSize(int w, int h)
        {
            bool rotate = false;
            if (checkSize(w, h, PageSize.A0, out rotate))
            {
                return Tuple.Create(PageSize.A0, rotate);
            }
            if (checkSize(w, h, PageSize.A1, out rotate))
            {
                return Tuple.Create(PageSize.A1, rotate);
            }
            if (checkSize(w, h, PageSize.A2, out rotate))
            {
                return Tuple.Create(PageSize.A2, rotate);
            }
            if (checkSize(w, h, PageSize.A3, out rotate))
            {
                return Tuple.Create(PageSize.A3, rotate);
            }
            if (checkSize(w, h, PageSize.A4, out rotate))
            {
                return Tuple.Create(PageSize.A4, rotate);
            }
            if (checkSize(w, h, PageSize.B0, out rotate))
            {
                return Tuple.Create(PageSize.B0, rotate);
            }
            if (checkSize(w, h, PageSize.B1, out rotate))
            {
                return Tuple.Create(PageSize.B1, rotate);
            }
            if (checkSize(w, h, PageSize.B2, out rotate))
            {
                return Tuple.Create(PageSize.B2, rotate);
            }
            if (checkSize(w, h, PageSize.B3, out rotate))
            {
                return Tuple.Create(PageSize.B3, rotate);
            }
            if (checkSize(w, h, PageSize.B4, out rotate))
            {
                return Tuple.Create(PageSize.B4, rotate);
            }
            return Tuple.Create(new Rectangle(w, h), rotate);
        }

        /// <summary>
        /// The sheet is tried as given before swapped, so a size that fits both ways reports no
        /// rotation; rotate is false whenever this returns false.
        /// </summary>
        private static bool checkSize(int w, int h, Rectangle ds, out bool rotate)
        {
            var ds_width = (int)ds.Width;
            var ds_height = (int)ds.Height;
            rotate = false;
            if (equals(w, ds_width) && equals(h, ds_height))
            {
                return true;
            }
            if (equals(w, ds_height) && equals(h, ds_width))
            {
                rotate = true;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The tolerance is inclusive: values 10 apart still count as equal, values 11 apart do
        /// not.
        /// </summary>
        private static bool equals(int a, int b, int TH = 10)
        {
            return Math.Abs(a - b) <= TH;
        }

        /// <summary>
        /// Compares page area, not each side, with A1's area in points, so an A0 page (about twice
        /// A1's area) returns true. With index -1 every size is checked and the first larger one
        /// returns true; any other index checks only sizes[index] on the first pass. An empty list
        /// returns false either way.
        /// </summary>
        public static bool checkLargerThanA1(List<SizeEx> sizes, int index = -1)
        {
            for(int i = 0; i < sizes.Count; i++)
            {
                int target = index == -1 ? i : index;
                if((sizes[target].Width * sizes[target].Height) > (PageSize.A1.Width * PageSize.A1.Height))
                {
                    return true;
                }
                if (index != -1)
                {
                    // - 1: all check
                    return false;
                }
            }
            return false;   
        }
    }

    /// <summary>
    /// Each call reopens the PDF at the constructor's path; no document stays loaded between calls.
    /// </summary>
    public class MagickNETPDFConverter : MNIPDFConverter, IDisposable
    {

        private string _pdf_path;

        private MagickReadSettings _settings;

        public MagickNETPDFConverter(string pdf_path)
        {
            this._pdf_path = pdf_path;
        }

        /// <summary>
        /// デストラクタ
        /// </summary>
        ~MagickNETPDFConverter()
        {
            if (_settings != null)
            {
                _settings = null;
            }
        }

        #region MNIPDFConverter members
        static public void initializeEngine()
        {
        }

        static public void finalizeEngine()
        {
        }

        /// <summary>
        /// Returns the pixel size of a rendered page, which follows from the 100 dpi density
        /// loadPage uses.
        /// </summary>
        public MSize getPageSize(MagickImage page)
        {
            return new MSize() { Width = (int)page.Width, Height = (int)page.Height };
        }

        /// <summary>
        /// Renders one page at 100 dpi, so an A4 page comes out at about 827x1169 pixels;
        /// FrameIndex picks the page counting from 0. The returned image belongs to the caller, who
        /// releases it with disposePageObj; null means the read failed and was logged.
        /// </summary>
        public MagickImage loadPage(int page)
        {
            var settings = new MagickReadSettings();
            settings.Density = new Density(100, 100);
            settings.FrameIndex = (uint)page;
            settings.Format = MagickFormat.Pdf;
            try
            {
                using (MagickImageCollection collect = new MagickImageCollection()) 
                {
                    var rendered = new MagickImage(_pdf_path, settings);
                    var background = new MagickImage(rendered.BackgroundColor, rendered.Width, rendered.Height);

                    // The background goes in first so that flattening puts the page over an opaque
                    // layer of its own background colour and size, filling transparent areas.
                    collect.Add(background);
                    collect.Add(rendered);

                    var flat = (MagickImage)collect.Flatten();
                    // The two source images are released here; only the flattened result leaves
                    // the method.
                    rendered.Dispose(); background.Dispose();
                    return flat;
                }               
            }
            catch (Exception ex)
            {
                Log.write(ex);
                return null;
            }
        }

        /// <summary>
        /// 現在開いているPDFのページ数を返す
        /// </summary>
        /// <returns></returns>
        public int getNumOfPages()
        {
            int num = -1;
            MagickReadSettings settings = new MagickReadSettings();
            // 2 dpi keeps rasterizing every page cheap, since only the frame count is used; -1
            // means the read failed.
            settings.Density = new Density(2, 2);
            using (MagickImageCollection collect = new MagickImageCollection())
            {
                try
                {
                    collect.Read(_pdf_path, settings);
                    num = collect.Count;
                }
                catch (Exception ex)
                {
                    Log.write(ex);
                    num = -1;
                }
            }
            return num;
        }

        /// <summary>
        /// ページを操作するハンドルを解放する
        /// </summary>
        /// <param name="page_obj"></param>
        public void disposePageObj(MagickImage page_obj)
        {
            // Accepts the null that loadPage returns on failure.
            if (page_obj != null)
            {
                page_obj.Dispose();
            }
        }

        /// <summary>
        /// 指定ページを画像で保存する
        /// </summary>
        /// <param name="page_obj"></param>
        /// <param name="size"></param>
        /// <param name="out_fname"></param>
        /// <returns></returns>
        public bool savePage2Image(MagickImage page_obj, MSize size, string out_fname)
        {
            // A null page, as loadPage returns on failure, yields false without writing anything.
            if (page_obj == null)
            {
                return false;
            }
            try
            {
                // Resize keeps the aspect ratio and fits the page inside size, e.g. 827x1169 into
                // 400x400 gives 283x400. The page object is resized in place, so later uses of it
                // see the smaller image.
                page_obj.Resize((uint)size.Width, (uint)size.Height);
                page_obj.Format = MagickFormat.Png;

                page_obj.Write(out_fname);
            }
            catch (System.Exception ex)
            {
                Log.write(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// pdfを保存する
        /// </summary>
        /// <param name="image_path"></param>
        public bool saveImages2PDF(string pdf_path, string image_path, int image_count) // not delete
        {
            // pdf_path, image_pathがnullならfalse
            if (pdf_path == null || image_path == null)
            {
                return false;
            }

            // 保存
            try
            {
                // Adds image_path/0.png up to image_count - 1 in index order, one page each, and
                // writes the collection to pdf_path; a missing or unreadable file is logged and
                // returns false.
                using (var images = new MagickImageCollection())
                {
                    for(int i = 0; i < image_count; i++)
                    {
                        var fname = Path.Combine(image_path, string.Format("{0}.png", i));
                        images.Add(new MagickImage(fname));
                    }
                    images.Write(pdf_path);
                }
            }
            catch (Exception ex)
            {
                Log.write(ex);
                return false;
            }
            return true;
        }

        #endregion
        #region IDisposable members

        /// <summary>
        /// 明示的に破棄
        /// </summary>
        public void Dispose()
        {
            // デストラクタで使用しているため重複実行防止
            // ここでは、読み込み専用なので、破棄の必要はない。
            if (_settings != null)
            {
                _settings = null;
            }
        }



        #endregion
    }
}
