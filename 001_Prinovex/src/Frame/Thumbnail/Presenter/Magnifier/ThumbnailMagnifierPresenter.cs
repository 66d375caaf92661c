/*
 * Shows two original images side by side, taken at the same index from a previous and a following
 * thumbnail list. setImageData reads both files into frozen bitmaps on the view model and reports
 * whether the page could be opened, was blank or loaded. Callers set the lists, the two folder
 * paths and CurrentIndex before calling setImageData and show. The Up and Down key actions wired
 * in the constructor move the index and load again, undoing the move past either end and
 * continuing past pages where neither image loads.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using Core.Helper;
using Core.Presenter;
using Prinovex.Core.Config;
using Prinovex.Frame.Thumbnail.View.Magnifier;
using Prinovex.Frame.Thumbnail.ViewModel.Magnifier;
using Prinovex.Model.Thubnail;
using SydeNex;
using MahApps.Metro.Controls.Dialogs;

namespace Prinovex.Frame.Thumbnail.Presenter.Magnifier
{
    public class ThumbnailMagnifierPresenter : PresenterBase<ThumbnailMagnifierView, ThumbnailMagnifierViewModel>
    {
        /// <summary>
        /// Returns CantOpen without touching the view model when the index is unusable. Returns
        /// Blank when both images failed and OK when at least one loaded.
        /// </summary>
        public LoadPageResult setImageData()
        {
            // Rejects a negative index, an empty folder path, or an index past the end of both
            // lists. An index valid for only one list is still accepted.
            if (CurrentIndex < 0
                || "" == PrevPath || "" == PostPath
                || (CurrentIndex >= PrevThumbnailList.Count && CurrentIndex >= PostThumbnailList.Count)
            )
            {
                return LoadPageResult.CantOpen;
            }

            // The view model counts from 1, so internal index 0 is shown as page 1.
            ViewModel.CurrentIndex = CurrentIndex + 1;
            // The longer list sets the page total; with 5 previous and 3 following thumbnails the
            // total is 5.
            ViewModel.Count = Math.Max(PrevThumbnailList.Count, PostThumbnailList.Count);

            string RightPath = "";
            string LeftPath = "";

            // Each side's originals are resolved under its own folder below the config directory.
            string baseLeftPath   = Path.Combine(ConfigPath.ConfigDir, PrevPath);
            string baseRightPath  = Path.Combine(ConfigPath.ConfigDir, PostPath);

            // When the index lies beyond one list, that side's path stays empty, reading it
            // throws, and the side is shown as null.
            if (CurrentIndex < PrevThumbnailList.Count)
                LeftPath = PrevThumbnailList[CurrentIndex].generateOriginalPath(baseLeftPath);

            if (CurrentIndex < PostThumbnailList.Count)
                RightPath = PostThumbnailList[CurrentIndex].generateOriginalPath(baseRightPath);

            try
            {
                // The whole file is read into memory and decoded with OnLoad while the stream is
                // open, so the stream can be disposed and the file is not held. Freeze makes the
                // bitmap immutable and usable from other threads.
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(LeftPath)))
                {
                    BitmapFrame bf = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    bf.Freeze();
                    ViewModel.ImagSrcLeft = bf;
                }
            }
            catch (Exception e)
            {
                // Any read or decode failure blanks this side instead of leaving the previous
                // page's image.
                ViewModel.ImagSrcLeft = null;
            }

            try
            {
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(RightPath)))
                {
                    BitmapFrame bf = BitmapFrame.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                    bf.Freeze();
                    ViewModel.ImagSrcRight = bf;
                }
            }
            catch (Exception e)
            {
                ViewModel.ImagSrcRight = null;
            }

            // Both sides empty counts as a blank page, which the key handlers step over.
            if(ViewModel.ImagSrcLeft == null && ViewModel.ImagSrcRight == null)
            {
                return LoadPageResult.Blank;
            }
            return LoadPageResult.OK;
        }

        //  ThumbnailMagnifierView　表示する
        public void show()
        {
            View.Show();
        }

        //  ThumbnailMagnifierView　表示解除する
        public void destroy()
        {
            View.Close();
        }

        /// <summary>
        /// Instances come only through this helper, since the constructor is private and is what
        /// wires the key handlers.
        /// </summary>
        public static ThumbnailMagnifierPresenter create()
        {
            return CreatePresenterHelper.create<ThumbnailMagnifierView, ThumbnailMagnifierViewModel, ThumbnailMagnifierPresenter>();
        }

        private ThumbnailMagnifierPresenter(ThumbnailMagnifierView v, ThumbnailMagnifierViewModel vm) : base(v, vm)
        {
            setupCommand();
        }

        private void setupCommand()
        {
            // Moves one page back. If that page cannot be opened the index is restored. If it is
            // blank the whole Up action runs again, so navigation continues until a page shows or
            // the start is reached.
            View.UpKeyDown += () =>
            {
                 CurrentIndex--;
                 var ret = setImageData();

                 if (ret == LoadPageResult.CantOpen)
                 {
                     CurrentIndex++;
                 }
                 else if (ret == LoadPageResult.Blank)
                 {
                     View.UpKeyDown();
                 }



            };

            // Mirror of the Up handler moving forward: it restores the index past the end and
            // repeats on blank pages.
            View.DownKeyDown += () =>
            {
                
                 CurrentIndex++;
                 var ret = setImageData();

                 if (ret == LoadPageResult.CantOpen)
                 {
                     CurrentIndex--;
                 }
                 else if (ret == LoadPageResult.Blank)
                 {
                     View.DownKeyDown();
                 }
            };
        }

        /// <summary>
        /// Previous and following thumbnails are paired by position, and the lists may differ in
        /// length.
        /// </summary>
        public ObservableCollection<ThumbnailModel> PrevThumbnailList { get; set; }
        public ObservableCollection<ThumbnailModel> PostThumbnailList { get; set; }

        /// <summary>
        /// Zero-based index into both lists; the view model receives it plus one.
        /// </summary>
        public int CurrentIndex { get; set; }
        public string PrevPath { get; set; }
        public string PostPath { get; set; }
        public int PageCount { get; set; }
    }
}
