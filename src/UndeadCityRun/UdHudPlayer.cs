/*
 * Drives the player's heads-up display: a weapon panel with durability or a titanium icon, a row
 * of hearts, a weapon icon and gun ammo. Other code calls its public methods. The weapon panel
 * starts hidden and reappears only when a durability above zero arrives. Picking a weapon re-reads
 * the character's titanium flag from the game manager before setting the icon.
 */
using UnityEngine;
using UnityEngine.UI;

using PrideLin;

namespace UndeadCityRun
{
    public class UdHudPlayer : MonoBehaviour
    {
        [SerializeField]
        private GameObject _weaponParent;
        [SerializeField]
        private KoAnimatedText _durabilityText;
        [SerializeField]
        private GameObject _healthBackground;
        [SerializeField]
        private GameObject[] _health;
        [SerializeField]
        private Image _weaponIcon;
        [SerializeField]
        private Sprite _oneHandedWeaponSprite;
        [SerializeField]
        private Sprite _twoHandedWeaponSprite;
        [SerializeField]
        private Sprite _pusherWeaponSprite;
        [SerializeField]
        private Sprite _rollerBladeSprite;
        [SerializeField]
        private GameObject _titaniumIcon;

        [SerializeField]
        private KoAnimatedColoredText _gunAmmo;
        [SerializeField]
        private Image _gunIconImage;

        public Sprite GunIcon { set { _gunIconImage.sprite = value; } }

        void Start()
        {
            Show(false);
        }

        public void Show( bool pShow )
        {
            _weaponParent.SetActive( pShow );
        }

        /// <summary>
        /// Zero or negative durability hides the whole weapon panel instead of showing 0. A
        /// positive value also re-enables the durability text, which UpdateHasTitanium may have
        /// hidden.
        /// </summary>
        public void UpdateDurability(int pDurability, bool pAnimate )
        {
            if( pDurability <= 0 )
            {
                Show( false );
            }
            else
            {
                Show( true );

                _durabilityText.gameObject.SetActive(true);
                _durabilityText.UpdateText (pDurability.ToString (), pAnimate);
            }
        }

        /// <summary>
        /// Titanium replaces the durability number with an icon, and the two are always set to
        /// opposite states.
        /// </summary>
        public void UpdateHasTitanium(bool pHaveTitanium)
        {
            _durabilityText.gameObject.SetActive(!pHaveTitanium);
            _titaniumIcon.SetActive(pHaveTitanium);
        }


        public void UpdateHealth (int pAmount)
        {
            for (int i = 0; i < _health.Length; i++)
            {
                // One health point is never drawn: with pAmount 3 only hearts 0 and 1 show, and
                // with 1 none show.
                _health [i].SetActive (i < pAmount - 1);
            }

            // The background follows the same rule and appears only when at least one heart is
            // drawn.
            _healthBackground.SetActive(pAmount > 1);

        }

        public void PickWeapon(UdWeapon pWeapon)
        {
            UpdateHasTitanium(PrideLin.KoSingletonPrefab<UdGameManager>.Instance.Character.HasTitanium);

            // Special weapons cast WeaponType to the special enum instead. Any type without a case
            // below leaves the previous icon in place.
            if (pWeapon.IsSpecial)
            {
                E_SpecialWeaponType Specialweapon = (E_SpecialWeaponType)pWeapon.WeaponType;

                switch (Specialweapon)
                {
                    case E_SpecialWeaponType.RollerBlades:
                        _weaponIcon.sprite = _rollerBladeSprite;
                        break;
                }
            }
            else
            {
                E_WeaponType weapon = (E_WeaponType)pWeapon.WeaponType;

                switch (weapon)
                {
                    case E_WeaponType.OneHanded:
                        _weaponIcon.sprite = _oneHandedWeaponSprite;
                        break;
                    case E_WeaponType.TwoHanded:
                        _weaponIcon.sprite = _twoHandedWeaponSprite;
                        break;
                }
            }

        }

        public void UpdateAmmo(int pAmount, bool pAnimate, bool pWarn)
        {
            // The two-digit format pads single digits, so 7 shows as "07".
            _gunAmmo.UpdateText(pAmount.ToString("00"),pAnimate,pWarn);
        }



    }
}
