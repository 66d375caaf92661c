/*
 * Reports the fixed ViewCodes.Splash code through the IPrinovexView contract.
 */
using SydeNex;

namespace Prinovex.Frame.Splash
{
    /// <summary>
    /// スプラッシュ画面。応答の解析エラーでは発生元の画面コードとして使われる
    /// </summary>
    public class SplashView : IPrinovexView
    {
        public ViewCodes ViewCode => ViewCodes.Splash;
    }
}
