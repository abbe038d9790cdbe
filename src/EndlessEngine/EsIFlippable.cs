/*
 * Single-method contract for objects that can be flipped.
 */
namespace EndlessEngine
{
	public interface EsIFlippable
	{
		void Flip();
	}
}
