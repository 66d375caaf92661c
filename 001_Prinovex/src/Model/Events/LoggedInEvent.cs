/*
 * Payload-free Prism event; subscribers are notified without any accompanying data.
 */
using Prism.Events;

namespace Prinovex.Model.Events
{
    public sealed class LoggedInEvent : PubSubEvent
    {
    }
}
