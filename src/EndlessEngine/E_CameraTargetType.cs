/*
 * Three camera target modes with explicit values zero to two.
 */
namespace EndlessEngine
{
	public enum E_CameraTargetType
	{
		Run = 0,
		Fixed = 1,
		FreeOffset = 2
	}
}
