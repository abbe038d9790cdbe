/*
 * A singleton that spawns popup prefabs under its own transform, picked by a string key. Start
 * registers ShowConflict for the "ShowCloudConflictScreen" event, and ShowConflict sends the
 * event's params into ShowPopup with CONFLICT. ShowPopup instantiates and parents the prefab, lets
 * most popups close on an outside tap, then runs per-key setup: the conflict popup gets its
 * context and a close action, the in-progress purchase popup is remembered, and a failed or
 * succeeded popup destroys the remembered one. Unknown keys or unassigned prefabs log an error and
 * return null.
 */
using UnityEngine;
using PrideLin;

using System;


namespace UndeadCityRun
{
public class UdPopupManager : KoSingletonComponent<UdPopupManager>,KoEventListener
{

	public GameObject redeemScreenPrefab;
	public GameObject conflictScreenPrefab;
	public GameObject purchaseInProgressPrefab;
    public GameObject purchaseFailedPrefab;
	public GameObject purchaseSucceededPrefab;
	public GameObject ratePrefab;
    public GameObject simpleWaitPopup;
    public GameObject purchaseCoinPack;

	public const string REDEEM = "redeem";
    public const string CONFLICT = "conflict";
	public const string RATE = "rate";
	public const string PURCHASE_IN_PROGRESS = "purchaseInProgress";
	public const string PURCHASE_FAILED = "purchaseFailed";
	public const string PURCHASE_SUCCEEDED = "purchaseSucceeded";
    public const string SIMPLE_WAIT = "simpleWait";
    public const string PURCHASE_COINPACK = "purchaseCoinPack";

	/// <summary>
	/// Tracks a single in-progress popup; a second PURCHASE_IN_PROGRESS overwrites the reference,
	/// and the earlier popup is left alive.
	/// </summary>
	private GameObject exisitingPopup;

	protected override void Start()
	{
        KoEvents.RegisterEventListener("ShowCloudConflictScreen",this,ShowConflict);
        // The reminder check runs only in the menu state, outside gameplay, and when highscore is
        // true.
        if(UdGameManager.Instance.currentGameState == E_GameState.Menu && !UdGameManager.Instance.InGameplay && UdGameManager.Instance.highscore)
        {
            UdPlayerData.Instance.CheckReminder();
        }
	}

    public void ShowConflict(EventParamsInfo epi)
    {
        ShowPopup(CONFLICT, epi);
    }

	/// <summary>
	/// Only CONFLICT and PURCHASE_COINPACK read epi, at index 0, as a UdPlayFabChangeContext and as
	/// an int.
	/// </summary>
	public GameObject ShowPopup(string screen,EventParamsInfo epi = default(EventParamsInfo))
	{
        // The conflict, in-progress and simple-wait popups clear this flag, so they cannot be
        // dismissed by tapping outside.
        bool canCloseOutside = true;
		GameObject prefab = null;
		GameObject spawned = null;
		switch(screen)
		{
			case REDEEM:
				prefab = redeemScreenPrefab;
				break;
            case CONFLICT:
                prefab = conflictScreenPrefab;
                canCloseOutside =false;
                break;
			case PURCHASE_IN_PROGRESS:
				prefab = purchaseInProgressPrefab;
                canCloseOutside = false;
				break;
			case PURCHASE_FAILED:
				prefab = purchaseFailedPrefab;
				break;
			case PURCHASE_SUCCEEDED:
				prefab = purchaseSucceededPrefab;
				break;
			case RATE:
				prefab = ratePrefab;
				break;
            case SIMPLE_WAIT:
                prefab = simpleWaitPopup;
                canCloseOutside =false;
                break;
            case PURCHASE_COINPACK:
                prefab = purchaseCoinPack;
                break;

			default:
			break;
				
		}

		if(prefab != null)
		{
			spawned =  Instantiate(prefab,this.transform.position,Quaternion.identity) as GameObject;
			// Parenting keeps the local transform values, and the next two lines reset them so the
			// popup sits at the manager's origin at unit scale.
			spawned.transform.SetParent(this.transform,false);
			spawned.transform.localPosition =Vector3.zero;
			spawned.transform.localScale = Vector3.one;
            if(canCloseOutside)
            {
			    UdHudManager.Instance.SetCloseObject(spawned,true);
            }

			switch(screen)
			{
				case REDEEM:
				break;

                case CONFLICT:
                    // Closing the conflict popup through the HUD runs UseLocalSave, so the local
                    // save is kept.
                    spawned.GetComponent<UdPopupCloudConflict>().Init(epi.GetObjectAtIndex<UdPlayFabChangeContext>(0));
                    Action close = spawned.GetComponent<UdPopupCloudConflict>().UseLocalSave;
                    UdHudManager.Instance.SetCloseObject(spawned,close);
                break;

				case PURCHASE_IN_PROGRESS:
					exisitingPopup = spawned;
				break;
				
				case PURCHASE_FAILED:
					// The result popup replaces any tracked in-progress popup; if none is tracked,
					// nothing is destroyed.
					if(exisitingPopup != null)
					{
						Destroy(exisitingPopup);
						exisitingPopup = null;
					}
				break;
				case PURCHASE_SUCCEEDED:
					if(exisitingPopup != null)
					{
						Destroy(exisitingPopup);
						exisitingPopup = null;
					}
				break;
                case PURCHASE_COINPACK:

                    spawned.GetComponent<UdCoinPackPopup>().Init(epi.GetObjectAtIndex<int>(0));
                break;

				default:
				break;
					
			}
		}
		else
		{
			// Also reached for unrecognised keys, since the default case leaves prefab null; the
			// method then returns null.
			KoLogger.LogError("Unable to spawn popup because the prefab for \""+screen+"\" was null");
		}

		return spawned;
	}
}
}
