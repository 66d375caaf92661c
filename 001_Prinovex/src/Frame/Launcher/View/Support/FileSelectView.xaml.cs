using Prinovex.Frame.Main.Presenter;
using Prinovex.Frame.Main.ViewModel;
using Prinovex.Model.Source;
using Prinovex.Model.Util;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Prinovex.Frame.Dialog.Help.Presenter;
using Prinovex.Frame.Launcher.View.Support.FileSelect.support;
using Prinovex.Frame.Dialog.Confirm.Presenter;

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
            // These items are plain strings, so any reader must parse the number out of the "dpi"
            // text.
            DpiCombobox.Items.Add("192dpi");
            DpiCombobox.Items.Add("300dpi");
            DpiCombobox.Items.Add("400dpi");
        }

    }
}
