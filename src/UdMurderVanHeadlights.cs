/*
 * Shows one damage-stage object from a list according to how full the murder-van HUD bar is. It
 * does this only while the game is in the MurderVan state and hides every stage otherwise. Start
 * looks up the HUD and hides all stages; Update re-evaluates the bar every frame.
 */
using UnityEngine;
using PrideLin;
using UndeadCityRun;
using System.Collections.Generic;

public class UdMurderVanHeadlights : MonoBehaviour {
	

	public GameObject headlights;
	public List<GameObject> damageLevels;

    private UdHudPowerUp murdervanHUD;

	// Use this for initialization
	void Start () {
	    murdervanHUD = KoSingletonComponent<UdHudManager>.Instance.GetHudPowerUpMurderVan();	
        SettingDamageLevel(-1);
    }
	
	// Update is called once per frame
	void Update () {
        if (KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.MurderVan)
        {
	        if (murdervanHUD != null)
            {
                // Worked values: fill 0.5 shows stage 0, 0.35 shows stage 1 and 0.25 shows stage
                // 2. Fills of exactly 0.4 or 0.3, or of 0.22 and below, match no branch, so the
                // previously shown stage stays.
                if (murdervanHUD.barFillAmount() >= 0.6f)
                    SettingDamageLevel(-1);
                else if (murdervanHUD.barFillAmount() < 0.6f && murdervanHUD.barFillAmount() > 0.4f)
                    SettingDamageLevel(0);
                else if (murdervanHUD.barFillAmount() < 0.4f && murdervanHUD.barFillAmount() > 0.3f)
                    SettingDamageLevel(1);
                else if (murdervanHUD.barFillAmount() < 0.3f && murdervanHUD.barFillAmount() > 0.22f)
                    SettingDamageLevel(2);
            }
        }
        else
            SettingDamageLevel(-1);
	}

	/// <summary>
	/// Activates only the entry whose index equals level and deactivates every other one, so -1
	/// hides all. SetActive is called only when an object's state would change.
	/// </summary>
	private void SettingDamageLevel(int level)
	{
		for (int i = 0; i < damageLevels.Count; i++)
		{
			if(i == level)
			{
				if(damageLevels[i].activeSelf == false)
					damageLevels[i].SetActive(true);
			}
			else
			{
				if(damageLevels[i].activeSelf == true)
					damageLevels[i].SetActive(false);
			}
		}
	}
}
