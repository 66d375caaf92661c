using System.Windows.Controls;
using Prinovex.Frame.Dialog.Setting.Presenter;
using Prinovex.Frame.Dialog.Setting.ViewModel;

namespace Prinovex.Frame.Dialog.Setting.View
{
	/// <summary>
	/// SettingWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class SettingWindow : UserControl
	{
		/// <summary>
		/// The named colour pickers exist only after InitializeComponent returns. When the dialog
		/// service sets the view model, SettingPresenter joins the two before the bindings below
		/// the root see it.
		/// </summary>
		public SettingWindow()
		{
			InitializeComponent();
			DataContextChanged += (s, e) =>
			{
				if (e.NewValue is SettingViewModel vm) SettingPresenter.create(this, vm);
			};
		}
	}
}
