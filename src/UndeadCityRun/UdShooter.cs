/*
 * Runs a stationary shooter that fires pooled bullets while something is inside its sight trigger.
 * Start reads range, cooldown, bullet speed and safe zone from the game settings for this shooter
 * type. It then resizes the sight box to the band between safe zone and range, places the static
 * target at the same distance, and starts the Shoot coroutine. The trigger callbacks set and clear
 * the target that the coroutine polls each frame. Each shot dispatches SHOOTER_SHOT, fires the
 * animation trigger and launches a bullet from the canon, passing the static target to it.
 */
using System;
using UnityEngine;
using EndlessEngine;
using PrideLin;
using System.Collections;
using System.Collections.Generic;
using VacuumShaders.CurvedWorld;

namespace UndeadCityRun
{
    /// <summary>
    /// Each member's name is the key Start uses to look up its UdShooterSettings, so renaming a
    /// member changes which settings it reads.
    /// </summary>
    public enum E_ShooterType
    {
        TurretVintage,
        Turret,
        HipsterHead,
        Johnhead,
        Slrifleman,
        Bazooka,
        RPG,
    }

    public class UdShooter : UnityEngine.MonoBehaviour , KoINestedComponent
    {  
        public static readonly int TRIGGER_SHOOT = Animator.StringToHash("Shoot");
        public const string SHOOTER_SHOT = "SHOOTER_SHOT";
        //-----------------

        [SerializeField]
        protected E_ShooterType _shooterType;
        [SerializeField]
        protected KoPool _bulletPool;
        [SerializeField]
        protected BoxCollider _sight;
        [SerializeField]
        protected Transform _canon;
        [SerializeField]
        protected Animator _shootAnimation;
        [SerializeField]
        protected Transform _staticTarget;

        //-----------------

        protected float _range;
        protected float _cooldown;
        protected float _bulletSpeed;
        protected float _safeZone;

        //-----------------
        protected KoCoroutine _shootCoroutine;
        protected Transform _target;

        [SerializeField]
        private bool _canShoot = true;
        //---
        public E_ShooterType ShooterType { get { return _shooterType; }}

        //---

        //---

        protected void Start()
        {
            UdShooterSettings settings = KoSingletonPrefab<UdGameManager>.Instance.Settings.ShooterSettings[_shooterType.ToString()];

            _range = settings.Range;
            _cooldown = settings.Cooldown;
            _bulletSpeed = settings.BulletSpeed;
            _safeZone = settings.SafeZone;

            Vector3 sightCenter = _sight.center;
            // With range 20 and safe zone 4, the center z becomes -12 and the size z below becomes
            // 16, so in the box's local space it spans z from -20 to -4: nothing nearer than the
            // safe zone or beyond the range.
            sightCenter.z = -(_range + _safeZone) / 2.0f;
            _sight.center = sightCenter;

            Vector3 sightSize = _sight.size;
            sightSize.z = _range - _safeZone;
            _sight.size = sightSize;
 
            _shootCoroutine = new KoCoroutine(this);
            _shootCoroutine.Start(Shoot(), true);
 
            KoAssetBundleLoader.LoadShaders(_shootAnimation.gameObject);


            // --

            _staticTarget.position = this.transform.position - this.transform.forward * (_range - _safeZone);
        }

        /// Notifications
        void OnTriggerEnter(Collider pCollider)
        {
            // Any collider that enters replaces the target and any collider that leaves clears it,
            // so with two colliders inside, one exit leaves no target.
            _target = pCollider.transform;
        }

        protected void OnTriggerExit(Collider pCollider)
        {
            _target = null;
        }

        protected IEnumerator Shoot()
        {
            // _canShoot is read once when the coroutine begins: if it is false the coroutine ends
            // at once, and setting it later has no effect.
            if (_canShoot)
            {
                UdPlayerCharacter playerCharacter = KoSingletonPrefab<UdGameManager>.Instance.Character;

                float shootTime = 0f;

                // The loop, and with it all shooting, stops once the player is dead.
                while (!playerCharacter.IsDead)
                {
                    // shootTime keeps counting down while there is no target, so a target that
                    // appears after the cooldown has passed is shot on its first frame; it starts
                    // at 0, so the first target is shot without waiting.
                    shootTime -= Time.deltaTime;

                    if (shootTime < 0f && _target != null)
                    {
                        ShootBullet();

                        shootTime = _cooldown;
                    }

                    yield return null;
                }
            }
            yield break;
        }

        protected virtual void ShootBullet()
        {
            KoEvents.DispatchEvent(SHOOTER_SHOT, this);

            _shootAnimation.SetTrigger(TRIGGER_SHOOT);

            UdBulletBase bullet = _bulletPool.Spawn<UdBulletBase>(null, false);
            bullet.transform.position = _canon.position;
            bullet.transform.rotation = _canon.rotation;

            bullet.Shoot(true, 0, _bulletSpeed, _range, _cooldown, E_BulletPosition.Center, _staticTarget, true);
        }

        // IMITABLE

        public void CopyValues(KoINestedComponent pOriginal)
        {
            // Only the shooter type is copied; the other values come from the settings in Start.
            UdShooter original = pOriginal as UdShooter;

            _shooterType = original._shooterType;
        }
    }
}
