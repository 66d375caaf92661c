/*
 * Payload-free Prism event, a separate type from AppTerminateEvent for subscriptions.
 */
using Prism.Events;

namespace Prinovex.Model.Events
{
    public sealed class CheckAppTerminateEvent : PubSubEvent
    {
    }
}
