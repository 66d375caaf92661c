/*
 * Code-behind for the license entry control: it loads the XAML layout, whose License and Sub text
 * controls the presenter reads, and reports ViewCodes.License as its fixed view code.
 */
using SydeNex;
using System.Windows.Controls;

namespace Prinovex.Frame.Launcher.View.Support.License.View
{
    /// <summary>
    /// LicenseView.xaml の相互作用ロジック
    /// </summary>
    public partial class LicenseView : UserControl,IPrinovexView
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LicenseView()
        {
            InitializeComponent();
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// 表示状態コードを取得する
        /// </summary>
        public ViewCodes ViewCode
        {
            get { return ViewCodes.License; }
        }
        #endregion
    }
}
