/*
 * Holds the state the magnifier view binds to: the left and right images, the 1-based page number
 * and the page total. Each setter raises PropertyChanged only when the value actually changes.
 */
using System.Windows.Media;
using Core.ViewModel;

namespace Prinovex.Frame.Thumbnail.ViewModel.Magnifier
{
    public class ThumbnailMagnifierViewModel : ViewModelBase
    {
        public ThumbnailMagnifierViewModel()
        {
            _image_src_left = null;
            _image_src_right = null;
        }

        /// <summary>
        /// Backing field for the left image; null means nothing is shown on that side.
        /// </summary>
        private ImageSource _image_src_left;

        public ImageSource ImagSrcLeft
        {
            set
            {
                // Assigning the same value again raises no notification.
                if (_image_src_left == value)
                    return;

                _image_src_left = value;
                RaisePropertyChanged("ImagSrcLeft");
            }
            get { return _image_src_left; }
        }

        private ImageSource _image_src_right;

        public ImageSource ImagSrcRight
        {
            set
            {
                if (_image_src_right == value)
                    return;

                _image_src_right = value;
                RaisePropertyChanged("ImagSrcRight");
            }
            get { return _image_src_right; }
        }


        private int _count;
        /// <summary>
        /// Starts at 1, the first page in the 1-based numbering the presenter writes.
        /// </summary>
        private int _current_index = 1;

        public int CurrentIndex
        {
            get { return _current_index; }
            set
            {
                if (_current_index == value)
                    return;

                _current_index = value;
                RaisePropertyChanged("CurrentIndex");
            }
        }

        /// <summary>
        /// Total page count, set by the presenter to the longer of its two thumbnail lists.
        /// </summary>
        public int Count
        {
            get { return _count; }
            set
            {
                if (_count == value)
                    return;

                _count = value;
                RaisePropertyChanged("Count");
            }
        }
    }
}
