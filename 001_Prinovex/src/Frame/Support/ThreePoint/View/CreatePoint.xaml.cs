/*
 * Code-behind that only loads the UserControl's XAML-defined content through InitializeComponent.
 */
using System.Windows.Controls;

namespace Prinovex.Frame.Support.ThreePoint.View
{
    /// <summary>
    /// CreatePoint.xaml の相互作用ロジック
    /// </summary>
    public partial class CreatePoint : UserControl
    {
        public CreatePoint()
        {
            InitializeComponent();
        }
    }
}
