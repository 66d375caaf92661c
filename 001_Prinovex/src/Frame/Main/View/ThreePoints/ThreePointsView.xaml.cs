/*
 * User control code-behind whose constructor only loads the layout defined in its XAML file.
 */
using System.Windows.Controls;

namespace Prinovex.Frame.Main.View.ThreePoints
{
    /// <summary>
    /// ThreePointsView.xaml の相互作用ロジック
    /// </summary>
    public partial class ThreePointsView : UserControl
    {
        public ThreePointsView()
        {
            InitializeComponent();
        }
    }
}
