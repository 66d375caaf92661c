using Prism.Events;

namespace Prinovex.Model.Events
{
    /// <summary>
    /// モード切り替え画面に切り替わったら発行するイベント
    /// </summary>
    public sealed class NotifyModeChange : PubSubEvent<EditType>
    {

    }
}
