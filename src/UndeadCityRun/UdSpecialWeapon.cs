/*
 * Common behaviour for timed special weapons. It raises the game speed while active and lowers it
 * again on deactivation or pooling. Pickup triggers the zombie pullback, raises a
 * SPECIAL_WEAPON_AQUIRED event and registers the weapon with the power-up manager. The weapon then
 * finishes through End, or through Drop, which asks the power-up manager to deactivate it. _isDone
 * and _hasBeenDropped let those two paths know about each other.
 */
using UnityEngine;
using PrideLin;
using Quavarel.Managers;
using EndlessEngine;

namespace UndeadCityRun
{
	public class UdSpecialWeapon : UdWeapon
	{
		public override bool IsSpecial { get { return true; } }
		
		public const string KEY = "Wheeled";
    	
		/// <summary>
		/// Read from UdSpecialWeaponSettings in Init and passed to BeginIncreaseSpeed in Activate.
		/// </summary>
		protected float _speedIncrease;
		protected bool _isDone;
		protected bool _hasBeenDropped;

        /// <summary>
        /// The settings must be a UdSpecialWeaponSettings. Otherwise the cast gives null and
        /// reading SpeedIncrease fails. Init also clears both flags so a pooled instance starts
        /// fresh.
        /// </summary>
        public override void Init(UdWeaponSettings pWeaponSettings, KoPooledObject pFxs, int pWeaponType)
        {
            base.Init(pWeaponSettings, pFxs, pWeaponType);

            _isDone = false;
			_hasBeenDropped = false;
			
			var vSettings = pWeaponSettings as UdSpecialWeaponSettings;
			_speedIncrease = vSettings.SpeedIncrease;
        }

		public override void Activate()
        {
			UdGameManager vGameManager = KoSingletonPrefab<UdGameManager>.Instance;
			vGameManager.BeginIncreaseSpeed(_speedIncrease);
        }

		/// <summary>
		/// Once End has run, _isDone is true, so a later Drop does nothing and cannot deactivate
		/// the weapon a second time.
		/// </summary>
		public override void Drop()
		{
			if(_isDone==true)
			{
				return;
			}
			
			_hasBeenDropped = true;
			KoSingletonComponent<UdPowerUpManager>.Instance.DeactivateSpecialWeapon((E_SpecialWeaponType)_weaponType, this);
		}

		public override void Hit(){}

		protected override int GetUpgradeValue()
		{
			return 0;
		}

		/// <summary>
		/// Ending the speed boost here pairs with BeginIncreaseSpeed in Activate.
		/// </summary>
		public override void DeActivate()
		{
			base.DeActivate();
			UdGameManager vGameManager = KoSingletonPrefab<UdGameManager>.Instance;
			vGameManager.EndIncreaseSpeed();
		}
		
		protected override void OnPicked(Collider pCollider)
		{
			base.OnPicked(pCollider);

            ChasingZombiesManager.Instance.PullbackZombies();
            KoEvents.DispatchEvent("SPECIAL_WEAPON_AQUIRED", this, pCollider.gameObject);
            
            KoSingletonComponent<UdPowerUpManager>.Instance.ActivateSpecialWeapon((E_SpecialWeaponType)_weaponType, this);
		}

        /// <summary>
        /// Calls UdWeapon's OnPicked directly rather than the parameterless override above, so the
        /// weapon is registered only once, with the given duration.
        /// </summary>
        protected void OnPicked(Collider pCollider, float pDuration)
        {
            base.OnPicked(pCollider);

            ChasingZombiesManager.Instance.PullbackZombies();
            KoEvents.DispatchEvent("SPECIAL_WEAPON_AQUIRED", this, pCollider.gameObject);

            KoSingletonComponent<UdPowerUpManager>.Instance.ActivateSpecialWeapon((E_SpecialWeaponType)_weaponType, this, pDuration);
        }
		
		/// <summary>
		/// Setting _isDone first means the drop triggered here cannot re-enter Drop's deactivation
		/// path. The second DropWeapon argument is true only when the weapon was not already
		/// dropped through Drop.
		/// </summary>
		public void End()
		{
			_isDone = true;
			
			UdGameManager vGameManager = KoSingletonPrefab<UdGameManager>.Instance;
			UdPlayerCharacter vPlayerCharacter = vGameManager.Character;
			vPlayerCharacter.DropWeapon(true, !_hasBeenDropped);
			ReturnToPool();
		}
		
		/// <summary>
		/// The speed boost is ended here as well, so pooling a weapon that was never deactivated
		/// still restores normal speed.
		/// </summary>
		public override void ReturnToPool()
		{
			KoSingletonPrefab<UdGameManager>.Instance.EndIncreaseSpeed();
			base.ReturnToPool();
		}
	}
}
