using Prism.Events;

namespace Prinovex.Model.Events
{
    /// <summary>
    /// ページ切り替えたら発行されるイベント
    /// </summary>
    public sealed class NotifyPageChange : PubSubEvent<int>
    {
    }
}
