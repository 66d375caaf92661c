/*
 * Payload-free Prism event; subscribers receive the notification with no data.
 */
using Prism.Events;

namespace Prinovex.Model.Events
{
    public sealed class GoToMainWindowEvent : PubSubEvent
    {
    }
}
