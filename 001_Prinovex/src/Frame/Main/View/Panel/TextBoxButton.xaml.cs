/*
 * WPF user control whose constructor builds its visual tree from the paired XAML markup.
 */
using Prinovex.Frame.Support;
using System.Windows.Controls;

namespace Prinovex.Frame.Main.View.Panel {
    public partial class TextBoxButton : UserControl {
        public TextBoxButton() {
            InitializeComponent();
        }
    }
}
