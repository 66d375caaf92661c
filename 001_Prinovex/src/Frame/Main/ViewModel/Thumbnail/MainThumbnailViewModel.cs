/*
 * Holds the thumbnail collection and the two rotation commands for a bound view, and raises a
 * change notice when the list instance is replaced.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Prinovex.Model.Thubnail;
using SydeNex;
using Core.ViewModel;

namespace Prinovex.Frame.Main.ViewModel.Thumbnail
{
    public class MainThumbnailViewModel : ViewModelBase
    {
        public MainThumbnailViewModel() : base()
        {
            // Starting with an empty collection gives the getter a list to return before any
            // assignment.
            _thumbnai_list = new ObservableCollection<ThumbnailModel>();
        }

        public override void CleanUp()
        {
            RotationLeft = null;
            RotationRight = null;
            // Clearing in place raises the collection's own change events, so bound views drop the
            // items even though no property change is raised.
            _thumbnai_list.Clear();

            base.CleanUp();
        }

        public ICommand RotationLeft { get; set; }
        public ICommand RotationRight { get; set; }

        public ObservableCollection<ThumbnailModel> ThumbnailList
        {
            get { return _thumbnai_list; }
            set
            {
                // Static Equals compares references here, so assigning the same instance raises
                // nothing, and a value that CollectionEx.empty accepts leaves the previous list in
                // place.
                if (CollectionEx.empty(value) || Equals(value, _thumbnai_list))
                {
                    return;
                }

                _thumbnai_list = value;
                RaisePropertyChanged("ThumbnailList");
            }
        }

        private ObservableCollection<ThumbnailModel> _thumbnai_list;
    }
}
