/*
 * Prism event carrying a single string payload to its subscribers.
 */
using Prism.Events;

namespace Prinovex.Model.Events
{
    public sealed class OpenPrinovexFileEvent : PubSubEvent<string>
    {
    }
}
