/*
 * Prism event carrying thumbnail bitmap, original size, page index and diff flag.
 */
using Prinovex.Model.Data;
using Prism.Events;
using System.Windows.Media.Imaging;

namespace Prinovex.Model.Events
{
    public sealed class OrderUpdatePageInfo : PubSubEvent<(BitmapSource thumbnail, MSize original_size, int page_index, bool has_diff)>
    {
    }
}
