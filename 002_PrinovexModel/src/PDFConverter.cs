/*
 * Renders a PDF, a TIFF or a single PNG/JPEG page into one PNG and one thumbnail per page on a
 * background task. It also writes page images back into a PDF through iTextSharp, optionally with
 * a stamp image. A run hashes the source path, makes a working folder, copies the source into it
 * and picks a TIFF or Ghostscript converter by the source extension. It then reads every page size
 * up front, hands them to OnGetPageSizes and renders pages from start_count on, firing
 * OnCreatedImage per page. Stop and Finish are flags shared with the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Prinovex.Model.PDFConvert;
using SydeNex;
using Prinovex.Model;
using System.Threading.Tasks;

namespace Prinovex.Model
{
    /// <summary>
    /// The page size and image file that asyncConvertImage2PDF hands to iTextPDFConverter for one
    /// output page.
    /// </summary>
    public class PDFOutputData
    {
        public iTextSharp.text.Rectangle OutputSize { get; set; }
        public string PagePath { get; set; }
    }

    public class PDFConverter
    {
        private bool _stop = false;
        
        enum ImageType
        {
            Original,
            Thumbnail
        }

        private bool _finish = false;

        private string TmpDirectoryPath { get; set; }
        public Func<string> OnGetTmpDirectoryPath { get; private set; }

        public Action<int> OnGetPageCount { private get; set; }
        /// <summary>
        /// Gets the whole size list once, before the first page is rendered, including pages before
        /// start_count.
        /// </summary>
        public Action<List<SizeEx>> OnGetPageSizes { private get; set; }

        public Action<string, int> OnCreatedImage { private get; set; }
        public Action OnCreatedPDF { private get; set; }

        /// <summary>
        /// Both engine methods only forward to GSPDFConverter's static setup and teardown.
        /// </summary>
        public static void initializeEngine()
        {
            GSPDFConverter.initializeEngine();
        }

        public static void finalizeEngine()
        {
            GSPDFConverter.finalizeEngine();
        }

        public static bool checkInstall()
        {
            GSPDFConverter.getVersion();
            return GSPDFConverter.checkInstall();
        }

        /// <summary>
        /// Polled after each page: true lets the current page finish, then ends the run with false.
        /// Reset at the start of each asyncConvertPDF2Image.
        /// </summary>
        public bool Stop
        {
            get { return _stop; }
            set
            {
                if(_stop == value)
                {
                    return;
                }

                _stop = value;
            }
        }

        /// <summary>
        /// Raised once the converter is disposed, whether the run succeeded or not.
        /// </summary>
        public bool Finish
        {
            get { return _finish; }
            private set
            {
                if(_finish == value)
                {
                    return;
                }

                _finish = value;
            }
        }


        /// <summary>
        /// Throws ArgumentException for an empty path before the task starts; pages before
        /// start_count are neither rendered nor reported.
        /// </summary>
        public Task<bool> asyncConvertPDF2Image(string pdf_path, int start_count = 0, string tmp_dir = "")
        {
            if (pdf_path.empty())
            {
                throw new ArgumentException();
            }
            
            _stop = false;
            _finish = false;

            return Task.Factory.StartNew(() =>
            {
                var hash = HashGenerator.run(pdf_path);

                var tmp_path = "";

                if (tmp_dir == "")
                {
                    tmp_path = createTmpDirectory(pdf_path, hash);
                }

                if (tmp_dir != "")
                {
                    tmp_path = createTmpDirectory(tmp_dir, hash);
                }
                
                // The copy always gets a .pdf name, even when it holds TIFF data; the converter is
                // chosen from the source extension, not from this name.
                var tmp_copy_path = System.IO.Path.Combine(tmp_path, hash + ".pdf");
                // A page image (.png, .jpg, .jpeg) is copied as a one-page 32-bit TIFF and read as one.
                var ext = System.IO.Path.GetExtension(pdf_path).ToLower();
                // ToLower makes the check case-insensitive, so A.JPG counts as an image.
                var is_image = new[] { ".png", ".jpg", ".jpeg" }.Contains(ext);
                if (is_image)
                {
                    using (var image = new System.Drawing.Bitmap(pdf_path))
                    using (var copy = new System.Drawing.Bitmap(image))
                    {
                        copy.Save(tmp_copy_path, System.Drawing.Imaging.ImageFormat.Tiff);
                    }
                }
                else
                {
                    System.IO.File.Copy(pdf_path, tmp_copy_path);
                }
                OnGetTmpDirectoryPath = () => { return tmp_path; };



                // TIFF files (by extension) and page images are read by the TIFF converter, everything else by Ghostscript.
                var is_tiff = is_image || ext.StartsWith(".tif");
                IPDFConverter pdf_converter;
                // Both converters sit behind IPDFConverter, so the page loop below works the same
                // on either.
                pdf_converter = is_tiff ? (IPDFConverter)new TIFFConverter(tmp_copy_path) : new GSPDFConverter(tmp_copy_path);

                
                var result = true;
                var page_number = 0;

                var num_pages = pdf_converter.getNumOfPages();

                // Also called with -1 when the count could not be read; the run then returns false
                // with no pages.
                OnGetPageCount?.execute(num_pages);

                if (num_pages == -1) //エラーが発生した場合
                {
                    result = false;
                }

                if (num_pages != -1)
                {
                    // Stays IntPtr.Zero unless the converter is an AcrobatPDFConverter, so
                    // savePage2Image and disposePageObj then receive a zero handle.
                    var tmp_page = IntPtr.Zero;
                    // A PDF's sizes are read from the source path, a TIFF's from the working copy. Each
                    // page is indexed by i, so the list must hold an entry for every page up to num_pages.
                    var page_sizes = is_tiff ? TIFFConverter.getPageSizes(tmp_copy_path) : getPageSizes(pdf_path);
                    OnGetPageSizes?.execute(page_sizes);

                    for (int i = start_count; ; i++)
                    {
                        page_number = getCurrentPage(i, num_pages);
                        if (page_number < 0)
                        {
                            break;
                        }

                        //GSの場合はここもダミーで取得する必要はない
                        if (pdf_converter is AcrobatPDFConverter)
                        {
                            tmp_page = pdf_converter.loadPage(page_number);
                            if (tmp_page == IntPtr.Zero)
                            {
                                result = false;
                                break;
                            }
                        }

                        var page_size = page_sizes[i];

                        var image_path = createTmpImagePath(i, tmp_path, ImageType.Original);
                        var thumb_path = createTmpImagePath(i, tmp_path, ImageType.Thumbnail);

                        // MSize has no rotation, so only width and height reach savePage2Image;
                        // the thumbnail still gets the full SizeEx.
                        var mpage_size = new MSize() { Width = page_size.Width, Height = page_size.Height };

                        var saved = pdf_converter.savePage2Image(tmp_page, mpage_size, image_path);
                        if (saved)
                        {
                            saved = createThumbnail(image_path, thumb_path, page_size);
                        }

                        if (saved)
                        {
                            OnCreatedImage?.execute(thumb_path, i);
                        }
                        // A failed page does not stop the others, but the run then reports false.
                        result &= saved;

                        pdf_converter.disposePageObj(tmp_page);
                        
                        if (_stop)
                        {
                            result = false;
                            break;
                        }
                    }
                }

                if (pdf_converter != null)
                {
                    pdf_converter.Dispose();
                    pdf_converter = null;
                }
                _finish = true;

                return result;
            });
        }
        /// <summary>
        /// Writes the pages in output_pdf_data to pdf_path, passing stamp_image and update_page
        /// straight to iTextPDFConverter. OnCreatedPDF fires whatever the save returned, so
        /// listeners must read the result. Only an empty pdf_path is rejected, before the task
        /// starts.
        /// </summary>
        public async Task<bool> asyncConvertImage2PDF(string pdf_path, List<PDFOutputData> output_pdf_data, System.Drawing.Image stamp_image, int update_page = -1)
        {
            if (pdf_path.empty())
            {
                throw new ArgumentException();
            }

            return await Task<bool>.Run(() =>
            {
                iTextPDFConverter pdf_converter;

                pdf_converter = new iTextPDFConverter(pdf_path);

                var result = pdf_converter.saveImages2PDF(pdf_path, output_pdf_data, stamp_image, update_page);
                OnCreatedPDF?.execute();

                return result;
            });
        }

        /// <summary>
        /// Returns null when pdf_path does not exist; asyncConvertPDF2Image indexes the list
        /// without a check, so the source must still be present.
        /// </summary>
        public List<SizeEx> getPageSizes(string pdf_path)
        {
            //目的はpdfのページサイズを求めるだけ([PDF]ページ内に使われん全てのオブジェクトを読み込まない)

            //ファイルが存在していないといけない
            if (!System.IO.File.Exists(pdf_path))
            {
                return null;
            }
            return iTextPDFConverter.getPageSizes(pdf_path);
        }

        /// <summary>
        /// With total 3, indexes 0 to 2 pass and 3 ends the loop; a negative total never returns
        /// -1.
        /// </summary>
        private int getCurrentPage(int index, int total)
        {
            //indexがtotal以上の場合は-1を返す
            if (total >= 0 && index >= total)
            {
                return -1;
            }
            return index;
        }

        /// <summary>
        /// Index 4 gives 4.png for the page and _4.png for its thumbnail, in the folder from
        /// OnGetTmpDirectoryPath once set, else in the folder passed in.
        /// </summary>
        private string createTmpImagePath(int index, string pdf_path, ImageType type = ImageType.Original)
        {
            var path = OnGetTmpDirectoryPath?.execute(null);

            if (path == null)
            {
                path = pdf_path;
            }

            if (type == ImageType.Thumbnail)
            {
                return System.IO.Path.Combine(path, string.Format("_{0}.png", index));
            }

            return System.IO.Path.Combine(path, string.Format("{0}.png", index));
        }

        private string createTmpPDFPath(string dst_pdf_path)
        {
            return dst_pdf_path;
        }

        /// <summary>
        /// PDFの変換に利用するテンポラリーディレクトリのパスを取得する
        /// </summary>
        /// <param name="pdf_path">PDFファイルのパス、または作業フォルダ(その中に作る)</param>
        /// <returns></returns>
        private string createTmpDirectory(string pdf_path, string hash)
        {
            // Kept only for the same hash: a later conversion (its hash is new) gets its own folder.
            if (TmpDirectoryPath != null && System.IO.Path.GetFileName(TmpDirectoryPath) == hash)
            {
                return TmpDirectoryPath;
            }

            // Without tmp_dir the source file path arrives here; it is not a directory, so hash H
            // gives <AppData>\Prinovex5\H.
            var path = System.IO.Directory.Exists(pdf_path) ? pdf_path : null;
            if (path == null)
            {
                path = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            }
            try
            {
                TmpDirectoryPath = System.IO.Path.Combine(path, "Prinovex5");
                TmpDirectoryPath = System.IO.Path.Combine(TmpDirectoryPath, hash);

                System.IO.Directory.CreateDirectory(TmpDirectoryPath);
            }
            catch (Exception e)
            {
                // A failure is only logged and TmpDirectoryPath is still returned, so no error
                // comes from this step.
                Log.write(e);
            }

            return TmpDirectoryPath;
        }

        /// <summary>
        /// A zero width or height is replaced by the rendered PNG's own size. page_size is a struct
        /// copy, so the caller's list keeps its zeros.
        /// </summary>
        private bool createThumbnail(string original_path, string thumbnail_path, SizeEx page_size)
        {
            try
            {
                if (page_size.Width == 0 || page_size.Height == 0)
                {
                    using (var bitmap = new System.Drawing.Bitmap(original_path))
                    {
                        page_size.Width = bitmap.Width;
                        page_size.Height = bitmap.Height;
                    }
                }
            }
            catch (Exception e)
            {
                // If the PNG cannot be opened, the error is logged and the zero size still goes on
                // to resizeImage.
                Log.write(e);
            }
            return ImageHelper.resizeImage(original_path, thumbnail_path, page_size.Height, page_size.Width, 180);
        }

        private bool setBackground(string out_path)
        {
            if (out_path == "")
            {
                return false;
            }

            if (!System.IO.File.Exists(out_path))
            {
                return false;
            }

            try
            {

                var bitmap = new System.Drawing.Bitmap(out_path);

                using (var background = new System.Drawing.Bitmap(bitmap.Width, bitmap.Height))
                {

                    using (var graphics = System.Drawing.Graphics.FromImage(background))
                    {
                        var converter = new System.Drawing.ColorConverter();

                        graphics.Clear((System.Drawing.Color) converter.ConvertFromString("White"));

                        graphics.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);

                        bitmap.Dispose();

                        background.Save(out_path, System.Drawing.Imaging.ImageFormat.Png);
                    }
                }
            }
            catch (Exception e)
            {
                Log.write(e);
                return false;
            }
            return true;
        }
    }
}
