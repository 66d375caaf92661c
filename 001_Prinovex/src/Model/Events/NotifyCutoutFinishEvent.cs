/*
 * Payload-free Prism event; publishing it notifies subscribers without data.
 */
using Prism.Events;

namespace Prinovex.Model.Events
{
    public sealed class NotifyCutoutFinishEvent : PubSubEvent
    {
    }
}
