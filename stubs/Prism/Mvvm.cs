// Stand-in for Prism's BindableBase (Prism.Mvvm): property change notification for view models.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm
{
    /// <summary>
    /// The program imports Prism.Mvvm, and its view models call RaisePropertyChanged() /
    /// RaisePropertyChanged("Name"); ViewModelBase derives from this.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
