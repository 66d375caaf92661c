/*
 * Button subclass adding no behavior, so all it shows beyond a Button comes from the style keyed
 * by its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{
    /// <summary>
    /// 保存ボタン
    /// </summary>
    public class SaveFileButton : Button
    {
        static SaveFileButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SaveFileButton), new FrameworkPropertyMetadata(typeof(SaveFileButton)));
        }
    }
}
