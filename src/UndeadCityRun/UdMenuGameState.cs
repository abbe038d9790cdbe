/*
 * Menu state that picks the menu camera by game mode. Human mode uses the first-time camera until
 * the tutorial flag is True, then the normal menu camera. Zombie mode uses its own menu camera.
 */
using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
	public class UdMenuGameState : UdIGameState
	{
		public void Enter()
        {
            if (KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Human)
            {
                if (KoSingletonPrefab<UdPlayerData>.Instance.HasDoneTutorial != (int)E_Boolean.True)
                {
                    KoSingleton<EsCameraManager>.Instance.EnableCamera(E_CameraType.Menu_FTUE, false);
                }
                else
                {
                    KoSingleton<EsCameraManager>.Instance.EnableCamera(E_CameraType.Menu, false);
                }
				// The HUD is hidden only when the game manager's current state already reads Menu.
				if(KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.Menu)
				{
					KoSingletonComponent<UdHudManager>.Instance.ShowHud(false);
				}
            }
            else
            {
                KoSingleton<EsCameraManager>.Instance.EnableCamera(E_CameraType.ZombieMenu, false);
            }
		}

		public void Exit()
		{
		}
	}
}
