/*
 * Direction values are signs, Left -1, None 0, Right 1, usable as multipliers.
 */
namespace EndlessEngine
{
	public enum E_Direction
	{
		Left = -1,
		None = 0,
		Right = 1,
	}
}
