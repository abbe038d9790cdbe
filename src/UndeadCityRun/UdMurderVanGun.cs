/*
 * Automatic turret on the murder van that tracks zombies inside a trigger box and shoots them with
 * limited ammo. Awake finds the van part matching the gun type, reads range, cooldown and ammo
 * from settings and stretches the range collider. Trigger enter and exit keep the zombie list up
 * to date. FixedUpdate counts down the shot timer and targets the farthest live zombie ahead of
 * the player. Each shot starts a coroutine that turns the mount over half a cooldown, keeps aiming
 * until the timer expires, then fires an event, plays FX and damages the target. Once ammo runs
 * out, the mount turns back to face front once.
 */
using System.Collections;
using System.Collections.Generic;
using EndlessEngine;
using PrideLin;
using UnityEngine;

namespace UndeadCityRun
{
    public class UdMurderVanGun : MonoBehaviour
    {
        [SerializeField]
        private E_MurderVanGunType _gunType;
        [SerializeField]
        private Transform _gunMount;
        [SerializeField]
        private Transform _gunBarrel;
        [SerializeField]
        private KoPool _projectilePool;
        [SerializeField]
        private BoxCollider _rangeCollider;
        [SerializeField]
        private ParticleSystem _shotFX;

        private float _lastShotT;
        /// <summary>
        /// Stays 0 unless Awake finds matching gun settings. OnEnable, which Unity runs after
        /// Awake, then sets _currentShots to 0, so such a gun never fires and only rotates to the
        /// front.
        /// </summary>
        private int _ammoCapacity;
        private bool _shooting;
        private bool _rotateToFront;
        private float _gunRange = 5;
        private float _cooldown = 0.5f;
		private int _currentShots = 50;
        /// <summary>
        /// Filled and emptied by the trigger callbacks. It can hold zombies whose health has
        /// reached 0, which both target searches skip.
        /// </summary>
        private List<UdZombie> zombies = new List<UdZombie>();

        private void Awake()
        {
            _shotFX.Stop();
            _shotFX.gameObject.SetActive(false);

            List<UdMurderVanPart> parts = KoSingletonPrefab<UdGameManager>.Instance.Settings.MurderVanSettings.MurderVanParts;
            UdMurderVanPart gun = null;
            for (int i = 0; i < parts.Count; i++)
            {
                // Case-insensitive match of PartID against the enum name. The first matching part
                // wins.
                if (parts[i].PartID.ToLower().Equals(_gunType.ToString().ToLower()))
                {
                    gun = parts[i];
                    break;
                }
            }
            if (gun != null)
            {
                UdMurderVanGunSettingsDictionary gunSettingsDic = KoSingletonPrefab<UdGameManager>.Instance.Settings.MurderVanGunSettings;

                if (gunSettingsDic.ContainsKey(gun.PartGOName))
                {
                    UdGunSettings gunSetting = gunSettingsDic[gun.PartGOName];
                    if (gunSetting != null)
                    {
                        _gunRange = gunSetting.Range;
                        // Example: a range of 8 gives a box 8 deep centered at z = -4, so in local
                        // space it spans z from 0 to -8.
                        Vector3 scale = _rangeCollider.size;
                        scale.z = _gunRange;
                        Vector3 center = _rangeCollider.center;
                        center.z = -(_gunRange / 2);
                        _rangeCollider.size = scale;
                        _rangeCollider.center = center;
                        _cooldown = gunSetting.Cooldown;
						_ammoCapacity = gunSetting.Ammo;                       
 						_currentShots = _ammoCapacity;
                    }
                }
            }
        }


        /// <summary>
        /// Runs on each activation: it empties the target list, clears both coroutine flags and
        /// refills ammo to the configured capacity.
        /// </summary>
        private void OnEnable()
        {
            zombies.Clear();
            _shooting = false;
            _rotateToFront = false;
            _currentShots = _ammoCapacity;
        }

        /// <summary>
        /// Keeps the closest live zombie found so far. When two are equally close, the earlier list
        /// entry stays.
        /// </summary>
        private UdZombie GetNearestZombie()
        {
            UdZombie nearestZombie = null;
            float lastDist = -1;

            for (int i = 0;  i < zombies.Count; i++)
            {
                if (zombies[i].Health <= 0) continue;
                if (nearestZombie == null || Vector3.Distance(transform.position, zombies[i].transform.position) < lastDist)
                {
                    nearestZombie = zombies[i];
                    lastDist = Vector3.Distance(transform.position, nearestZombie.transform.position);
                }
            }

            return nearestZombie;
        }

        /// <summary>
        /// A positive dot product means the zombie lies in the half-space in front of the player's
        /// facing. For example, a zombie directly behind gives -1 and is skipped. Among the zombies
        /// ahead, the most distant live one wins.
        /// </summary>
        private UdZombie GetFarthestZombie()
        {
            UdZombie farthestZombie = null;
            float lastDist = -1;

            for (int i = 0; i < zombies.Count; i++)
            {

                if (zombies[i].Health <= 0) continue;

                Vector3 playerForward = KoSingletonComponent<EsLevelManager>.Instance.PlayerPhysic.transform.forward;
                if (Vector3.Dot(playerForward, (zombies[i].transform.position - transform.position).normalized) > 0)
                {
                    if (farthestZombie == null || Vector3.Distance(transform.position, zombies[i].transform.position) > lastDist)
                    {
                        farthestZombie = zombies[i];
                        lastDist = Vector3.Distance(transform.position, farthestZombie.transform.position);
                    }
                }
            }

            return farthestZombie;
        }

        private void FixedUpdate()
        {
            if (KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.Paused)
                return;

			if(_currentShots > 0)
			{
				// Runs every unpaused step while ammo remains, even with no target, so the timer
				// can go negative and the next target is engaged right away.
				_lastShotT -= Time.deltaTime;
	
	            UdZombie nearestZombie = GetFarthestZombie();
	            // Besides live health, targets in the smashed or dead zombie states are skipped.
	            if (nearestZombie != null && nearestZombie.Health > 0 && ! (nearestZombie.State is UdSmashedState) && ! (nearestZombie.State is UdDeadState))
	            {
	                RotateAndShoot(nearestZombie);
	            }
			}
			else
			{
				// Guarded by _rotateToFront, so the return rotation starts only once per
				// activation.
				RotateToFront();
			}
        }

        private void RotateToFront()
        {
            if (!_rotateToFront)
            {
                _rotateToFront = true;
                StartCoroutine(RotateToFrontCoroutine());
            }
        }

        private IEnumerator RotateToFrontCoroutine()
        {
            Quaternion startRot = _gunMount.localRotation;
            float t = 0;
            // t grows by frame time, so the blend from the current local rotation toward identity
            // takes about one second.
            while (t < 1)
            {
                _gunMount.localRotation = Quaternion.Lerp(startRot, Quaternion.identity, t);
                t += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }

        private void RotateAndShoot(UdZombie nearestZombie)
        {

            Vector3 lookAtZombieNoHeight = new Vector3(nearestZombie.transform.position.x, _gunMount.position.y, nearestZombie.transform.position.z);
            // A new shot needs both an expired timer and no shot coroutine running. The timer is
            // reset and the ammo is spent when the shot starts, not when it hits.
            if (_lastShotT <= 0 && !_shooting)
            {
                StartCoroutine(RotateAndShootCoroutine(nearestZombie));
                _lastShotT = _cooldown;
                _currentShots--;
            }
        }


        private IEnumerator RotateAndShootCoroutine(UdZombie nearestZombie)
        {
            _shooting = true;
            // Example: with a cooldown of 0.5, the mount turns toward the target over 0.25 s as
            // the blend factor rises from 0 toward 1. The target's position is re-read each step.
            float halfCooldown = _cooldown / 2.0f;
            float currentTime = halfCooldown;

            Quaternion startRot = _gunMount.rotation;

            while (currentTime > 0)
            {
                Vector3 zombieNoHeight = new Vector3(nearestZombie.transform.position.x, _gunMount.position.y, nearestZombie.transform.position.z);
                _gunMount.rotation = Quaternion.Lerp(startRot, Quaternion.LookRotation(zombieNoHeight - _gunMount.position, this.transform.parent.up), 1.0f - (currentTime / (halfCooldown)));
                currentTime -= Time.fixedDeltaTime;
                yield return new WaitForFixedUpdate();
            }

            // Keeps tracking until FixedUpdate runs _lastShotT below 0, so a shot lands about one
            // cooldown after it starts. On the last round _currentShots is already 0, so this loop
            // is skipped and the shot fires right after the turn.
            while (_lastShotT >= 0 && _currentShots > 0)
            {
                Vector3 zombieNoHeight = new Vector3(nearestZombie.transform.position.x, _gunMount.position.y, nearestZombie.transform.position.z);
                _gunMount.LookAt(zombieNoHeight, this.transform.parent.up);
                yield return new WaitForFixedUpdate();
            }

            KoEvents.DispatchEvent("VAN_WEAPON_FIRES", gameObject,_gunType);

            // Awake left the FX object inactive. Toggling it off and on here after Play
            // re-activates it for each shot.
            if (_shotFX != null)
            {
                _shotFX.Play();
                _shotFX.gameObject.SetActive(false);
                _shotFX.gameObject.SetActive(true);
            }

            // Each shot deals 1 bullet damage through the game manager.
            KoSingletonPrefab<UdGameManager>.Instance.AttackZombie(nearestZombie, 1, true, null, E_DamageType.Bullet, -1, false);

            _shooting = false;
        }

        /// <summary>
        /// GetComponent returns null for colliders without a UdZombie; those are left out, else the
        /// health check would dereference null.
        /// </summary>
        private void OnTriggerEnter(Collider collider)
        {
            UdZombie zombie = collider.gameObject.GetComponent<UdZombie>();
            if (zombie != null && !zombies.Contains(zombie))
                zombies.Add(zombie);
        }

        /// <summary>
        /// Non-zombie colliders pass null here. The list never holds null, because OnTriggerEnter
        /// filters those out, so Contains fails and nothing is removed.
        /// </summary>
        private void OnTriggerExit(Collider collider)
        {
            UdZombie zombie = collider.gameObject.GetComponent<UdZombie>();
            if (zombies.Contains(zombie))
                zombies.Remove(zombie);
        }
    }
}
