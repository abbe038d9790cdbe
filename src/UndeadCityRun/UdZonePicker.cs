/*
 * Counts zones as the level asks for them and forces special zones by name. Once
 * ZonesBeforeCheckpoint is exceeded, it returns the checkpoint zone, raises the tier, pulls back
 * the chasing zombies and restarts the count. At exactly ZonesBeforeMurderVan it returns the van
 * start zone once. Every other call returns -1.
 */
using EndlessEngine;
using PrideLin;
using UnityEngine;
using System;

namespace UndeadCityRun
{
	public class UdZonePicker : EsIZonePicker
	{
	    /// <summary>
	    /// Each picker, including copies made by CreateNewPicker, gets its own new GUID.
	    /// </summary>
	    private string guid = string.Empty;
        public string GUID { get { return guid; } }
		private const string CHECKPOINT_ZONE_NAME = "Turn";
        private int _zonePassed = 0;
		private const string MURDERVAN_ZONE_NAME = "VAN_START";
        private bool _choosingMurderVan;

        public UdZonePicker()
	    {
	        guid = System.Guid.NewGuid().ToString();
	    }

		/// <summary>
		/// Pick a zone to build in the next 'section'.
		/// </summary>
		/// <param name="pIsFirstPath"> is true if this is the first path in the section.</param>
		/// <returns></returns>
		public int PickZone(bool pIsFirstPath)
		{
            int index = -1;

            UdGameManager gameManager = KoSingletonPrefab<UdGameManager>.Instance;
            // Zombie mode and an active van sequence neither count zones nor force any zone.
            if (gameManager.GameMode == E_GameMode.Zombie || gameManager.currentGameState == E_GameState.MurderVan)
                return index;

            _zonePassed++;
		    int zonesBeforeCheckpoint = gameManager.ZonesBeforeCheckpoint;
            int zonesBeforeMurderVan = gameManager.ZonesBeforeMurderVan;
            // With a checkpoint limit of 5, the sixth call after a reset returns the checkpoint;
            // with a van limit of 3, the third call returns the van zone.
            if (_zonePassed > zonesBeforeCheckpoint)
			{
			    _choosingMurderVan = false;
				gameManager.IncrementTier();
                _zonePassed = 0;
                index = ConfirmIndex(KoSingletonComponent<EsLevelManager>.Instance.GetZoneForName(CHECKPOINT_ZONE_NAME), CHECKPOINT_ZONE_NAME);
                ChasingZombiesManager.Instance.PullbackZombies();
			}
            else if (zonesBeforeMurderVan > 0 && _zonePassed == zonesBeforeMurderVan)
            {
                if (!_choosingMurderVan)
                {
                    _choosingMurderVan = true;
                    index = ConfirmIndex(KoSingletonComponent<EsLevelManager>.Instance.GetZoneForName(MURDERVAN_ZONE_NAME), MURDERVAN_ZONE_NAME);
				}
            }
            else
            {
                _choosingMurderVan = false;
            }

			return index;
		}

	    private int ConfirmIndex(int index, string zoneName)
	    {
	        int index2 = index;
	        // A name missing from the level manager is logged and still returned as -1.
	        if (index == -1)
	        {
	            Debug.LogError("Could not find index for name '" + zoneName + "'");
	            index2 = -1;
	        }
	        return index2;
	    }

	    public EsIZonePicker CreateNewPicker()
		{
			UdZonePicker picker = new UdZonePicker();
            // The copy keeps the zone count but not the van flag.
            picker._zonePassed = _zonePassed;
            return picker;
		}

		public void Start()
		{

		}

		public void Stop()
		{
			_zonePassed = 0;
		}
	}
}
