using System;
using System.Windows;
using System.Windows.Input;

namespace Prinovex.Frame.Dialog.Thumbnail.View.PageSelect
{
    /// <summary>
    /// PageSelectWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class PageSelectWindow : Window
    {
        public PageSelectWindow()
        {
            InitializeComponent();
        }
        public Action<string> ValueChanged { get; set; }

        private void TextBox_KeyUp(object sender, KeyEventArgs e)
        {
            // Runs on every key release, once the key has reached the text, and passes the raw,
            // unparsed text, so empty or non-numeric input reaches the handler unchanged.
            ValueChanged?.Invoke(PageText.Text);
        }
    }
}
