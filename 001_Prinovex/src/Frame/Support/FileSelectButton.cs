/*
 * Button subclass with no logic of its own; WPF takes its whole look from a theme style keyed to
 * its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Frame.Support
{
    /// <summary>
    /// ファイル選択ボタン
    /// </summary>
    public class FileSelectButton : Button
    {
        static FileSelectButton()
        {

            DefaultStyleKeyProperty.OverrideMetadata(typeof(FileSelectButton), new FrameworkPropertyMetadata(typeof(FileSelectButton)));
        }
    }
}
