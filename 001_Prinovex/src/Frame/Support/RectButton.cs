/*
 * Internal Button subclass; its only code registers its own type as the key for its default style.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{
    /// <summary>
    /// 矩形ボタン
    /// </summary>
    class RectButton : Button
    {
        static RectButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RectButton), new FrameworkPropertyMetadata(typeof(RectButton)));
        }
    }
}
