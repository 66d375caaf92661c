using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Prinovex.Frame.Dialog.ScalingSetting.View {
  ///<summary>
  /// ScalingSettingView.xaml の相互作用ロジック
  ///</summary>
  public partial class ScalingSettingView : UserControl {
    public ScalingSettingView() {
      // Builds the correction choices, the threshold and OK declared in the XAML.
      InitializeComponent();
    }
  }
}
