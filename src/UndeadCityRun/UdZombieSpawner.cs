/*
 * Spawns one pooled zombie when the spawner starts. It takes a zombie from the pool for its type,
 * snaps it to the spawner's transform, reparents it under the world parent, and turns it 180
 * degrees if it asks to rotate on start. It then picks a health and calls Init. Flip negates the
 * spline index, and CopyValues copies index and type from another spawner.
 */
using UnityEngine;
using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
    public class UdZombieSpawner : MonoBehaviour, EsIFlippable, KoINestedComponent
    {
        /// <summary>
        /// The Spline index.
        /// </summary>
        [SerializeField]
        private int _splineIndex;

        /// <summary>
        /// The type of zombie to spawn.
        /// </summary>
        [SerializeField]
        private E_ZombieType _zombieType;

        public E_ZombieType ZombieType => _zombieType;

        private void Start()
        {
            // A missing manager or pool is only logged; execution still reaches the Spawn call.
            if(KoSingletonPrefab<UdZombiePoolManager>.Instance == null)
            {
                Debug.Log("Zombie Pool Manager is null");
            }
            else if (KoSingletonPrefab<UdZombiePoolManager>.Instance[_zombieType] == null)
            {
                Debug.Log("Zombie Pool for type: " + _zombieType + " is null");
            }
            var zombie = KoSingletonPrefab<UdZombiePoolManager>.Instance[_zombieType].Spawn<UdZombie>(null);

            if(zombie != null)
            {
                zombie.spawner = this;
                // The zombie is snapped to the spawner first, then reparented; setting parent this
                // way keeps the world position.
                zombie.transform.SetParentAndResetTransform(transform, true, false);
                zombie.transform.parent = KoSingletonComponent<EsLevelManager>.Instance.WorldParent;

                if (zombie.RotateOnStart)
                {
                    zombie.transform.eulerAngles += Vector3.up * 180f;
                }

                int health = 1;
                if(_zombieType == E_ZombieType.Armor || _zombieType == E_ZombieType.Tall || _zombieType == E_ZombieType.Regular)
                {
                    var odds = KoSingletonPrefab<UdGameManager>.Instance.ZombieHealthOdds;
                    // Only Armor, Tall and Regular roll from the odds; other types keep 1. If
                    // every weight is zero, Pick returns -1.
                    health = odds.Pick();
                    if(_zombieType == E_ZombieType.Armor)
                    {
                        // Armor gets one extra point, capped at 4: a pick of 4 becomes 5, then 4,
                        // and a pick of 1 becomes 2.
                        health += 1;
                        if (health > 4)
                        {
                            health = 4;
                        }
                    }
                }

                zombie.Init(_splineIndex, _zombieType, health);
            }
        }

        public void CopyValues(KoINestedComponent pOriginal)
        {
            // pOriginal must be a UdZombieSpawner; otherwise the as-cast yields null and the field
            // reads fail.
            var original = pOriginal as UdZombieSpawner;
            _splineIndex = original._splineIndex;
            _zombieType = original._zombieType;
        }

        public void Flip()
        {
            // Negating mirrors the lane; an index of 0 stays 0.
            _splineIndex *= -1;
        }
    }
}
