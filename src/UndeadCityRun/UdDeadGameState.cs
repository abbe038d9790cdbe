/*
 * Death state. Enter turns input off. Zombie mode then ends the run at once. Other modes start a
 * coroutine on the game manager that shows the save-me panel two seconds later, passing whether a
 * revive video was watched.
 */
using System.Collections;
using UnityEngine;

using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
	public class UdDeadGameState : UdIGameState
	{
		public void Enter()
		{
            KoSingleton<EsInputManager>.Instance.Enabled = false;
			UdGameManager gameManager = KoSingletonPrefab<UdGameManager>.Instance;
            
			if (gameManager.GameMode == E_GameMode.Zombie)
			{
				gameManager.EndRun();
			}
			else
			{
				gameManager.StartCoroutine(DelayedSaveMePanel(gameManager));
			}
		}

		private IEnumerator DelayedSaveMePanel(UdGameManager _gamemanager)
		{
			yield return new WaitForSeconds(2f);
			KoSingletonComponent<UdHudManager>.Instance.ShowSaveMePanel(true, _gamemanager.HasWatchedReviveVideo);
		}

		public void Exit()
		{
		}
	}
}
