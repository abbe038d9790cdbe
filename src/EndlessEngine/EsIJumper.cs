/*
 * Jump contract with separate start, hold and stop calls.
 */
namespace EndlessEngine
{
	public interface EsIJumper
	{
		void Jump();

		void HoldJump();

		void StopJump();
	}
}
