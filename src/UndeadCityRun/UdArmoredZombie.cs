/*
 * Shows and hides armour meshes to match a zombie's remaining health. Armour at index i, whether a
 * single object or a grouped set, stays visible while health is at least i + 2. So a zombie with 1
 * health shows none, and one with 3 health shows the first two. Init sets visibility from the
 * starting health, and BeSmashed hides the entries for the health just lost. ReturnToPool turns
 * the single objects back on before pooling.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
    [System.Serializable]
    public class ZombieArmorSet {
        [SerializeField]
        private GameObject[] _pieces;

        public void EnableArmorPieces()
        {
            for(int i=0;i<_pieces.Length;i++){
                _pieces[i].SetActive(true);
            }
        }

        public void DisableArmorPieces()
        {
            for(int i=0;i<_pieces.Length;i++){
                _pieces[i].SetActive(false);
            }
        }
    }
    public class UdArmoredZombie : UdZombie
    {
        [SerializeField]
        private GameObject[] _armors; // to deactivate when taking hits
        [SerializeField]
        private ZombieArmorSet[] _armorSets; // ZombieArmorSet

        /// /////////////
        // INITIALIZATION
        public override void Init(int pSplineIndex, E_ZombieType pZombieType, int pHealth)
        {
            base.Init(pSplineIndex, pZombieType, pHealth);
            
            for(int i=0;i<_armors.Length;i++){
                // With health 3: index 0 needs 2 and index 1 needs 3, so both show, while index 2
                // needs 4 and is hidden.
                bool active = _health >= i + 2;
                _armors[i].gameObject.SetActive(active);
            }

            for(int i=0;i<_armorSets.Length;i++){
                bool active = _health >= i + 2;
                if (active)
                {
                    _armorSets[i].EnableArmorPieces();
                }
                else
                {
                    _armorSets[i].DisableArmorPieces();
                }
            }
        }

        /// /////////////
        // UPDATE
        public override void ReturnToPool()
        {
            // Only the single armour objects are re-enabled here; armour sets keep their state
            // until the next Init.
            for(int i=0;i<_armors.Length;i++){
                _armors[i].gameObject.SetActive(true);
            }

            base.ReturnToPool();
        }

        /// /////////////
        // SMASH
        public override bool BeSmashed(int pDamages, KoPool pImpactPoolFx, bool pInstantKill)
        {
            // Health is read before the base call subtracts the damage, so the range of lost
            // levels is known afterwards.
            int lastHealth = _health;
            bool dead = base.BeSmashed(pDamages, pImpactPoolFx, pInstantKill);
            if (_armors.Length > 0)
            {
                // Hides one entry for each health level in (new health, old health], starting no
                // lower than 2 because level 1 carries no armour. Example: health 4 dropping to 2
                // hides levels 3 and 4, that is _armors[1] and _armors[2].
                for(int i=Mathf.Max(2, _health+1);i<=lastHealth;i++){
                    _armors[i-2].gameObject.SetActive(false);
                }
            }

            if(_armorSets.Length > 0)
            {
                for(int i=Mathf.Max(2, _health+1);i<=lastHealth;i++){
                    _armorSets[i-2].DisableArmorPieces();
                }
            }
            return dead;
        }

    }
}
