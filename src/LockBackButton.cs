/*
 * Holds the HUD manager's back-button lock for as long as this object exists. It locks in Awake
 * and unlocks in OnDestroy, using itself as the key.
 */
using UnityEngine;

using PrideLin;
using UndeadCityRun;

public class LockBackButton : Quavarel.KoBaseMonoBehaviour
{
    protected override void Awake()
    {
        base.Awake();

        if (KoSingletonComponent<UdHudManager>.Exists && KoSingletonComponent<UdHudManager>.Get.backButtonLock != null)
        {
            KoSingletonComponent<UdHudManager>.Get.backButtonLock.Lock(this);
        }
        else
        {
            KoLogger.LogError("[LockBackButton] Could not lock back button");
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (KoSingletonComponent<UdHudManager>.Exists && KoSingletonComponent<UdHudManager>.Get.backButtonLock != null)
        {
            // Unlock receives the same instance that Awake passed to Lock; if the HUD manager or
            // its lock is gone by then, only an error is logged.
            KoSingletonComponent<UdHudManager>.Get.backButtonLock.Unlock(this);
        }
        else
        {
            KoLogger.LogError("[LockBackButton] Could not unlock back button");
        }
    }
}
