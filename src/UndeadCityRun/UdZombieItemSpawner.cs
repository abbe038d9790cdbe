/*
 * Spawns at most one pickup at this object's position when it starts, choosing the item type by
 * weighted odds. Pick turns the per-type odds into a weighted draw, and the result is cast to
 * E_ZombieItemType, so the odds follow that enum's order. For a real item, a highlight effect is
 * taken from the fx manager and its shaders are loaded. The effect and the type are then passed to
 * UdZombieItemSpawnerManager.Spawn, which creates the pickup under this transform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
    /// <summary>
    /// Prefabs can be animated to confuse with normal drops.
    /// </summary>
    public class UdZombieItemSpawner : MonoBehaviour, PrideLin.KoINestedComponent
    {        
        /// <summary>
        /// One weight per enum value, limited to 0 through 100 in the inspector; a type with weight
        /// 0 is never picked.
        /// </summary>
        [SerializeField]
        [HideInInspector]
        [Range(0, 100)]
        private int[] _itemTypeOdds; 

        //------------------------------------------------

        // Use this for initialization
        void Start()
        {
            // Every case returns except a character token roll that finds no token, which draws
            // again.
            bool hasSpawned = false;

            do
            {
                int pickedType = Pick(_itemTypeOdds);
                E_ZombieItemType type = (E_ZombieItemType) pickedType;

                switch (type)
                {
                    case E_ZombieItemType.None: 
                        return;

                    case E_ZombieItemType.FirstAidKit: 
                        KoPooledObject fakFxs = null;
                        fakFxs = KoSingletonComponent<UdFxManager>.Instance.CashHighlight.Spawn<KoPooledObject>(this.transform, true);
                        ApplySettings(fakFxs);
                        hasSpawned = UdZombieItemSpawnerManager.Instance.Spawn(this.transform, E_ZombieItemType.FirstAidKit, fakFxs);
                        return;

                    case E_ZombieItemType.Ammo: 
                        KoPooledObject ammoFxs = null;
                        ammoFxs = KoSingletonComponent<UdFxManager>.Instance.AmmoHighlight.Spawn<KoPooledObject>(this.transform, true);
                        ApplySettings(ammoFxs);
                        hasSpawned = UdZombieItemSpawnerManager.Instance.Spawn(this.transform, E_ZombieItemType.Ammo, ammoFxs);
                        return;

                    case E_ZombieItemType.CharacterToken: 
                        KoPooledObject tokenFxs = null;
                        tokenFxs = KoSingletonComponent<UdFxManager>.Instance.CashHighlight.Spawn<KoPooledObject>(this.transform, true);
                        ApplySettings(tokenFxs);
                        hasSpawned = UdZombieItemSpawnerManager.Instance.Spawn(this.transform, E_ZombieItemType.CharacterToken, tokenFxs);
                        if (!hasSpawned)
                        {
                            // The highlight was spawned before the token roll, so it goes back to
                            // its pool before the next draw, which may pick a different type.
                            tokenFxs.ReturnToPool();
                        }
                        break;
                }
            }
            while(!hasSpawned);
        }

        /// <summary>
        /// Builds a list that holds each index once per unit of its weight and picks one entry
        /// uniformly. For example, odds {10, 30, 0, 60} give a 100-entry list, so index 1 (Ammo)
        /// comes up 30 times in 100 and index 2 never.
        /// </summary>
        private int Pick(int[] pOdds)
        {
            List<int> weightedTypes = new List<int>();
            for (int i = 0; i < pOdds.Length; i++)
            {
                // A negative weight adds no entries, the same as 0.
                for (int j = 0; j < pOdds[i]; j++)
                {
                    weightedTypes.Add(i);
                }
            }
            // The integer overload of Range excludes the upper bound, so the index stays inside
            // the list.
            var random = UnityEngine.Random.Range(0, weightedTypes.Count);
            return weightedTypes[random];
        }

        private void ApplySettings(KoPooledObject pPooledObject)
        {
            KoAssetBundleLoader.LoadShaders(pPooledObject.gameObject);
        }

        #region IMitable

        public void CopyValues(KoINestedComponent pOriginal)
        {
            UdZombieItemSpawner original = pOriginal as UdZombieItemSpawner;

            _itemTypeOdds = new int[original._itemTypeOdds.Length];
            // Copies into a new array so that later edits to either instance's odds stay separate.
            original._itemTypeOdds.CopyTo(_itemTypeOdds, 0);
        }

        #endregion
    }
}
