/*
 * Adds this game's save settings to the Ko serialization manager: one backup level, a 60-second
 * cloud save delay, the build version as save version, and file paths under Unity's persistent
 * data folder. Before each save, the player's UUID is compared with the one seen earlier. A change
 * locks the save lock and dispatches UUID_CHANGED instead of adopting the new id. Cloud saving
 * goes through the PlayFab manager, which Initialize assigns as CloudSaveSource.
 */
using Quavarel;
using Quavarel.Managers;
using System;
using System.Collections.Generic;
using UnityEngine;
using UndeadCityRun;

//This class extends KoSerializationManager to add additional behaviors and specializations.
public class UdSerializationManager : KoSerializationManager
{ 

    public const string UUID_CHANGED = "UUIDChanged";

    /// <summary>
    /// Set only while empty, by the first check that sees a UUID; once non-empty it is kept, and
    /// any later different UUID counts as a change.
    /// </summary>
    public string previousUUID; //Check against UUID in PlayerData, in case the UUID changes

    public UdSerializationManager()
    {
    }

    /// <summary>
    /// With depth 1, GetSavePath yields one backup file beside the main one, ending in ".dat.bak1".
    /// </summary>
    public override int MaximumRedundantDepth
    {
        get
        {
            return 1;
        }
    }

    public override double CloudSaveDelaySeconds
    {
        get
        {
            return 60.0;
        }
    }

    //The version for this particular save data format.
    public override PrideLin.Version SaveVersion
    {
        get
        {
            return UdBuildConstants.buildVersion;
        }
    }

    public override int LoadPrority
    {
        get
        {
            return 2;
        }
    }

    public override string SavePath(int redundantDepth = 0)
    {
        return GetSavePath(redundantDepth, false);
    }

    /// <summary>
    /// Resets lastSavedCloudTime to DateTime's default, its earliest value, then runs the main save
    /// at depth 0 with its UUID check.
    /// </summary>
    public void SaveToLocalAndCloud()
    {
        lastSavedCloudTime = new DateTime();
        Save(0);
    }

    public override bool Save(int redundantDepth = 0)
    {
        // Runs on every save at any depth, before the base class writes.
        CheckUUIDForChanges();

        return base.Save(redundantDepth);
    }

    public void CheckUUIDForChanges()
    {
        var currentUUID = UdPlayerData.UUID;
        // Nothing is checked while there is no save lock or it is already locked, so a UUID change
        // is only reported while the lock is open.
        if (SaveLock != null && !SaveLock.IsLocked)
        {
            // Example: previousUUID "a" with current "b" locks and dispatches; previousUUID empty
            // with current "b" just records "b".
            if (previousUUID != currentUUID && !string.IsNullOrEmpty(previousUUID))
            {
                //UUID has changed, lock the save
                SaveLock.Lock(this);

                KoLogger.Log(LOG_CATEGORY, string.Format("[UdSerializationManager] UUID has changed from \"{0}\" to \"{1}\"", previousUUID, currentUUID));

                //Signal an event
                KoEvents.DispatchEvent(UUID_CHANGED, previousUUID, currentUUID);
            }
            else if(previousUUID != currentUUID)
            {
                previousUUID = currentUUID;
            }
        }
    }

    public static string GetSavePath(int redundantDepth, bool editor)
    {
        string savePath = string.Empty;

        // Depth 0 gives "<persistentDataPath>/SaveFormat001.dat"; depth 2 gives
        // "<persistentDataPath>/SaveFormat001.dat.bak2", the depth filling the {2} slot.
        if (redundantDepth == 0)
        {
            savePath = string.Format("{0}/SaveFormat001.dat", Application.persistentDataPath, UdPlayerData.UUID);
        }
        else
        {
            savePath = string.Format("{0}/SaveFormat001.dat.bak{2}", Application.persistentDataPath, UdPlayerData.UUID, redundantDepth);
        }

        return savePath;
    }

    //Access point for the singleton
    public static UdSerializationManager Get
    {
        get
        {
            return KoSingletonManager<KoSerializationManager>.Get as UdSerializationManager;
        }
    }

    public static UdSerializationManager GetAsIs
    {
        get
        {
            return KoSingletonManager<KoSerializationManager>.GetAsIs as UdSerializationManager;
        }
    }


    protected override void Initialize()
    {
        // Set before base.Initialize, so the PlayFab manager is already the cloud source when the
        // base setup runs.
        this.CloudSaveSource = KoSingletonManager<UdPlayFabManager>.Get;

        base.Initialize();
    }


    protected override DateTime GetSavedTime(Dictionary<string, string> database)
    {
        // A null database gives the default DateTime, which is also the fallback passed to
        // LoadDateTime for the "lastSaveTime" entry.
        DateTime lastSaveTime = new DateTime();

        if (database != null)
        {
            //Attempt to parse the last saved time
            KoLoadingContext loadingContext = new KoLoadingContext(database);
            lastSaveTime = loadingContext.LoadDateTime("lastSaveTime", new DateTime());
        }

        return lastSaveTime; 
    }
}
