/*
 * Prism event carrying a nullable LauncherType, so null can be published.
 */
using Prinovex.Frame.Launcher;
using Prism.Events;

namespace Prinovex.Model.Events
{
    public sealed class GoToLauncherEvent : PubSubEvent<LauncherType?>
    {
    }
}
