/*
 * Payload-free Prism event; subscribers receive the signal with no data.
 */
using Prism.Events;

namespace Prinovex.Model.Events
{
    public sealed class ReloadSystemEvent : PubSubEvent
    {
    }
}
