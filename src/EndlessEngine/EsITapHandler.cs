/*
 * Single-method contract for receiving single-tap input.
 */
namespace EndlessEngine
{
	public interface EsITapHandler
	{
		void Tap();
	}
}
