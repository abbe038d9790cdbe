/*
 * Single-method contract for applying a set of render settings.
 */
namespace EndlessEngine
{
	public interface EsIRenderSettings
	{
		void ApplySettings();
	}
}
