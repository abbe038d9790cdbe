/*
 * A scene launcher whose pre-start step waits one frame at a time until player data is
 * initialized. It then sets the level manager's start index override to 2 for players whose
 * HasDoneTutorial value is 1.
 */
using UnityEngine;
using System.Collections;
using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
    public class UdIntro : KoSceneLauncher
    {
        protected override IEnumerator PreStart()
        {
            UdPlayerData playerData = KoSingletonPrefab<UdPlayerData>.Instance;

            while (!playerData.Initialized)
            {
                yield return null;
            }

            //if player has done tutorial, start at beginning
            if (playerData.HasDoneTutorial == 1)
            {
                KoSingletonComponent<EsLevelManager>.Instance.StartIndexOverride = 2;
            }
        }
    }
}
