using System.ComponentModel;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using Reactive.Bindings;

namespace Core.ViewModel
{
    /// <summary>
    /// ビューモデルのベースクラス
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 後始末で解放する購読
        /// </summary>
        public CompositeDisposable Disposables { get; } = new CompositeDisposable();

        public ReactiveProperty<string> Title { get; } = new ReactiveProperty<string>();

        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void onPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }

        public virtual void cleanUp()
        {
        }

        /// <summary>
        /// 後始末
        /// </summary>
        public virtual void CleanUp()
        {
            cleanUp();
            Disposables.Dispose();
        }
    }
}
