/*
 * Payload-free Prism event, a separate type from LoggedInEvent for subscriptions.
 */
using Prism.Events;

namespace Prinovex.Model.Events
{
    public sealed class LoggedOutEvent : PubSubEvent
    {
    }
}
