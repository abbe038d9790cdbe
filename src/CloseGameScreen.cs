/*
 * Quits the application, or unregisters this screen from the HUD manager and hides it.
 */
using UnityEngine;

using PrideLin;
using UndeadCityRun;

public class CloseGameScreen : MonoBehaviour
{
	public void CloseGame()
	{
		Application.Quit();
	}

	public void Close()
	{
		KoSingletonComponent<UdHudManager>.Instance.UngregisterObject(gameObject);
		gameObject.SetActive(false);
	}
}
