/*
 * Two values, Prev and Post, naming steps in the three-points flow.
 */
namespace Prinovex.Frame.Main.Presenter
{
    internal enum ThreePointsSteps
    {
        Prev,
        Post,
    }
}
