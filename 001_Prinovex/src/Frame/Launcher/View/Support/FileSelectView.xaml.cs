using Prinovex.Frame.Main.Presenter;
using Prinovex.Frame.Main.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Prinovex.Frame.Launcher.View.Support.FileSelect.support;
using Prinovex.Frame.Dialog.Confirm.Presenter;
using Prinovex.Frame.Launcher.ViewModel.Support;

namespace Prinovex.Frame.Launcher.View.Support
{
    /// <summary>
    /// FileSelectView.xaml の相互作用ロジック
    /// </summary>
    public partial class FileSelectView : UserControl
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileSelectView()
        {
            // The resolutions are added after InitializeComponent, since DpiCombobox exists only
            // after the XAML loads.
            InitializeComponent();
            // SelectedDpi is the index of the chosen item (0: 192dpi, 1: 300dpi, 2: 400dpi), as the
            // stamp size in ProgressPresenter.drawStamp reads it.
            DpiCombobox.Items.Add("192dpi");
            DpiCombobox.Items.Add("300dpi");
            DpiCombobox.Items.Add("400dpi");
            // パス変更をビューモデルへ知らせる
            BeforTextBox.OnChangedPath = () => (DataContext as FileSelectViewModel)?.BeforePathChangedCommand.Execute();
            AfterTextBox.OnChangedPath = () => (DataContext as FileSelectViewModel)?.AfterPathChangedCommand.Execute();
        }

    }
}
