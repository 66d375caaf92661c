/*
 * View model for one page thumbnail. It holds the page's position, rotation, image directory and
 * bitmap, plus visibility and enabled flags for a bound view. Index drives PageNo as index plus
 * one, and -1 marks a blank entry. Most setters skip equal values and then raise PropertyChanged.
 * ImageDir, Index, the rotation properties, PageSize and SizeOfPaperText raise none. The two path
 * helpers build PNG file names from Index inside a given directory.
 */
using Core;
using Core.ViewModel;
using Prinovex.Core;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Prinovex.Model.Thubnail
{
    public class ThumbnailModel : ViewModelBase
    {
        /// <summary>
        /// -1 is the blank sentinel: IsBlank reads it, and the Index setter skips PageNo for it.
        /// </summary>
        private int _index = -1;
        /// <summary>
        /// Stays -1 until Index first gets a non-blank value; see the PageNo setter.
        /// </summary>
        private int _page_no = -1;
        private bool _updated_image_dir = false;
        private string _image_dir = null;
        private BitmapSource _image_source = null;
        private string _page_size_text = "A4";
        /// <summary>
        /// Both rotation values are plain auto-properties, so a bound view is not told when they
        /// change.
        /// </summary>
        public ROTATE.TYPE RotateType { 
            get; 
            set; 
        } = ROTATE.TYPE.NO_ROTATE;

        public ROTATE.TYPE OriginalRotateType {
            get;
            set;
        } = ROTATE.TYPE.NO_ROTATE;
        public string ImageDir
        {
            get
            {
                return _image_dir;
            }
            set
            {
                // Null and unchanged values return early, so once ImageDir is set it can be
                // replaced but never cleared back to null.
                if (_image_dir == value
                    || value == null)
                {
                    return;
                }
                _updated_image_dir = true;
                _image_dir = value;
            }
        }

        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                if (value == _index)
                {
                    return;
                }

                _index = value;
                // A blank index (-1) leaves PageNo alone. Any other index proposes PageNo = index
                // + 1, so index 4 proposes page 5.
                if(value != -1)
                {
                    PageNo = value + 1;
                }
            }
        }

        public bool IsBlank
        {
            get
            {
                // Computed on each read; it raises no notification of its own when Index changes.
                return Index == -1;
            }
        }

        public int PageNo
        {
            get
            {
                return _page_no;
            }
            private set
            {
                // PageNo is assigned at most once with a positive value, and later proposals are
                // ignored. For example, Index 0 then Index 3 gives PageNo 1, which stays 1 because
                // _page_no is already positive.
                if( _page_no > 0 || _page_no == value)
                {
                    return;
                }
                _page_no = value;
                RaisePropertyChanged(nameof(PageNo));
            }
        }

        public string PageSizeText
        {
            get
            {
                return _page_size_text;
            }
            // Unlike the other setters, this one does not compare first, so assigning the same
            // text still raises PropertyChanged.
            set
            {
                _page_size_text = value;
                RaisePropertyChanged(nameof(PageSizeText));
            }
        }

        /// <summary>
        /// サムネイル画像
        /// </summary>
        public BitmapSource ImageSource
        {
            get
            {
                return _image_source;
            }
            set
            {
                // object.Equals accepts null on either side, so clearing an image that is already
                // null raises nothing.
                if (object.Equals(value, _image_source))
                {
                    return;
                }
                _image_source = value;
                RaisePropertyChanged(nameof(ImageSource));
            }
        }

        /// <summary>
        /// PageSize and SizeOfPaperText are separate from PageSizeText and raise no change
        /// notification.
        /// </summary>
        public SizeEx PageSize {
            get;
            set;
        }

        private Visibility _inner_menu_visibility = Visibility.Collapsed;
        public Visibility InnerMenuVisibility
        {
            get
            {
                return _inner_menu_visibility;
            }
            set
            {
                if(_inner_menu_visibility == value)
                {
                    return;
                }
                _inner_menu_visibility = value;
                RaisePropertyChanged(nameof(InnerMenuVisibility));
            }
        }

        /// <summary>
        /// サムネイル画像のローディングの表示条件
        /// </summary>
        public Visibility LoadingThumbnailVisibility {
            // Visible exactly when ThumbnailVisibility is not Visible, whether it is Hidden or
            // Collapsed. The property has no backing field or setter.
            get{
                if( ThumbnailVisibility == Visibility.Visible ){
                    return Visibility.Collapsed;    
                }

                return Visibility.Visible;
            }
        }
        /// <summary>
        /// Starts Collapsed, so the loading indicator shows until a caller makes the thumbnail
        /// Visible.
        /// </summary>
        private Visibility _thumbnail_visibility = Visibility.Collapsed;
        /// <summary>
        /// サムネイル画像の表示条件
        /// </summary>
        public Visibility ThumbnailVisibility
        {
            get
            {
                return _thumbnail_visibility;
            }
            set
            {
                if (_thumbnail_visibility == value)
                {
                    return;
                }
                _thumbnail_visibility = value;
                RaisePropertyChanged(nameof(ThumbnailVisibility));
                // LoadingThumbnailVisibility cannot notify for itself, so its change is raised
                // here; without this, bindings to it would keep the old value.
                RaisePropertyChanged(nameof(LoadingThumbnailVisibility));
            }
        }

        private Visibility _page_no_visibility = Visibility.Collapsed;
        public Visibility PageNoVisibility
        {
            get
            {
                return _page_no_visibility;
            }
            set
            {
                if (_page_no_visibility == value)
                {
                    return;
                }
                _page_no_visibility = value;
                RaisePropertyChanged(nameof(PageNoVisibility));
            }
        }

        private Visibility _page_size_visibility = Visibility.Collapsed;
        public Visibility PageSizeVisibility
        {
            get
            {
                return _page_size_visibility;
            }
            set
            {
                if (_page_size_visibility == value)
                {
                    return;
                }
                _page_size_visibility = value;
                RaisePropertyChanged(nameof(PageSizeVisibility));
            }
        }

        /// <summary>
        /// This flag and the five after it all default to true and notify only on an actual change.
        /// </summary>
        private bool _delete_button_enabled = true; 
        public bool DeleteButtonEnabled
        {
            get
            {
                return _delete_button_enabled;
            }
            set
            {
                if (_delete_button_enabled == value)
                {
                    return;
                }
                _delete_button_enabled = value;
                RaisePropertyChanged(nameof(DeleteButtonEnabled));
            }
        }

        private bool _insert_top_enabled = true;
        public bool InsertTopEnabled
        {
            get
            {
                return _insert_top_enabled;
            }
            set
            {
                if (_insert_top_enabled == value)
                {
                    return;
                }
                _insert_top_enabled = value;
                RaisePropertyChanged(nameof(InsertTopEnabled));
            }
        }

        private bool _insert_bottom_enabled = true;
        public bool InsertBottomEnabled
        {
            get
            {
                return _insert_bottom_enabled;
            }
            set
            {
                if (_insert_bottom_enabled == value)
                {
                    return;
                }
                _insert_bottom_enabled = value;
                RaisePropertyChanged(nameof(InsertBottomEnabled));
            }
        }

        private bool _move_button_enabled = true;
        public bool MoveButtonEnabled
        {
            get
            {
                return _move_button_enabled;
            }
            set
            {
                if (_move_button_enabled == value)
                {
                    return;
                }
                _move_button_enabled = value;
                RaisePropertyChanged(nameof(MoveButtonEnabled));
            }
        }

        private bool _turn_left_enabled = true;
        public bool TurnLeftEnabled
        {
            get
            {
                return _turn_left_enabled;
            }
            set
            {
                if (_turn_left_enabled == value)
                {
                    return;
                }
                _turn_left_enabled = value;
                RaisePropertyChanged(nameof(TurnLeftEnabled));
            }
        }

        private bool _loupe_enabled = true;
        public bool LoupeEnabled
        {
            get
            {
                return _loupe_enabled;
            }
            set
            {
                if (_loupe_enabled == value)
                {
                    return;
                }
                _loupe_enabled = value;
                RaisePropertyChanged(nameof(LoupeEnabled));
            }
        }

        /// <summary>
        /// Uses Index, not PageNo, with a leading underscore. For example, directory "cache" and
        /// Index 2 give "cache\_2.png", and a blank entry gives "_-1.png".
        /// </summary>
        public string generateThumbnailPath(string dir)
        {
            if (dir == null)
            {
                return null;
            }
            return Path.Combine(dir, string.Format("_{0}.png", Index));
        }

        /// <summary>
        /// Same scheme without the underscore, so the original and the thumbnail for one index can
        /// share a directory, for example "2.png" beside "_2.png".
        /// </summary>
        public string generateOriginalPath(string dir)
        {
            if (dir == null)
            {
                return null;
            }
            return Path.Combine(dir, string.Format("{0}.png", Index));
        }

        public string SizeOfPaperText{
            get;
            set;
        }
    }
}
