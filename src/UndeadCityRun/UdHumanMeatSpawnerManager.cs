/*
 * Hands out pooled human meat objects. Each call picks one of the configured pools through a
 * playlisted random index that Awake builds once.
 */
using EndlessEngine;
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
    public class UdHumanMeatSpawnerManager : KoSingletonComponent<UdHumanMeatSpawnerManager>
    {
        [SerializeField]
        private KoPool[] _humanPools;

        private KoPlaylistedRandomNumber _humanPoolPlaylist;

        //--------------------------------------------------

        protected override void Awake()
        {
            base.Awake();

            // The bounds are the first and last pool index.
            _humanPoolPlaylist = new KoPlaylistedRandomNumber(0, _humanPools.Length-1);
        } 
        public UdHumanMeat SpawnMeat()
        {
            int random = _humanPoolPlaylist.Next(false);
            // Spawned with no parent; the caller receives it unparented.
            UdHumanMeat humanMeat = _humanPools[random].Spawn<UdHumanMeat>(null, false);
            return humanMeat;
        }
    } 
}
