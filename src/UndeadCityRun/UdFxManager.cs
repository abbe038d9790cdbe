/*
 * Holds the effect pools assigned in the inspector, exposes them through read-only properties, and
 * spawns pooled effects that start playing at a given speed. An effect is spawned either under a
 * parent transform or at a world position and rotation. Splash effects pick one of the zombie
 * smash pools through a random-number helper created in Awake, so Awake must run before
 * SpawnSplashFx. Smoke effects scale their playback speed with the spline mover's current speed
 * and are attached to the main camera. The obstacle that produced the smoke is then deactivated by
 * a short coroutine.
 */
using EndlessEngine;
using PrideLin;

using System.Collections;

using UnityEngine;

namespace UndeadCityRun {
    public class UdFxManager : KoSingletonComponent<UdFxManager> {
        /// <summary>
        /// Created in Awake. Its result is used directly as an index into _zombieSmashFxs.
        /// </summary>
        private KoPlaylistedRandomNumber _randomSplash;

        [SerializeField]
        private KoPool[] _zombieSmashFxs;

        [SerializeField]
        private KoPool _meleeImpact;

        [SerializeField]
        private KoPool _smokeFx;

        [SerializeField]
        private KoPool _blastMarks;

        /// <summary>
        /// Smoke playback speed is interpolated between this minimum and _smokeSpeedMax.
        /// </summary>
        [SerializeField]
        private float _smokeSpeedMin = 1f;

        [SerializeField]
        private float _smokeSpeedMax = 1.5f;

        /// <summary>
        /// Mover speeds above this value are capped to it. It is also the top of the range used to
        /// turn speed into a fraction.
        /// </summary>
        [SerializeField]
        private float _speedCeiling = 10f;

        [SerializeField]
        private KoPool _oneHandedHighlight;

        [SerializeField]
        private KoPool _twoHandedHighlight;

        [SerializeField]
        private KoPool _bronzeHighlight;

        [SerializeField]
        private KoPool _silverHighlight;

        [SerializeField]
        private KoPool _goldHightlight;

        [SerializeField]
        private KoPool _specialHandedHighlight;

        [SerializeField]
        private KoPool _powerUpHandedHighlight;

        [SerializeField]
        private KoPool _cashHighlight;

        [SerializeField]
        private KoPool _ammoHighlight;

        public KoPool[] ZombieSmashFxs {
            get {
                return _zombieSmashFxs;
            }
        }

        public KoPool MeleeImpact {
            get {
                return _meleeImpact;
            }
        }

        public KoPool SmokeFx {
            get {
                return _smokeFx;
            }
        }

        public KoPool BlastMarks {
            get {
                return _blastMarks;
            }
        }

        public KoPool OneHandedHighlight {
            get {
                return _oneHandedHighlight;
            }
        }

        public KoPool TwoHandedHighlight {
            get {
                return _twoHandedHighlight;
            }
        }

        public KoPool BronzeHighlight {
            get {
                return _bronzeHighlight;
            }
        }

        public KoPool SilverHighlight {
            get {
                return _silverHighlight;
            }
        }

        public KoPool GoldHighlight {
            get {
                return _goldHightlight;
            }
        }

        public KoPool SpecialHandedHighlight {
            get {
                return _specialHandedHighlight;
            }
        }

        public KoPool PowerUpHandedHighlight {
            get {
                return _powerUpHandedHighlight;
            }
        }

        public KoPool CashHighlight {
            get {
                return _cashHighlight;
            }
        }

        public KoPool AmmoHighlight {
            get {
                return _ammoHighlight;
            }
        }

        protected override void Awake() {
            base.Awake();

            // Passes the first and last valid indices of _zombieSmashFxs as the bounds, so the
            // value read in SpawnSplashFx lands inside that array.
            _randomSplash = new KoPlaylistedRandomNumber(0, _zombieSmashFxs.Length - 1);
        }

        public Transform SpawnFx(KoPool pPool, Transform pParent, float pSpeed = 1f) {
            var tFx = pPool.Spawn<KoPooledFx>(pParent, true);
            tFx.Play(pSpeed);
            return tFx.transform;
        }

        public Transform SpawnFx(KoPool pPool, Vector3 pPosition, Vector3 pRotation, float pSpeed = 1f) {
            // This overload spawns with no parent. Placement comes from the position and rotation
            // given to Play.
            var tFx = pPool.Spawn<KoPooledFx>(null, false);
            tFx.Play(pPosition, pRotation, pSpeed);
            return tFx.transform;
        }

        public Transform SpawnSplashFx(Vector3 pPosition, Vector3 pRotation) {
            var tIndex = _randomSplash.Next(false);
            var pool = _zombieSmashFxs[tIndex];
            return SpawnFx(pool, pPosition, pRotation);
        }

        public void SpawnSmokeFx(Transform pObstacle) {
            EsSplineMover tMover = EsLevelManager.Instance.SplineMover;
            EsCurveIncreaserSettings tSpeedSettings = UdGameManager.Instance.SpeedSettings;
            // Mathf.Min caps the mover speed, so any speed at or above _speedCeiling yields the
            // same fraction. The lower bound comes from the game's speed settings.
            var tPercent = KoMath.Percentage(Mathf.Min(tMover.Speed, _speedCeiling), tSpeedSettings.Min, _speedCeiling);
            // Mathf.Lerp clamps its fraction to 0..1. With the defaults of 1 and 1.5, a fraction
            // of 0.5 gives a playback speed of 1.25.
            var tSpeed = Mathf.Lerp(_smokeSpeedMin, _smokeSpeedMax, tPercent);

            var tSmoke = SpawnFx(_smokeFx, pObstacle.position, Vector3.zero, tSpeed);
            // After spawning at the obstacle's position, the smoke is reparented to the main
            // camera and follows it from then on.
            tSmoke.SetParent(Camera.main.transform);

            // The obstacle is deactivated through a coroutine rather than immediately.
            StartCoroutine(DeactivateGameObject(pObstacle.gameObject));
        }

        private IEnumerator DeactivateGameObject(GameObject pObstacle) {
            var tTime = 0f;
            // The timer starts at 0 and loses Time.deltaTime on each pass, with a wait for a fixed
            // update in between. With a positive deltaTime the loop ends after one wait, but with
            // a deltaTime of zero it keeps waiting.
            while (tTime >= 0) {
                tTime -= Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }

            pObstacle.gameObject.SetActive(false);
        }
    }
}
