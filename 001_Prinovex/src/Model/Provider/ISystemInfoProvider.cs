/*
 * Supplies the application's version as a read-only string.
 */
namespace Prinovex.Model.Provider
{
    public interface ISystemInfoProvider
    {
        string AppVersion { get; }
    }
}
