/*
 * Nine scaling kinds; None, with value zero, is the default.
 */
namespace Prinovex.Model.Manager
{
	public enum ScalingType
	{
		None,
		Auto,
		AutoPlus,
		Three,
		Sublayer,
		Rect,
		Rect2,
		Reset,
		Sublayer2
	}
}
