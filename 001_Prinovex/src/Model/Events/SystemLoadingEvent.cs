/*
 * Prism event carrying a single bool payload to its subscribers.
 */
using Prism.Events;

namespace Prinovex.Model.Events
{
    public sealed class SystemLoadingEvent : PubSubEvent<bool>
    {
    }
}
