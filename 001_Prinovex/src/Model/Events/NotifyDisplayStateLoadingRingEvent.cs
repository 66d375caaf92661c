/*
 * Prism event carrying a status flag and a description string together.
 */
using Prism.Events;

namespace Prinovex.Model.Events
{
    public sealed class NotifyDisplayStateLoadingRingEvent : PubSubEvent<(bool status, string description)>
    {
    }
}
