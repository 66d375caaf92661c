/*
 * Prism event whose payload is a PDFPathTuple plus a load_page number.
 */
using Prinovex.Model.Data;
using Prism.Events;

namespace Prinovex.Model.Events
{
    public sealed class GoToThumbnailDialogEvent : PubSubEvent<(PDFPathTuple path, int load_page)>
    {
    }
}
