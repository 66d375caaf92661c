using Prinovex.Model.Data;

namespace Prinovex.Model.Manager
{
    /// <summary>
    /// 画像生成後イベントのハンドラ型
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="args"></param>
    public delegate void CreatedImageEventHandler(object sender, CreatedImageEventArgs args);
}
