/*
 * Pause state. Enter stops game time, unloads unused assets, disables input, swaps the HUD for the
 * pause menu and dispatches PAUSED_STATE with true. Exit sets time back to 1, restores the HUD and
 * input, and dispatches false.
 */
using UnityEngine;

using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
	public class UdPausedGameState : UdIGameState
	{
		public const string PAUSED_STATE = "pausedState";

		private bool _previousInputState;
		private float _previousTimeScale;
		
		public void Enter()
		{
			Time.timeScale = 0f;
            //Need a memory clean up operation here to account for multi session app startus
			Resources.UnloadUnusedAssets();
			// Saved so Exit restores input to its state before the pause instead of forcing it on.
			_previousInputState = KoSingleton<EsInputManager>.Instance.Enabled;
			KoSingleton<EsInputManager>.Instance.Enabled = false;
            KoSingletonComponent<UdHudManager>.Instance.ShowHud(false);
            KoSingletonComponent<UdHudManager>.Instance.ShowPauseMenu(true);
			KoEvents.DispatchEvent(PAUSED_STATE, new object[] { true });
		}
		
		public void Exit()
		{
			Time.timeScale = 1f;
			KoSingletonComponent<UdHudManager>.Instance.ShowHud(true);
			KoSingletonComponent<UdHudManager>.Instance.ShowPauseMenu(false);
			KoSingleton<EsInputManager>.Instance.Enabled = _previousInputState;
			KoEvents.DispatchEvent(PAUSED_STATE, new object[] { false });
		}
	}
}
