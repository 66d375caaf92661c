/*
 * Renders each page of a PDF to a PNG and a thumbnail on a background task, using a
 * MagickNETPDFConverter on a private copy of the file. It can also turn a set of images back into
 * a PDF. A run makes a working folder, copies the PDF into it and publishes that folder through
 * OnGetTmpDirectoryPath. It then reports the page count and loads, measures, saves and thumbnails
 * each page in turn, firing OnCreatedImage per page. Stop and Finish are plain flags shared
 * between the caller's thread and the task. Callbacks should be set before a run starts, because
 * the task reads them as it goes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ImageMagick;
using Prinovex.Model.PDFConvert;
using SydeNex;

namespace Prinovex.Model
{
    /// <summary>
    /// Converts a PDF into one PNG and one thumbnail per page using Magick.NET. One instance keeps
    /// its page size list across runs, so reuse it only for the same document.
    /// </summary>
    public class MNPDFConverter
    {
        /// <summary>
        /// Appended to once per rendered page and never cleared here, so entry k is the (k+1)-th
        /// page this instance rendered: after one run from start_count 2, entry 0 holds page 2's
        /// size.
        /// </summary>
        private List<MSize> _page_sizes = new List<MSize>();

        enum ImageType
        {
            Original,
            Thumbnail
        }

        private bool _stop = false;

        public MSize PageSize { get; set; }

        private bool _finish = false;
        private string TmpDirectoryPath { get; set; }
        /// <summary>
        /// Stays null until a conversion has copied the PDF. After that it returns the working
        /// directory, and createTmpImagePath prefers it over its argument.
        /// </summary>
        public Func<string> OnGetTmpDirectoryPath { get; private set; }

        /// <summary>
        /// Called once per run with the page count, or with -1 when it could not be read; the run
        /// then renders nothing and returns false.
        /// </summary>
        public Action<int> OnGetPageCount { private get; set; }

        public List<MSize> PageSizes
        {
            get
            {
                return _page_sizes;
            }
        }

        /// <summary>
        /// Receives the thumbnail path and the zero-based page index, only for pages whose image
        /// and thumbnail were both written.
        /// </summary>
        public Action<string, int> OnCreatedImage { private get; set; }

        public Action OnCreatedPDF { private get; set; }

        public static void initializeEngine()
        {
            //nop
        }

        public static void finalizeEngine()
        {
            //nop
        }

        /// <summary>
        /// Read by the task after each page, so setting it true lets the current page finish and
        /// then ends the run with a false result.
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
        /// Set true once a PDF-to-image run has disposed its converter, whether it succeeded or
        /// not; cleared when the next run starts.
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


        public string thread_name = "";
        public MNPDFConverter()
        {
            
        }

        /// <summary>
        /// Throws ArgumentException for an empty path before any task starts. start_count skips
        /// earlier pages, but files keep the real page index: a run from 3 writes 3.png, 4.png and
        /// so on.
        /// </summary>
        public Task<bool> asyncConvertPDF2Image(string pdf_path, int start_count = 0, string tmp_dir = "")
        {
            if (pdf_path.empty())
            {
                throw new ArgumentException();
            }

            // Cleared on the caller's thread before the task exists, so a Stop left set by an
            // earlier run does not end this one at once.
            _stop = false;
            _finish = false;

            return Task.Factory.StartNew(() =>
            {
                // The hash, of the path, the time and a call count, names both the working
                // directory and the copied file, so each run has a folder of its own.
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

                var tmp_copy_path = System.IO.Path.Combine(tmp_path, string.Format("{0}.pdf", hash));
                System.IO.File.Copy(pdf_path, tmp_copy_path);
                // Set only once the copy exists; until then createTmpImagePath falls back to the
                // folder passed to it, which here is the same tmp_path.
                OnGetTmpDirectoryPath = () => { return tmp_path; };

                MagickNETPDFConverter pdf_converter = new PDFConvert.MagickNETPDFConverter(tmp_copy_path);

                var result = true;
                var page_number = 0;

                var num_pages = pdf_converter.getNumOfPages();

                OnGetPageCount?.execute(num_pages);

                if (num_pages == -1) //エラーが発生した場合
                {
                    result = false;
                }


                if (num_pages != -1)
                {
                    MagickImage tmp_image = null;
                    MSize page_size;
                    // The loop has no bound of its own: it ends when getCurrentPage returns -1,
                    // when a page fails to load, or after Stop.
                    for (int i = start_count; ;i++)
                    {
                        page_number = getCurrentPage(i, num_pages);
                        if (page_number < 0)
                        {
                            break;
                        }

                        tmp_image = pdf_converter.loadPage(page_number);
                        if (tmp_image == null)
                        {
                            //エラー処理
                            result = false;
                            break;
                        }

                        page_size = pdf_converter.getPageSize(tmp_image);
                        _page_sizes.Add(page_size);

                        var image_path = createTmpImagePath(i, tmp_path, ImageType.Original);
                        var thumb_path = createTmpImagePath(i, tmp_path, ImageType.Thumbnail);

                        // A failed save skips the thumbnail and the callback, but the loop goes on
                        // to the next page. The run then reports false.
                        var saved = pdf_converter.savePage2Image(tmp_image, page_size, image_path);
                        if (saved)
                        {
                            saved = createThumbnail(image_path, thumb_path, page_size);
                        }

                        if (saved)
                        {
                            OnCreatedImage?.execute(thumb_path, i);
                        }
                        result &= saved;

                        if (tmp_image != null)
                        {
                            // Each page object is released before the next one is loaded, so the
                            // loop holds one page at a time.
                            pdf_converter.disposePageObj(tmp_image);
                        }
                        if (_stop)
                        {
                            result = false;
                            break;
                        }
                    }

                }

                // Disposed after the loop whatever the result, and only then is Finish raised, so
                // a caller polling Finish knows the converter is gone.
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
        /// Builds the PDF at pdf_path from image_count images described by image_path, through a
        /// converter opened on that same path. OnCreatedPDF fires whether or not the save
        /// succeeded, so listeners must check the returned result.
        /// </summary>
        public Task<bool> asyncConvertImage2PDF(string pdf_path, string image_path, int image_count)
        {
            if (pdf_path.empty())
            {
                throw new ArgumentException();
            }

            return Task.Factory.StartNew(() =>
            {
                MagickNETPDFConverter pdf_converter = new PDFConvert.MagickNETPDFConverter(pdf_path);

                var result = pdf_converter.saveImages2PDF(pdf_path, image_path, image_count);
                if (pdf_converter != null)
                {
                    pdf_converter.Dispose();
                    pdf_converter = null;
                }

                OnCreatedPDF?.execute();

                return result;
            });
        }

        /// <summary>
        /// Maps a loop index to a page index, or -1 past the end: with total 5, index 4 gives 4 and
        /// index 5 gives -1. A negative total never yields -1, so callers only loop when the count
        /// is not -1.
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
        /// Keeps the page image and its thumbnail side by side: index 2 gives 2.png and _2.png.
        /// </summary>
        private string createTmpImagePath(int index, string pdf_path, ImageType type = ImageType.Original)
        {
            var path = OnGetTmpDirectoryPath?.execute(null);

            if(path == null)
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
            // The directory is cached for its hash only: a later run (its hash is new) gets its
            // own folder.
            if (TmpDirectoryPath != null && System.IO.Path.GetFileName(TmpDirectoryPath) == hash)
            {
                return TmpDirectoryPath;
            }

            // A working folder passed by the caller is the base, else the roaming application
            // data folder, giving <base>\Prinovex5\<hash>.
            var path = System.IO.Directory.Exists(pdf_path) ? pdf_path : null;
            // Without tmp_dir the caller passes the PDF file path, which is not a directory, so a
            // run on a.pdf with hash H uses <AppData>\Prinovex5\H.
            if(path == null)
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

        private bool createThumbnail(string original_path, string thumbnail_path, MSize page_size)
        {
            // Works from the saved page PNG, so it runs only after savePage2Image succeeds; height
            // is passed before width.
            return ImageHelper.resizeImage(original_path, thumbnail_path, page_size.Height, page_size.Width, 180);
        }

    }
}
