/*
 * Lists the file extensions the app treats as its own documents; the array holds one entry,
 * ".mii3".
 */
namespace Prinovex.Model
{
    public static class Definitions
    {
        public static readonly string[] PrinovexExts = {
            ".mii3",
        };
    }
}
