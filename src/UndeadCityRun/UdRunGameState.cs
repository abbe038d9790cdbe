/*
 * Run state: switches to the run camera and shows the HUD; Exit does nothing.
 */
using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
	public class UdRunGameState : UdIGameState
	{
		public void Enter()
		{
			KoSingleton<EsCameraManager>.Instance.EnableCamera(E_CameraType.Run, false);
			KoSingletonComponent<UdHudManager>.Instance.ShowHud(true);
		}

		public void Exit()
		{	
		}
	}
}
