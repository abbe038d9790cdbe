/*
 * Creates zombie-mode pickups from pools chosen by item type. Awake registers the cash pool with
 * the pool manager under CASH. The public Spawn maps a type to a pool; for tokens it rolls
 * character token settings through the token manager and matches the character name. The private
 * overload then spawns the pickup under the given parent and hands it the highlight effect. A
 * false return means nothing was created, while None returns true without creating anything.
 */
using UnityEngine;
using EndlessEngine;
using System.Collections.Generic;
using PrideLin;

namespace UndeadCityRun
{
    /// <summary>
    /// These values are the indexes into UdZombieItemSpawner's odds array, which casts its pick
    /// straight to this enum.
    /// </summary>
    public enum E_ZombieItemType : int
    {
        FirstAidKit = 0,
        Ammo = 1,
        CharacterToken = 2,
        None = 3
    }

    public class UdZombieItemSpawnerManager : KoSingletonComponent<UdZombieItemSpawnerManager>
    {
        [SerializeField]
        private KoPool _firstAidKitPool;
        [SerializeField]
        private KoPool _cashPool;
        [SerializeField]
        private KoPool _ammoPool;
        [SerializeField]
        private KoPool _johnTokenPool;
        [SerializeField]
        private KoPool _hipsterTokenPool;
        [SerializeField]
        private KoPool _hockeyTokenPool;

        //-----------------

        private static Dictionary<string, int> aim;


        //----------------------------------

        protected override void Awake()
        {
            base.Awake();

            KoSingleton<EndlessEngine.EsPoolManager>.Instance.Register("CASH", _cashPool);
        }

        /// <summary>
        /// Always returns true once the pickup is spawned under pParent; Init receives the
        /// highlight effect.
        /// </summary>
        private bool Spawn(KoPool pPool, Transform pParent, KoPooledObject pFxs)
        {
            UdIZombiePickUp prefab = pPool.Spawn<UdIZombiePickUp>(pParent, true);
            prefab.Init(pFxs);
            return true;
        }
 
        public bool Spawn(Transform pParent, E_ZombieItemType pItemType, KoPooledObject pFxs)
        {
            bool spawned = false;
            KoPool selectedPool = null;

            switch (pItemType)
            {
                case E_ZombieItemType.None:
                    // None counts as success without spawning, so a caller that retries on false
                    // stops.
                    return true;

                case E_ZombieItemType.FirstAidKit:
                    spawned = true;
                    selectedPool = _firstAidKitPool;
                    break;
                case E_ZombieItemType.Ammo:
                    spawned = true;
                    selectedPool = _ammoPool;
                    break;
                case E_ZombieItemType.CharacterToken:
 
                    UdCharacterTokenSettings settings = null;
                    // A failed roll, or a character name other than the three matched below,
                    // leaves spawned false, and the method then returns false without touching any
                    // pool.
                    bool hasSpawned = UdTokenManager.Instance.RollTokenWithoutEmptyWeights(out settings);

                    if (hasSpawned)
                    {
                        switch (settings.CharacterName)
                        {
                            case "John":
                                selectedPool = _johnTokenPool;
                                spawned = true;
                                break;
                            case "Hockey":
                                selectedPool = _hockeyTokenPool;
                                spawned = true;
                                break;
                            case "Hipster":
                                selectedPool = _hipsterTokenPool;
                                spawned = true;
                                break;
                            default:
                                break;
                        }
                    }
                    break;
            }

            if (spawned)
            {
                return Spawn(selectedPool, pParent, pFxs);
            }

            return false;
        }
    }
}
