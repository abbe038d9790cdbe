using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
    public class UdZombiePoolManager : KoSingletonPrefab<UdZombiePoolManager>
    {
        /// <summary>
        /// by type
        /// </summary>
        [SerializeField, HideInInspector]
        private KoPool[] _zombiePools;

        /// <summary>
        /// The zombie pool corresponding to a zombie type index
        /// </summary>
        /// <param name="pZombieType">The zombie type</param>
        public KoPool this[E_ZombieType pZombieType]
        {
            get
            {
                // Indexed by the enum's integer value, so pools must be ordered as E_ZombieType
                // declares them.
                return _zombiePools[(int)pZombieType];
            }
        }
    }
}
