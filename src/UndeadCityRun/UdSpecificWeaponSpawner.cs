/*
 * On Start, instantiates a configured weapon prefab as a child of this object and spawns a pooled
 * highlight effect chosen by weapon type. It then initializes the weapon with the configured
 * damage, durability and type. CopyValues copies those four settings from another spawner.
 */
using UnityEngine;

using PrideLin;

namespace UndeadCityRun
{
    public class UdSpecificWeaponSpawner : MonoBehaviour, KoINestedComponent
    {
        [SerializeField]
        private GameObject _weaponGO;

        [SerializeField]
        private E_WeaponType _weaponType;

        [SerializeField]
        private int _weaponDamages = 1;

        [SerializeField]
        private int _weaponDurability = 5;

        // Use this for initialization
        private void Start()
        {
            KoPooledObject pooledHighlight = null;
            // Any weapon type other than OneHanded gets the two-handed highlight.
            if (_weaponType == E_WeaponType.OneHanded)
            {
                pooledHighlight = KoSingletonComponent<UdFxManager>.Instance.OneHandedHighlight.Spawn<KoPooledObject>(transform, true);
            }
            else
            {
                pooledHighlight = KoSingletonComponent<UdFxManager>.Instance.TwoHandedHighlight.Spawn<KoPooledObject>(transform, true);

            }

            // The prefab must carry a UdWeapon component. Without one, GetComponent returns null
            // and the lines below fail.
            UdWeapon _Weapon = Instantiate(_weaponGO).GetComponent<UdWeapon>();
            _Weapon.transform.SetParentAndResetTransform(transform, true, false);

            UdWeaponSettings _WeaponSettings = new UdWeaponSettings();
            _WeaponSettings.Damages = _weaponDamages;
            // Durability becomes the weapon's total hit count. The defaults give 1 damage and 5
            // hits.
            _WeaponSettings.TotalHits = _weaponDurability;
            _Weapon.Init(_WeaponSettings, pooledHighlight, (int)_weaponType);
        }

        public void CopyValues(KoINestedComponent pOriginal)
        {
            // pOriginal must be a UdSpecificWeaponSpawner. Any other type makes the cast null, and
            // the first field read throws.
            UdSpecificWeaponSpawner _Component = (pOriginal as UdSpecificWeaponSpawner);

            _weaponGO = _Component._weaponGO;
            _weaponType = _Component._weaponType;

            _weaponDamages = _Component._weaponDamages;
            _weaponDurability = _Component._weaponDurability;
        }
    }
}
