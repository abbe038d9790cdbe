/*
 * Camera modes numbered zero to nine, including three numbered MurderVanIntro stages.
 */
namespace EndlessEngine
{
	public enum E_CameraType
	{
		Start = 0,
		Run = 1,
		Death = 2,
		Menu = 3,
        MurderVan = 4,
        ZombieMenu = 5,
        MurderVanIntro1 = 6,
        MurderVanIntro2 = 7,
        MurderVanIntro3 = 8,
        Menu_FTUE = 9
	}
}
