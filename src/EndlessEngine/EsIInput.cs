/*
 * Input source contract: registration, enable and disable, stopping, and enabled query.
 */
namespace EndlessEngine
{
	public interface EsIInput
	{
		void RegisterInput();
		
		void UnregisterInput();
		
		void Enable();

		void Disable();

		void Stop();

		bool IsEnabled();
	}
}
