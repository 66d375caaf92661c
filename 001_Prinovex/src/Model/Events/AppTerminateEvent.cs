/*
 * Payload-free Prism event; subscribers get only the signal, no data.
 */
using Prism.Events;

namespace Prinovex.Model.Events
{
    public sealed class AppTerminateEvent : PubSubEvent
    {
    }
}
