/*
 * Behaviour of the roller-blade special weapon. It moves its two boot meshes between the pickup
 * anchors, its own pivots and the wearer's feet. On pickup it works out a timed duration from the
 * power-up settings, any character bonus and a run bonus, then passes that duration to the base
 * activation. ReturnToPool puts every transform back under this object so the pooled instance can
 * be reused.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
    public class UdRollerBlades : UdSpecialWeapon
    {
		/// <summary>
		/// The boot anchors used while the blades lie on the track as a pickup.
		/// </summary>
		[SerializeField]
		private Transform _pickupLeftBoot;
		[SerializeField]
		private Transform _pickupRightBoot;

		/// <summary>
		/// The boot containers that Wear attaches to the character's feet.
		/// </summary>
		[SerializeField]
		private Transform _leftBootParent;
		[SerializeField]
		private Transform _rightBootParent;
        
		/// <summary>
		/// The boot meshes are parented here once the blades are picked up.
		/// </summary>
		[SerializeField]
		private Transform _leftBootPivot;
		[SerializeField]
		private Transform _rightBootPivot;
        
		[SerializeField]
		private Transform _leftBoot;
		[SerializeField]
		private Transform _rightBoot;

        /// <summary>
        /// The duration is (base duration + upgrade duration + character bonus) × run bonus. For
        /// example, with base 10, upgrade 2, bonus 3 and a multiplier of 1.5, the result is 22.5.
        /// </summary>
        protected override void OnPicked(Collider pCollider)
        {
            float vDuration = KoSingletonComponent<UdPowerUpManager>.Instance.GetSpecialBaseDuration(E_SpecialWeaponType.RollerBlades) + KoSingletonComponent<UdPowerUpManager>.Instance.GetSpecialUpgradeDuration();
            float vBonusCharacterDuration = 0;

            // The bonus only applies when the current character's bonus type is roller-blade
            // duration.
            if (KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings != null
                    && KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusType == UdCharacterSettings.CharacterBonusType.ROLLER_BLADES_DURATION)
            {
                vBonusCharacterDuration += KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusAmount;
            }

            // Calls the overload that takes a duration, so the power-up manager activates the
            // weapon with this computed time.
            OnPicked(pCollider, (vDuration + vBonusCharacterDuration) * KoSingletonComponent<UdRunBonusManager>.Instance.GetBonusValueIfActive("wheels_duration"));

			_leftBoot.SetParentAndResetTransform(_leftBootPivot);
			_rightBoot.SetParentAndResetTransform(_rightBootPivot);
        }
        
        public override void Wear(UdCharacterInfo pCharacterInfo)
        {	
			base.Wear(pCharacterInfo);
			
			// Only the containers move onto the feet. The boots stay under their pivots inside
			// them.
			_leftBootParent.SetParentAndResetTransform(pCharacterInfo.LeftFoot);
			_rightBootParent.SetParentAndResetTransform(pCharacterInfo.RightFoot);
        }

		/// <summary>
		/// The boots return to their pickup anchors and the containers return to this transform
		/// before pooling. Without this, a reused instance would still be attached to the last
		/// character's feet.
		/// </summary>
		public override void ReturnToPool()
		{			
			_leftBoot.SetParentAndResetTransform(_pickupLeftBoot);
			_rightBoot.SetParentAndResetTransform(_pickupRightBoot);
		
			_leftBootParent.SetParentAndResetTransform(transform);
			_rightBootParent.SetParentAndResetTransform(transform);
			
			base.ReturnToPool();
		}

        /// <summary>
        /// Every collision resets the hit counter, disables the struck object and returns false, so
        /// the player survives it.
        /// </summary>
        public override bool CanBeKilledBy(Collider pCollider)
        {
            GameObject go = pCollider.gameObject;
            _hits = 0;
            go.SetActive(false);
            
			Hit();
			
            if (IsBroken)
            {
                KoSingletonPrefab<UdGameManager>.Instance.Character.DropWeapon(true);
            }

            return false;
        }
    }
}
