/*
 * Runs the timed lifetime of picked-up power-ups and special weapons, one at a time per type.
 * Start fills per-type tables holding a reusable coroutine slot and a base duration. Activation
 * records the new object, fills its HUD entry, and starts a routine that begins it, counts its
 * duration down frame by frame, then tears it down. For power-ups, activation first ends any one
 * already held of that type. The countdown freezes while Enabled is false or the game is paused.
 * Public deactivation stops the slot's routine first, then runs the same teardown: remove the
 * record, empty and hide the HUD entry, end the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
    public class UdPowerUpManager : KoSingletonComponent<UdPowerUpManager>
    {
        [SerializeField]
        private float _boomboxDuration = 10.0f;
        [SerializeField]
        private float _doubleKillDuration = 10.0f;
        [SerializeField]
        private float _shieldDuration = 10.0f;
        [SerializeField]
        private float _RollerBladesDuration = 10.0f;
		[SerializeField]
		private float _murdervanDuration = 10.0f;
        
        /// <summary>
        /// Only the types added in Start have slots and durations; activating or deactivating any
        /// other type throws KeyNotFoundException.
        /// </summary>
        private Dictionary<E_PowerUpType, KoCoroutine> _powerUps = new Dictionary<E_PowerUpType, KoCoroutine>();
        private Dictionary<E_PowerUpType, float> _powerUpDurations = new Dictionary<E_PowerUpType, float>();
        private Dictionary<E_PowerUpType, UdPowerUp> _activatedPowerUps = new Dictionary<E_PowerUpType, UdPowerUp>();

        private Dictionary<E_SpecialWeaponType, KoCoroutine> _specialWeapons = new Dictionary<E_SpecialWeaponType, KoCoroutine>();
        private Dictionary<E_SpecialWeaponType, float> _specialWeaponsDurations = new Dictionary<E_SpecialWeaponType, float>();
        private Dictionary<E_SpecialWeaponType, UdSpecialWeapon> _activatedSpecialWeapons = new Dictionary<E_SpecialWeaponType, UdSpecialWeapon>();

        public bool Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// Must run before any activation or duration query, since every lookup below indexes these
        /// tables.
        /// </summary>
        protected override void Start()
        {
            base.Start();


            Enabled = true;

            //Power Ups
            _powerUps.Add(E_PowerUpType.Boombox, new KoCoroutine(this));
            _powerUps.Add(E_PowerUpType.DoubleKill, new KoCoroutine(this));
            _powerUps.Add(E_PowerUpType.Shield, new KoCoroutine(this));
			_powerUps.Add(E_PowerUpType.MurderVan, new KoCoroutine(this));

            _powerUpDurations.Add(E_PowerUpType.Boombox, _boomboxDuration);
            _powerUpDurations.Add(E_PowerUpType.DoubleKill, _doubleKillDuration);
            _powerUpDurations.Add(E_PowerUpType.Shield, _shieldDuration);
			_powerUpDurations.Add(E_PowerUpType.MurderVan, _murdervanDuration );

            //Special Weapons
            _specialWeapons.Add(E_SpecialWeaponType.RollerBlades, new KoCoroutine(this));
            _specialWeaponsDurations.Add(E_SpecialWeaponType.RollerBlades, _RollerBladesDuration);
        }

        public float GetBaseDuration(E_PowerUpType pPowerUpType)
        {
            return _powerUpDurations[pPowerUpType];
        }

        /// <summary>
        /// Upgrade level times a per-type value from the gameplay settings array, indexed by the
        /// enum's numeric value, so the array layout must follow the enum. Level 2 with an entry of
        /// 1.5 adds 3 seconds.
        /// </summary>
        public float GetUpgradeDuration(E_PowerUpType pPowerUpType)
        {
			int level = UdPlayerData.Instance.GetItemUpgradeLevel(pPowerUpType.ToString());
            return level * UdGameManager.Instance.Settings.GameplaySettings.DurationToAddPerPowerUpUpgrade[(int)pPowerUpType];
        }

        public float GetSpecialBaseDuration(E_SpecialWeaponType pWeaponType)
        {
            return _specialWeaponsDurations[pWeaponType];
        }

        /// <summary>
        /// The single item level "Wheeled" and a single per-level value apply to every special
        /// weapon type.
        /// </summary>
        public float GetSpecialUpgradeDuration()
        {
			int level = UdPlayerData.Instance.GetItemUpgradeLevel("Wheeled");
            return level * UdGameManager.Instance.Settings.GameplaySettings.DurationToAddPerSpecialPowerUpUpgrade;
        }

        /// <summary>
        /// The default duration is base plus upgrade: a 10 second base with 3 seconds of upgrades
        /// runs for 13 seconds.
        /// </summary>
        public void ActivatePowerUp(E_PowerUpType pPowerUpType, UdPowerUp pPowerUp)
        {
            ActivatePowerUp(pPowerUpType, pPowerUp, _powerUpDurations[pPowerUpType] + GetUpgradeDuration(pPowerUpType));
        }

        public void ActivatePowerUp(E_PowerUpType pPowerUpType, UdPowerUp pPowerUp, float pDuration)
        {
            UdHudPowerUp hud = UdHudManager.Instance.PickPowerUp(pPowerUpType);
            if (hud == null)
            {
                Debug.Log("HUD IS NULL FOR " + pPowerUpType);
            }

            KoCoroutine coroutine = _powerUps[pPowerUpType];
            // A fresh activation moves the HUD entry to the end of its parent's children, so it
            // renders after its siblings.
            if (!coroutine.IsRunning)
            {
                if (hud != null)
                {
                    hud.transform.SetAsLastSibling();
                }
            }
            else
            {
                // A running timer means a power-up of this type is already held; it is ended here
                // because the next line overwrites the only reference this manager keeps to it.
                _activatedPowerUps[pPowerUpType].End();
            }

            _activatedPowerUps[pPowerUpType] = pPowerUp;

            if (hud!=null)
            {
                hud.Fill();
            }

            coroutine.Start(ActivatePowerUp(pDuration, pPowerUp, hud), true);
        }

        /// <summary>
        /// Stopping the slot first keeps the timer routine from reaching its own teardown later, so
        /// End runs once, through this path.
        /// </summary>
        public void DeactivatePowerUp(E_PowerUpType pPowerUpType, UdPowerUp pPowerUp)
        {
            //Stop its deactivation
            UdHudPowerUp hud = UdHudManager.Instance.PickPowerUp(pPowerUpType);
            KoCoroutine coroutine = _powerUps[pPowerUpType];
            coroutine.Stop();

            //and deactivate it
            DeactivatePowerUp(pPowerUp, hud);
        }

        private void DeactivatePowerUp(UdPowerUp pPowerUp, UdHudPowerUp pHud)
        {
            //Remove it from the activated powerups
            _activatedPowerUps.Remove(pPowerUp.PowerUpType);

            if (pHud != null)
            {
                pHud.Empty();
                pHud.gameObject.SetActive(false);
            }

            //End it
            pPowerUp.End();
        }

        /// <summary>
        /// Paused frames do not count: time drops by Time.deltaTime only while Enabled is true, the
        /// game is not paused and UdMurderVanGameState.cameraTransition is false. The bar gets
        /// remaining over total, so 3 of 12 seconds shows 0.25.
        /// </summary>
        IEnumerator ActivatePowerUp(float pDuration, UdPowerUp pPowerUp, UdHudPowerUp pHud)
        {
            //Start power up
            pPowerUp.Begin();

            if (pHud != null)
                pHud.gameObject.SetActive(true);
            else Debug.LogError("pHud is null");

            float time = pDuration;
            while (time > 0f)
            {
                if (Enabled && UdGameManager.Instance.currentGameState != E_GameState.Paused && !UdMurderVanGameState.cameraTransition)
                {
                    if (pHud != null)
                    {
                        pHud.UpdateBar(time / pDuration, time);
                    }

                    time -= Time.deltaTime;
                }

                yield return null;
            }

            DeactivatePowerUp(pPowerUp, pHud);
        }

        /// <summary>
        /// Iterates over copies because each deactivation removes its entry from the live
        /// dictionary, and changing a Dictionary during foreach throws InvalidOperationException.
        /// </summary>
        public void DeactivateAllPowerUps()
        {
            Dictionary<E_PowerUpType, UdPowerUp> temp = new Dictionary<E_PowerUpType, UdPowerUp>(_activatedPowerUps);
            foreach(KeyValuePair<E_PowerUpType, UdPowerUp> pair in temp)
            {
                DeactivatePowerUp(pair.Key, pair.Value);
            }

            Dictionary<E_SpecialWeaponType, UdSpecialWeapon> tempSpec = new Dictionary<E_SpecialWeaponType, UdSpecialWeapon>(_activatedSpecialWeapons);
            foreach (KeyValuePair<E_SpecialWeaponType, UdSpecialWeapon> pair in tempSpec)
            {
                DeactivateSpecialWeapon(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Duration is (base + Wheeled upgrade) scaled by the "wheels_duration" run bonus value. A
        /// base of 10, 2 seconds of upgrade and a value of 1.5 give 18 seconds.
        /// </summary>
        public void ActivateSpecialWeapon(E_SpecialWeaponType pWeaponType, UdSpecialWeapon pWeapon)
        {
            ActivateSpecialWeapon(pWeaponType, pWeapon, 
                (_specialWeaponsDurations[pWeaponType] + GetSpecialUpgradeDuration()) * UdRunBonusManager.Instance.GetBonusValueIfActive("wheels_duration"));
        }

        /// <summary>
        /// The HUD entry must exist for weapon types, since it is dereferenced here without a null
        /// check.
        /// </summary>
        public void ActivateSpecialWeapon(E_SpecialWeaponType pWeaponType, UdSpecialWeapon pWeapon, float pDuration)
        {
            UdHudPowerUp hud = UdHudManager.Instance.PickPowerUp(pWeaponType);

            KoCoroutine coroutine = _specialWeapons[pWeaponType];
            if (!coroutine.IsRunning)
            {
                hud.transform.SetAsLastSibling();
            }

            _activatedSpecialWeapons[pWeaponType] = pWeapon;

            hud.Fill();

            coroutine.Start(ActivateSpecialWeapon(pDuration, pWeapon, hud), true);
        }

        public void DeactivateSpecialWeapon(E_SpecialWeaponType pWeaponType, UdSpecialWeapon pWeapon)
        {
            UdHudPowerUp hud = UdHudManager.Instance.PickPowerUp(pWeaponType);
            KoCoroutine coroutine = _specialWeapons[pWeaponType];
            coroutine.Stop();

            DeactivateSpecialWeapon(pWeapon, hud);
        }

        /// <summary>
        /// The key comes from the weapon's own WeaponType cast to the enum, so it must match the
        /// type the weapon was activated under for the record to be removed.
        /// </summary>
        void DeactivateSpecialWeapon(UdSpecialWeapon pWeapon, UdHudPowerUp pHud)
        {
            //Remove it from the activated powerups
            _activatedSpecialWeapons.Remove((E_SpecialWeaponType)pWeapon.WeaponType);

            pHud.Empty();
            pHud.gameObject.SetActive(false);

            //End it
            pWeapon.End();
        }

        /// <summary>
        /// Same countdown as for power-ups, except that the camera transition flag does not freeze
        /// it.
        /// </summary>
        IEnumerator ActivateSpecialWeapon(float pDuration, UdSpecialWeapon pWeapon, UdHudPowerUp pHud)
        {
            //Start power up
            pWeapon.Activate();

            pHud.gameObject.SetActive(true);

            float time = pDuration;
            while (time > 0f)
            {
                if (Enabled && UdGameManager.Instance.currentGameState != E_GameState.Paused)
                {
                    pHud.UpdateBar(time / pDuration, time);

                    time -= Time.deltaTime;
                }

                yield return null;
            }

            DeactivateSpecialWeapon(pWeapon, pHud);
        }
    }
}
