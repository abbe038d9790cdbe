/*
 * Button handler that asks the game manager to restart, passing true.
 */
using UnityEngine;

using PrideLin;
using UndeadCityRun;

public class ClearSaveScreen : Quavarel.KoBaseMonoBehaviour
{
	public void ClearSave()
	{
		KoSingletonPrefab<UdGameManager>.Instance.RestartGame(true);
	}
}
