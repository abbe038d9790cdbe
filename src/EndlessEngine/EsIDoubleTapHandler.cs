/*
 * Single-method contract for receiving double-tap input.
 */
namespace EndlessEngine
{
	public interface EsIDoubleTapHandler
	{
		void DoubleTap();
	}
}
