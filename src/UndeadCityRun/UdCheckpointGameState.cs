/*
 * Game state for reaching a checkpoint. Enter halts the run by stopping the spline mover, input,
 * power-ups and speed increase, then shows the checkpoint panel and shopping pose. Exit turns
 * input and power-ups back on, lets the game manager handle passing the checkpoint and restores
 * the pause button. The speed-lines effect is remembered on Enter and replayed on Exit only if it
 * was playing.
 */
using UnityEngine;
using EndlessEngine;

using Quavarel;
using PrideLin;

namespace UndeadCityRun
{
	public class UdCheckpointGameState : UdIGameState
	{
		private bool _showingSpeedLines = false;

		public void Enter()
		{
            // Read before the Stop call below, so it records whether the lines were playing on
            // arrival.
            _showingSpeedLines = KoSingletonPrefab<UdGameManager>.Instance.Character.SpeedLines.isPlaying;
			KoSingletonPrefab<UdGameManager>.Instance.Character.SpeedLines.Stop();
			KoSingletonComponent<UdHudManager>.Instance.ShowPauseButton(false);
			KoSingletonComponent<EsLevelManager>.Instance.SplineMover.SnapToSpline(0);
			KoSingletonComponent<EsLevelManager>.Instance.SplineMover.enabled = false;
			KoSingleton<EsInputManager>.Instance.Enabled = false;
			KoSingletonPrefab<UdGameManager>.Instance.ReachCheckpoint();
			KoSingletonComponent<UdHudManager>.Instance.ShowCheckpointPanel(true);
			KoSingletonComponent<UdPowerUpManager>.Instance.Enabled = false;
            KoSingletonPrefab<UdGameManager>.Instance.EnableSpeedIncreaser(false);
            KoSingletonComponent<EsLevelManager>.Instance.SplineMover.Speed = 0;
            KoSingletonPrefab<UdGameManager>.Instance.Character.IsShopping(true);
		}

		public void Exit()
		{
			KoSingleton<EsInputManager>.Instance.Enabled = true;
			UdGameManager gameManager = KoSingletonPrefab<UdGameManager>.Instance;
			gameManager.OnPassCheckpoint();
			KoSingletonComponent<UdPowerUpManager>.Instance.Enabled = true;
			KoSingletonComponent<UdHudManager>.Instance.ShowPauseButton(true);
			if(_showingSpeedLines)
			{
				KoSingletonPrefab<UdGameManager>.Instance.Character.SpeedLines.Play();
			}
		}
	}
}
