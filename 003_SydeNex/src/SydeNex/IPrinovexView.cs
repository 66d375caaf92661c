/*
 * Byte-coded view identifiers; implementing views report theirs through the single ViewCode
 * property.
 */
namespace SydeNex
{
    public enum ViewCodes : byte
    {
        Unknown,
        Splash,
        Lisence,
        Launcher,
        Thumbnail,
        Progress,
        Main,
        Account,
        System,
        License = Lisence,
        MainView = Main,
        Auth = Account,
        /// <summary>
        /// Login counts on from Auth (7), so it gets 8, the same value as System.
        /// </summary>
        Login,
        Regist,
        Another,
    }

    public interface IPrinovexView
    {
        ViewCodes ViewCode { get; }
    }
}
