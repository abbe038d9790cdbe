/*
 * Single-method contract for objects exposing a Clean operation.
 */
namespace EndlessEngine
{
	public interface EsICleaner
	{
		void Clean();
	}
}
