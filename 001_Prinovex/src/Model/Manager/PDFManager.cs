/*
 * Converts two PDFs, a previous one and a post one, into page images side by side and reports
 * progress through public Action callbacks. startRoutine resets state through Clear and starts a
 * background loop that calls converterRoutine again and again. Each pass attaches handlers to two
 * PDFConverter instances, creates or starts them, and checks whether both have produced their last
 * page. The handlers fill _prev_count and _post_count; once both are positive a combined count is
 * reported once, and once both image runs end the loop waits on their tasks and reports success.
 * getPDFCount, getPDFSizes and createImages answer single-file queries, and createImages depends
 * on the _pdf_count that getPDFCount sets.
 */
using Prinovex.Model.Data;
using Prinovex.Model.PDFConvert;
using SydeNex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Prinovex.Model.Manager
{
    public class PDFManager
    {
        /// <summary>
        /// Single shared instance, created when the type loads; resetInstance swaps in a fresh one,
        /// so callers still holding the old reference keep the old state.
        /// </summary>
        private static PDFManager _instance = new PDFManager();

        /// <summary>
        /// These callbacks are invoked from converterRoutine or from handlers it attaches to the
        /// converters; OnGetPageCount and OnGetSuccess run on the loop's background task rather
        /// than the caller's thread.
        /// </summary>
        public Action<int> OnGetPrevCount { get; set; }
        public Action<int> OnGetPostCount { get; set; }
        public Action<int, int> OnGetPageCount { get; set; }
        /// <summary>
        /// Page count from the last getPDFCount call; createImages returns an empty string when it
        /// is -1 or less, and Clear resets it to 0.
        /// </summary>
        private int _pdf_count { get; set; }
        public Action<List<SizeEx>> OnGetPDFPageSizes { get; set; }
        public Action<List<SizeEx>> OnGetPrevPageSizes { get; set; }
        public Action<List<SizeEx>> OnGetPostPageSizes { get; set; }
        public Action<string, int> OnPrevCreatedImage { get; set; }
        public Action<string, int> OnPostCreatedImage { get; set; }
        public Action<string> OnGetPrevTmpDirectoryPath { get; set; }
        public Action<string> OnGetPostTmpDirectoryPath { get; set; }

        /// <summary>
        /// One converter and conversion task per input: the before pair handles _prev_path and the
        /// after pair handles _post_path. Each converter stays null until the loop's first pass,
        /// and each task stays null until a later pass starts it.
        /// </summary>
        PDFConverter _before_converter;
        Task<bool> _before_pdf2Image;
        PDFConverter _after_converter;
        Task<bool> _after_pdf2Image;
        private string _prev_path;
        private string _post_path;

        /// <summary>
        /// _pagecount_finish keeps the combined count from being reported twice, and the create
        /// flags are set by the image handlers when the last page arrives.
        /// </summary>
        private bool _pagecount_finish = false;
        /// <summary>
        /// Written by the converters' OnGetPageCount handlers; zero means not yet known, and while
        /// it is zero the handlers are attached again on every pass.
        /// </summary>
        private int _prev_count;
        private int _post_count;
        private bool _prevcreate_finish = false;
        private bool _postcreate_finish = false;

        private bool _cancel = false;

        private bool _detailse_diff = false;

        /// <summary>
        /// Guards the attachment of the page-count and page-size handlers in converterRoutine.
        /// </summary>
        private object _lock_obj = new object();

        /// <summary>
        /// Read by the background loop on each pass; setting it true makes the loop stop both
        /// converters and end. Clear sets it back to false when a routine starts.
        /// </summary>
        public bool Cancel
        {
            get
            {
                return this._cancel;
            }
            set
            {
                if (this._cancel == value)
                    return;

                this._cancel = value;
            }
        }

        public bool DetailseDiff
        {
            get
            {
                return this._detailse_diff;
            }
            set
            {
                if (this._detailse_diff == value)
                    return;

                this._detailse_diff = value;
            }
        }

        public static void resetInstance()
        {
            _instance = new PDFManager();
        }

        public static PDFManager Instance
        {
            get
            {
                return _instance;
            }
        }

        public PDFDiffData PDFDiffData { get; set; }

        private PDFManager()
        {
        }


        /// <summary>
        /// True from Clear until the background loop exits; while it is true, startRoutine returns
        /// null instead of starting a second loop.
        /// </summary>
        private bool RunningRoutine { get; set; }

        /// <summary>
        /// Drops PDFDiffData and then runs the same disposal path as Dispose().
        /// </summary>
        ~PDFManager() 
        {
            if (this.PDFDiffData != null)
            {
                this.PDFDiffData = null;
            }
            this.Dispose(true);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// _disposed makes repeated calls do nothing; with disposing true, finalization is
        /// suppressed for the object held in _instance.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                GC.SuppressFinalize(_instance);
            }
            _disposed = true;
        }
        bool _disposed = false;

        /// <summary>
        /// Returns null while a routine is running. Otherwise it returns a task that completes with
        /// true whether the run finished or was cancelled.
        /// </summary>
        public Task<bool> startRoutine(string prev_path, string post_path)
        {
            if (RunningRoutine)
                return null;

            this._prev_path = prev_path;
            this._post_path = post_path;

            // Clear must run before the task starts, because it sets RunningRoutine true for the
            // while condition and zeroes the counts and flags left by any earlier run.
            Clear();

            return Task.Factory.StartNew(() =>
            {
                while (RunningRoutine)
                {
                    if (Cancel)
                    {
                        // Setting Stop asks each converter to halt. The fields are then nulled, so
                        // the handlers' null checks skip the temp-folder report and the finish
                        // flag.
                        if (_before_converter != null)
                        {
                            _before_converter.Stop = true;
                            this._before_converter = null;
                        }

                        if (_after_converter != null)
                        {
                            _after_converter.Stop = true;
                            this._after_converter = null;
                        }

                        break;
                    }
                    else if (converterRoutine())
                        break;
                }

                this.RunningRoutine = false;

                return true;
            });
        }

        /// <summary>
        /// One pass of the state machine; it returns true only once both image runs have finished,
        /// which ends the loop in startRoutine. Handlers are attached on every pass until their
        /// condition is met, so a converter created on this pass gets them on the next one.
        /// </summary>
        private bool converterRoutine()
        {
            if (this._prev_count <= 0)
            {
                lock (_lock_obj)
                {
                    if (this._before_converter != null)
                    {
                        // Stores the count for the finish test below and forwards it only when
                        // positive; a count of 0 leaves _prev_count at 0, so the handlers keep
                        // being attached again.
                        this._before_converter.OnGetPageCount = (int count) =>
                        {
                            this._prev_count = count;

                            if (this._prev_count > 0)
                            {
                                this.OnGetPrevCount.execute(this._prev_count);
                            }
                        };

                        this._before_converter.OnGetPageSizes = (List<SizeEx> page_sizes) =>
                        {
                            if (page_sizes != null)
                            {
                                this.OnGetPrevPageSizes.execute(page_sizes);
                            }
                        };
                    }
                }
            }

            if (this._post_count <= 0)
            {
                lock (_lock_obj)
                {
                    if (this._after_converter != null)
                    {
                        _after_converter.OnGetPageCount = (int count) =>
                        {
                            this._post_count = count;

                            if (this._post_count > 0)
                            {
                                this.OnGetPostCount.execute(this._post_count);
                            }
                        };

                        _after_converter.OnGetPageSizes = (List<SizeEx> page_sizes) =>
                        {
                            if (page_sizes != null)
                            {
                                this.OnGetPostPageSizes.execute(page_sizes);
                            }
                        };
                    }
                }
            }


            // Reported once, and only after both counts are known: with counts 3 and 5,
            // OnGetPageCount(3, 5) fires on the first pass after both handlers have run.
            if (!this._pagecount_finish)
            {
                if (this._prev_count > 0 && this._post_count > 0)
                {
                    this.OnGetPageCount.execute(this._prev_count, this._post_count);
                    this._pagecount_finish = true;
                }
            }

            // The handler reports the converter's temp folder and each image, then marks this side
            // finished when the zero-based page number reaches the last page: with _prev_count 3,
            // image number 2 sets _prevcreate_finish.
            if (!this._prevcreate_finish && this._before_converter != null)
            {
                _before_converter.OnCreatedImage = (string path, int number) =>
                {
                    if (_before_converter != null)
                    {
                        this.OnGetPrevTmpDirectoryPath.execute(this._before_converter.OnGetTmpDirectoryPath());
                    }

                    this.OnPrevCreatedImage.execute(path, number);

                    if (number + 1 == this._prev_count && this._before_converter != null)
                    {
                        this._prevcreate_finish = true;
                    }
                };
            }

            if (!this._postcreate_finish && this._after_converter != null)
            {
                _after_converter.OnCreatedImage = (string path, int number) =>
                {
                    if (_after_converter != null)
                    {
                        this.OnGetPostTmpDirectoryPath.execute(this._after_converter.OnGetTmpDirectoryPath());
                    }

                    this.OnPostCreatedImage.execute(path, number);

                    if (number + 1 == this._post_count && this._after_converter != null)
                    {
                        this._postcreate_finish = true;
                    }
                };
            }

            // Both sides have produced their last image; waiting on the conversion tasks lets them
            // finish before the converters are dropped and OnGetSuccess reports true.
            if (this._prevcreate_finish && this._postcreate_finish)
            {
                this._before_pdf2Image.Wait();
                this._before_converter = null;
                this._after_pdf2Image.Wait();
                this._after_converter = null;

                if (this._after_converter == null && this._before_converter == null)
                {
                    this.OnGetSuccess.execute(true);
                }
                return true;
            }


            // Converters are created on the first pass and started on the next, once the passes
            // above have attached their handlers, so no event is raised before then.
            if (this._before_converter == null)
            {
                this._before_converter = new PDFConverter();
            }
            else if (this._before_pdf2Image == null)
            {
                // The returned task is kept so the finish step can wait on it.
                this._before_pdf2Image = this._before_converter.asyncConvertPDF2Image(this._prev_path, 0, "");
            }

            if (this._after_converter == null)
            {
                this._after_converter = new PDFConverter();
            }
            else if (this._after_pdf2Image == null)
            {
                // Short pause before starting the second converter, which is started right after
                // the first.
                System.Threading.Thread.Sleep(10);
                this._after_pdf2Image = this._after_converter.asyncConvertPDF2Image(this._post_path, 0, "");
            }

            return false;
        }

        /// <summary>
        /// A null path gives an already completed task with 0. Otherwise the count is read on the
        /// thread pool through GSPDFConverter, which the using block disposes, and it is also
        /// stored in _pdf_count for createImages.
        /// </summary>
        public Task<int> getPDFCount(string pdf_path)
        {
            if (pdf_path == null) return Task.FromResult<int>(0);

            return Task.Run(() =>
            {
                using (var converter = new GSPDFConverter(pdf_path))
                {
                    this._pdf_count = converter.getNumOfPages();
                    return this._pdf_count;
                }
            });
        }

        /// <summary>
        /// Returns null for a null path or a file that does not exist; otherwise the sizes come
        /// from iTextPDFConverter.getPageSizes.
        /// </summary>
        public List<SizeEx> getPDFSizes(string pdf_path)
        {
            if (pdf_path == null) return null;
            if (File.Exists(pdf_path) == false) return null;

            return iTextPDFConverter.getPageSizes(pdf_path);
        }

        /// <summary>
        /// Copies the PDF into a hash-named folder and returns the path where the image for index
        /// is expected; no image is written here. Returns an empty string for a null path or when
        /// _pdf_count is -1 or less. Example: index 4 with thumbnail_check gives folder\_4.png,
        /// without it folder\4.png.
        /// </summary>
        public string createImages(int index, string pdf_path, bool thumbnail_check, string dir = "")
        {
            if (pdf_path == null) return "";
            if (this._pdf_count <= -1) return "";

            var hash = HashGenerator.run(pdf_path);
            var directory = "";

            if (dir == "")
            {
                directory = createDirectory(pdf_path, hash);
            }
            else
            {
                directory = createDirectory(dir, hash);
            }

            // The copy is named after the hash, so the folder and the PDF inside it share one
            // name.
            var copy_path = Path.Combine(directory, hash + ".pdf");
            // Each call's hash, and so its folder, is new, even for the same file.
            File.Copy(pdf_path, copy_path);

            if (thumbnail_check)
            {
                return Path.Combine(directory, "_" + index + ".png");
            }

            return Path.Combine(directory, index + ".png");
        }

        /// <summary>
        /// Both arguments feed only into the folder under ApplicationData\Prinovex5 named by the
        /// hash; on error it is logged and the path built so far is returned.
        /// </summary>
        private string createDirectory(string pdf_path, string hash)
        {
            var directory = "";

            try
            {
                directory = Path.Combine(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.ApplicationData), "Prinovex5");

                directory = Path.Combine(directory, hash);
                Directory.CreateDirectory(directory);
            }
            catch (Exception e)
            {
                Log.write(e);
            }

            return directory;
        }


        /// <summary>
        /// Resets all per-run state and marks the routine as running; converterRoutine recreates
        /// the converters and tasks nulled here.
        /// </summary>
        private void Clear()
        {
            this.RunningRoutine = true;
            this.Cancel = false;
            this.DetailseDiff = false;
            this._pdf_count = 0;
            this._prev_count = 0;
            this._post_count = 0;
            this._before_converter = null;
            this._before_pdf2Image = null;
            this._after_converter = null;
            this._after_pdf2Image = null;
            this._pagecount_finish = false;
            this._prevcreate_finish = false;
            this._postcreate_finish = false;
        }

        /// <summary>
        /// Invoked with true from converterRoutine once both sides have finished and their tasks
        /// have been waited on.
        /// </summary>
        public Action<bool> OnGetSuccess { get; set; }
    }
}
