/*
 * Zone picker with identifier, start and stop, integer pick, and self-copy.
 */
namespace EndlessEngine
{
	public interface EsIZonePicker
	{
		string GUID { get; }

		void Start();

		void Stop();

		int PickZone (bool pIsFirstPath);

		EsIZonePicker CreateNewPicker();
	}
}
