using System.Windows;
using System.Windows.Controls;

namespace Prinovex.Model.Thubnail.Myadorner
{
    /// <summary>
    /// The line that marks where a dragged thumbnail will be inserted.
    /// </summary>
    public class InsertionCursor : Border
    {
        public InsertionCursor()
        {
            Height = 2;
            Background = SystemColors.HighlightBrush;
            IsHitTestVisible = false;
        }
    }
}
