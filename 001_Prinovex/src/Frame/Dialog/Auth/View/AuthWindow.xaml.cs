/*
 * Code-behind for the account window. It reports ViewCodes.Auth as its view code and handles a
 * clickable link text that opens a web page and shows a hand cursor while hovered.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using SydeNex;

namespace Prinovex.Frame.Dialog.Auth.View
{
    /// <summary>
    /// AuthWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AuthWindow : Window,IPrinovexView
    {
		public ViewCodes ViewCode { get { return ViewCodes.Auth; } }
		public AuthWindow()
        {
            InitializeComponent();
        }

        // リンクテキストクリック時の処理
        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Process.Start("http://vendor.example/"); // ブラウザ起動&ページ遷移
        }
        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            // テキスト上にマウスがきたら見た目が手の形になるように
            Mouse.OverrideCursor = Cursors.Hand; // マウスの形を変更
            
        }
        private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            // テキスト上からマウスが離れたら見た目を戻す
            Mouse.OverrideCursor = Cursors.Arrow; // マウスの形を戻す
        }
    }
}
