/*
 * Single-method contract for objects that can duck.
 */
namespace EndlessEngine
{
	public interface EsIDucker
	{
		void Duck();
	}
}
