/*
 * Button subclass with no added logic; overriding DefaultStyleKey makes WPF apply the style
 * defined for OpenFileButton instead of Button's.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{
    /// <summary>
    /// ファイル読み込み用の参照ボタン
    /// </summary>
    public class OpenFileButton : Button
    {
        static OpenFileButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(OpenFileButton), new FrameworkPropertyMetadata(typeof(OpenFileButton)));
        }
    }
}
