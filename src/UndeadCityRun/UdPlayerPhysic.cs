/*
 * Player physics for the run. Awake copies jump, gravity, dive and duck values and the murder van
 * steering settings from the game settings, registers this object for tilt input and pause events,
 * and OnDestroy undoes both registrations. Kill decides whether a hit is survived or ends the run.
 * In the MurderVan game state, Tilt turns device tilt into a clamped lateral lane offset on the
 * spline mover. The van switches colliders through UseBoxCollider and UseSphereCollider, and a
 * pause freezes the rigidbody, restoring it on resume.
 */
using EndlessEngine;
using PrideLin;
using UnityEngine;

namespace UndeadCityRun
{
    public class UdPlayerPhysic : EsPlayerPhysic, EsITiltHandler, KoEventListener
    {
        /// <summary>
        /// UseSphereCollider and UseBoxCollider keep exactly one of these two colliders enabled.
        /// </summary>
        [SerializeField]
        [Header("Colliders")]
        private SphereCollider _sphereCollider;

        [SerializeField]
        private BoxCollider _boxCollider;

		#region Murder Van
        [SerializeField]
        private AnimationCurve _murderVanSteeringCurve = new AnimationCurve();

        /// <summary>
        /// These serialized defaults are overwritten in Awake from MurderVanSettings.
        /// </summary>
        [SerializeField]
        [Header("MurderVan Settings")]
        private float _murderVanSteeringThresholdStart = 0.1f;

        [SerializeField]
        private float _murderVanSteeringThresholdEnd = 0.5f;

        [SerializeField]
        private float _murderVanSteeringSpeedLow = 1.5f;

        [SerializeField]
        private float _murderVanSteeringSpeedHigh = 5f;

        [SerializeField]
        private float _murderVanSpeedIncrease = 1f;

        /// <summary>
        /// Accumulated lateral offset while steering the van, kept within [-1.5, 1.5].
        /// </summary>
        private float _offset;
		#endregion

        // Out of focus
        protected bool _isPaused;

		// Last velocity
		private Vector3 _lastVelocity = Vector3.zero;

		private bool _lastUseGravity;

        protected override void Awake()
        {
            base.Awake();

            // Replaces the state object after base.Awake, so the rest of the class works with a
            // UdRunState.
            _state = new UdRunState();

            UdGameManager gameManager = KoSingletonPrefab<UdGameManager>.Instance;

            UdPlayerSettings playerSettings = gameManager.Settings.PlayerSettings;
            _jumpForce = playerSettings.JumpForce;
            _gravityForce = playerSettings.GravityForce;
			_diveForce = playerSettings.DiveForce;
			_duckDuration = playerSettings.DuckDuration;

			UdMurderVanSettings murderVanSettings = gameManager.Settings.MurderVanSettings;
			_murderVanSteeringCurve = murderVanSettings.MurderVanSteeringCurve;
			_murderVanSteeringThresholdStart = murderVanSettings.MurderVanSteeringThresholdStart;
			_murderVanSteeringThresholdEnd = murderVanSettings.MurderVanSteeringThresholdEnd;
			_murderVanSteeringSpeedLow = murderVanSettings.MurderVanSteeringSpeedLow;
			_murderVanSteeringSpeedHigh = murderVanSettings.MurderVanSteeringSpeedHigh;
			_murderVanSpeedIncrease = murderVanSettings.MurderVanSpeedIncrease;

			if (!string.IsNullOrEmpty(KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanWheels))
				_murderVanSteeringSpeedHigh += UdMurderVan.GetPartForID(KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanWheels).BonusAmount;

            if (gameManager.GameMode == E_GameMode.Zombie)
                gameObject.AddComponent<UdZombiePlayer>();

            EsInputManager inputManager = KoSingleton<EsInputManager>.Instance;
            inputManager.RegisterTiltHandler(this);

            KoEvents.RegisterEventListener("pausedState", this, OnPause);
        }

        protected override bool ResolveCollisionSpecific(Collision pCollision)
        {
			bool useCollider = false;
			if (pCollision.gameObject.CompareTag("Army Bullet"))
			{
				if (_state.IsDucking)
				{
					pCollision.collider.enabled = false;
				}
				else
				{
					Kill(pCollision.collider, E_DeathType.Obstacle);
					pCollision.gameObject.GetComponent<KoPooledObject>().ReturnToPool();
				}

				useCollider = true;
			}

			return useCollider;
        }

        public override void Kill(Collider pCollider, E_DeathType pDeathType)
        {
			UdGameManager gameManager = KoSingletonPrefab<UdGameManager>.Instance;
			// The hit is survived when the death is not starvation, the collider is not tagged
			// "Force Death", and the character cannot be killed by the collider. A survived hit on
			// the Obstacle layer still dispatches a crash event, flagged false, with smoke.
			if (pDeathType != E_DeathType.ZombieStarve && !pCollider.CompareTag("Force Death") && !gameManager.Character.CanBeKilledBy(pCollider))
			{
				if (pCollider.gameObject.layer == LayerMask.NameToLayer("Obstacle"))
				{
					Debug.Log("CRASHED THROUGH OBSTACLE");
					KoEvents.DispatchEvent(PLAYER_CRASHED, pCollider.gameObject, gameObject, false);
					KoSingletonComponent<UdFxManager>.Instance.SpawnSmokeFx(pCollider.transform);
				}

				 // One invulnerability charge is used per survived hit, and the count never goes
				 // below zero.
				 if(KoSingletonPrefab<UdGameManager>.Instance.ObstacleInvunrability > 0 ){
					KoSingletonPrefab<UdGameManager>.Instance.ObstacleInvunrability--;
				}

				return;
			}
			else
			{				
				if (pDeathType != E_DeathType.ZombieStarve && pCollider != null)	// Zombie hack for starve kill, sometimes collider can be null
					KoEvents.DispatchEvent(PLAYER_CRASHED, pCollider.gameObject, gameObject, true);
			}				

			gameManager.KillPlayer(pDeathType);

            base.Kill(pCollider, pDeathType);

            // After the death is processed, moving obstacles spawn smoke, while duck and obstacle
            // deaths record the killing transform on the game manager.
            if (pDeathType == E_DeathType.MovingObstacle)
            {
                KoSingletonComponent<UdFxManager>.Instance.SpawnSmokeFx(pCollider.transform);
            }
            else if (pDeathType == E_DeathType.Duck || pDeathType == E_DeathType.Obstacle)
            {
                gameManager.ObstacleKiller = pCollider.transform;
            }
        }

        public override void Revive()
        {
            base.Revive();
        }

        public override E_DeathType CheckDeathHitObstacle(Collider pCollider)
        {
            E_DeathType collision = E_DeathType.None;
            collision = base.CheckDeathHitObstacle(pCollider);
            return collision;
        }

        /// <summary>
        /// Acts only in the MurderVan state, and dispatches "tiltingUpdate" on each call there.
        /// Example with the defaults start 0.1, end 0.5, low 1.5, high 5: x = 0.3 gives (0.3 - 0.1)
        /// / 0.4 = 0.5, so speed = 3.25 and the offset grows by 3.25 * deltaTime. x = 0.8 is capped
        /// at 0.5, giving full speed. Values within ±0.1 leave the offset alone.
        /// </summary>
        public void Tilt(Vector3 pTiltValue)
        {
            if (KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.MurderVan)
            {
                float rawValueClampedZero = pTiltValue.x;
                float absValue = Mathf.Abs(rawValueClampedZero);

                bool tiltingHard = false;
                bool tiltedDirectionLeft = false;


                if (absValue > _murderVanSteeringThresholdStart)
                {
                    absValue = Mathf.Min(absValue, _murderVanSteeringThresholdEnd);
                    // Requires the end threshold to be greater than the start threshold. Otherwise
                    // the divisor is zero or negative.
                    float steeringTimePerc = (absValue - _murderVanSteeringThresholdStart) / (_murderVanSteeringThresholdEnd - _murderVanSteeringThresholdStart);
                    float speed = Mathf.Lerp(_murderVanSteeringSpeedLow, _murderVanSteeringSpeedHigh, steeringTimePerc);

                    if (pTiltValue.x > _murderVanSteeringThresholdStart)
                    {
						// The first event flag is set for a positive tilt and the second for a
						// negative one. Both are cleared at either road edge.
						tiltingHard = true;
                        _offset += speed * Time.deltaTime;
                    }
                    else if (pTiltValue.x < -_murderVanSteeringThresholdStart)
                    {
                        tiltedDirectionLeft = true;
                        _offset -= speed * Time.deltaTime;
                    }                

                    _offset = Mathf.Clamp(_offset, -1.5f, 1.5f);
	
					// Stop tilting when we are at an edge of the road.
                    if(_offset <= -1.5f || _offset >= 1.5f){
                        tiltedDirectionLeft = false;
						tiltingHard = false;
                    }

                    KoSingletonComponent<EsLevelManager>.Instance.SplineMover.FreeLaneOffset = _offset;
                }

                KoEvents.DispatchEvent("tiltingUpdate", tiltingHard, tiltedDirectionLeft);
            }
        }

        /// <summary>
        /// Physics steps are skipped while paused.
        /// </summary>
        protected override void FixedUpdate()
        {
			if (_isPaused)
				return;
			
            base.FixedUpdate();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            KoSingleton<EsInputManager>.Instance.UnregisterTiltHandler(this);

            KoEvents.RemoveListener(this);
        }

        public void UseSphereCollider()
        {
            _boxCollider.enabled = false;
            _sphereCollider.enabled = true;
            // Running uses the sphere with gravity. UseBoxCollider, used for the van, turns
            // gravity off.
            _rigidBody.useGravity = true;
        }

        public void UseBoxCollider()
        {
            _boxCollider.enabled = true;
            _sphereCollider.enabled = false;
            _rigidBody.useGravity = false;
        }

		private void OnPause(EventParamsInfo epi)
		{
			// The first event parameter is the paused flag. Pausing zeroes velocity and gravity
			// after saving them, and resuming restores them.
			bool isPaused = epi.GetObjectAtIndex<bool>(0);
			if (isPaused)
			{
				_lastVelocity = _rigidBody.velocity;
				_rigidBody.velocity = Vector3.zero;

				_lastUseGravity = _rigidBody.useGravity;
				_rigidBody.useGravity = false;
			}
			else
			{
				_rigidBody.useGravity = _lastUseGravity;
				_rigidBody.velocity = _lastVelocity;
			}

			_isPaused = isPaused;
		}
    }
}
