/*
 * Holds two RGB values, prev and post, plus a double org_alpha.
 */
namespace Prinovex.Model
{
    public struct ColorInfo
    {
        public RGB prev;
        public RGB post;
        public double org_alpha;
    }
}
