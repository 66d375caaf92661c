using System.Windows.Controls;
using System.Windows.Media;

namespace Prinovex.Model.Thubnail.Myadorner
{
    /// <summary>
    /// The line that marks where a dragged item will be inserted.
    /// </summary>
    public class InsertionCursor : Border
    {
        public InsertionCursor()
        {
            Height = 3;
            Background = Brushes.DodgerBlue;
            IsHitTestVisible = false;
        }
    }
}
