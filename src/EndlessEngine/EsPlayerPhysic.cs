/*
 * Moves the runner's Rigidbody with impulses for jumping and diving and with a manual gravity
 * force. Its behavior is delegated to the current EsPlayerState, which receives jump, duck, land,
 * lane-change, trigger and per-step calls. Public helpers such as Jump(float), ApplyGravity,
 * CheckFall, CheckForLand and ClampFallingSpeed take the player, and states are passed it. Awake
 * registers the component with the input and level managers, then leaves it disabled with gravity
 * off until the level-start event turns both on. Collisions are sorted by tag, layer and contact
 * normal into duck passes, landings, near misses and fatal hits. Results are broadcast through
 * KoEvents using the string constants below.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PrideLin;
using UltimateRunFramework;
using UndeadCityRun;
using UnityEngine;

namespace EndlessEngine
{
    public class EsPlayerPhysic : MonoBehaviour, EsIDucker, EsIJumper
    {
        /// <summary>
        /// These event names are dispatched through KoEvents. PLAYER_CRASHED carries the obstacle,
        /// the player and false. PLAYER_MOVED carries the player, the distance moved and the delta
        /// time. The other three events carry no arguments.
        /// </summary>
        public const string PLAYER_CRASHED = "PLAYER_CRASHED";
        public const string PLAYER_MOVED = "PLAYER_MOVED";
        public const string DUCK_OBSTACLE = "DUCK_OBSTACLE";
        public const string JUMP_OBSTACLE = "JUMP_OBSTACLE";
        public const string CLIP_OBSTACLE = "CLIP_OBSTACLE";
        
        #region Fields
        [SerializeField]
        protected float _jumpForce = 20f;
        [SerializeField]
        protected float _diveForce = 60f;
        [SerializeField]
        protected float _gravityForce = 10f;
        [SerializeField]
        protected float _jumpCooldown = 0.3f;
        /// <summary>
        /// The time in seconds that IsNearMissing stays true after a near miss. A side hit inside
        /// this window is treated as a real hit unless the game mode is Zombie.
        /// </summary>
        [SerializeField]
        protected float _nearMissCooldown = 3f;
        [SerializeField]
        protected float _duckDuration = 0.75f;
        /// <summary>
        /// The downward speed at which ApplyGravity stops adding force. Beyond it,
        /// ClampFallingSpeed eases the speed back toward this limit.
        /// </summary>
        [SerializeField]
        protected float _maxFallingSpeed = 100f;
        [SerializeField]
        protected float _decelerationSpeed = 20f;
        [SerializeField]
        protected float _nearMissOffset = 0.2f;
        /// <summary>
        /// CheckFall reports a fall only once the downward speed exceeds this value, so small dips
        /// while grounded are ignored.
        /// </summary>
        [SerializeField]
        protected float _velocityToFall = 0.5f;
        [SerializeField]
        protected EsPlayerAnimatorControllerBase _animatorController;

        /// <summary>
        /// The length of the downward ray used by CheckForLand.
        /// </summary>
        [SerializeField] 
        protected float _impactOffset = 1f;
        
        protected KoCoroutine _fallingCoroutine;
        protected KoCoroutine _jumpPadCooldown;
        
        protected Rigidbody _rigidBody;
        /// <summary>
        /// The local height at the last jump, at the start of a detected fall, or at Enable. It is
        /// exposed through JumpStartHeight.
        /// </summary>
        protected float _jumpStartHeight;
        protected EsPlayerState _state;
        /// <summary>
        /// The parent's local position at the previous FixedUpdate, used to measure how far the
        /// runner moved in each physics step.
        /// </summary>
        private Vector3 _lastPosition;

        protected System.Action _onLand;
        protected System.Action _onFall;
        protected System.Action _onDuck;

        /// <summary>
        /// Snapshotted in Awake after Init has run, so constraints set by a subclass's Init are the
        /// ones Enable restores after Disable has reduced them to FreezeRotation.
        /// </summary>
        protected RigidbodyConstraints _normalConstraints = RigidbodyConstraints.FreezeAll;

        protected bool _doMovementCheck = true;

        protected Vector3 _startLocalPosition = Vector3.zero;
        #endregion

        #region Properties
        public float JumpStartHeight => _jumpStartHeight;
        public float JumpForce => _jumpForce;
        /// <summary>
        /// The setter calls Exit on the outgoing state and then Enter on the new one. On the first
        /// assignment there is no outgoing state, so Exit is skipped. The value must not be null
        /// because Enter is called on it. _state is used without null checks elsewhere, so a state
        /// must be set before the component is enabled or collides.
        /// </summary>
        public EsPlayerState State
        {
            get { return _state; }
            set
            {
                if (_state != null)
                {
                    _state.Exit(this, _animatorController);
                }

                _state = value;
                _state.Enter(this, _animatorController);
            }
        }

        public float Gravity
        {
            get { return _gravityForce; }
            set { _gravityForce = value; }
        }
        public Vector3 LastPosition { get => _lastPosition; set => _lastPosition = value; }
        public Rigidbody Rigidbody => _rigidBody;
        public float JumpCooldown => _jumpCooldown;
        public Vector3 StartLocalPosition => _startLocalPosition;

        #endregion

        #region Monobehaviour Methods

        /// <summary>
        /// Undoes RegisterInputs, so the input manager stops sending jump and duck calls to a
        /// destroyed object.
        /// </summary>
        protected virtual void OnDestroy()
        {
            var inputs = KoSingleton<EsInputManager>.Instance;
            inputs.UnregisterJumper(this);
            inputs.UnregisterDucker(this);
        }

        /// <summary>
        /// Frees position while keeping rotation frozen, zeroes the velocity, turns gravity off and
        /// disables the component so FixedUpdate stops driving the state.
        /// </summary>
        public void Disable()
        {
            _rigidBody.constraints = RigidbodyConstraints.FreezeRotation;
            ResetSpeed();
            _rigidBody.useGravity = false;
            ResetSpeed();
            enabled = false;
        }

        /// <summary>
        /// Records the current height as the jump start before re-enabling. It then zeroes the
        /// velocity and restores the constraints captured in Awake.
        /// </summary>
        public void Enable()
        {
            _jumpStartHeight = transform.localPosition.y;
            enabled = true;
            _rigidBody.useGravity = true;
            ResetSpeed();
            _rigidBody.constraints = _normalConstraints;
        }

        private void RegisterInputs()
        {
            var inputs = KoSingleton<EsInputManager>.Instance;
            inputs.RegisterJumper(this);
            inputs.RegisterDucker(this);
        }

        /// <summary>
        /// The Rigidbody is fetched before Init, so subclasses can use it there. The component ends
        /// disabled with gravity off, so nothing moves or updates until OnLevelStart.
        /// </summary>
        protected virtual void Awake()
        {
            IsNearMissing = false;
            _startLocalPosition = transform.localPosition;
            _rigidBody = this.GetComponent<Rigidbody>();
            _fallingCoroutine = new KoCoroutine(this);
            _jumpPadCooldown = new KoCoroutine(this);


            var levelManager = KoSingletonComponent<EsLevelManager>.Instance;
            levelManager.OnLevelStart += OnLevelStart;
            levelManager.PlayerPhysic = this;

            RegisterInputs();

            Init();
            
            _normalConstraints = _rigidBody.constraints;

            this.enabled = false;
            _rigidBody.useGravity = false;
        }
               
        /// <summary>
        /// Handles the level start only once: it unsubscribes itself, starts listening for lane
        /// changes, and seeds _lastPosition so the first FixedUpdate does not measure distance from
        /// the origin.
        /// </summary>
        protected virtual void OnLevelStart(EsLevelData pLevelData)
        {
            var levelManager = KoSingletonComponent<EsLevelManager>.Instance;
            levelManager.OnLevelStart -= OnLevelStart;

            var splineMover = levelManager.SplineMover;
            splineMover.OnBeginChangeDirection += OnChangeDirection;
            
            _lastPosition = transform.parent.localPosition;
            
            _rigidBody.useGravity = true;
            this.enabled = true;

            ResetSpeed();
        }

        /// <summary>
        /// Only Left and Right are forwarded to the current state. Any other direction is ignored.
        /// </summary>
        private void OnChangeDirection(E_Direction pDirection, Vector3 pFrom, EsSpline pTargetSpline)
        {
            if (pDirection == E_Direction.Left)
            {
                _state.MoveLeft(_animatorController);
            }
            else if (pDirection == E_Direction.Right)
            {
                _state.MoveRight(_animatorController);
            }
        }

        protected virtual void Init() { }
        #endregion
        
        #region Physic
        /// <summary>
        /// The input path goes through the state with the serialized force. The state decides
        /// whether the jump happens, and Jump(float) is the overload that applies the impulse.
        /// </summary>
        public void Jump()
        {
            _state.Jump(this, _jumpForce);
        }
        
        /// <summary>
        /// Stops any running fall routine before the upward impulse, and records the take-off
        /// height in _jumpStartHeight.
        /// </summary>
        public void Jump(float pForce)
        {
            _jumpStartHeight = transform.localPosition.y;
            _fallingCoroutine.Stop();
            _rigidBody.AddForce(transform.up * pForce, ForceMode.Impulse);
        }
        
        public void StopJump()
        {
            _state.ReleaseJump(this);
        }
        public void EndJump()
        {
            _state.EndJump(this);
        }
        public void HoldJump()
        {
            _state.HoldJump(this);
        }
        /// <summary>
        /// Unlike Jump and Duck, Dive bypasses the state and applies the downward impulse directly.
        /// </summary>
        public void Dive()
        {
            _rigidBody.AddForce(-transform.up * _diveForce, ForceMode.Impulse);
        }
        public void Duck()
        {
            _state.Duck(this);
        }
        public void OnEndDuck()
        {
            _state.EndDuck(this);
        }

        /// <summary>
        /// Gravity is applied as a continuous force along −transform.up each time this is called.
        /// It is skipped once the y velocity has reached −_maxFallingSpeed.
        /// </summary>
        public void ApplyGravity(float pDeltaTime)
        {
            if (_rigidBody.velocity.y <= -_maxFallingSpeed)
            {
                return;
            }
            _rigidBody.AddForce(-transform.up * _gravityForce, ForceMode.Force);
        }

        /// <summary>
        /// For example, with _velocityToFall at 0.5, a y velocity of −0.6 returns true and resets
        /// _jumpStartHeight to the current height, so the fall is measured from here.
        /// </summary>
        public bool CheckFall()
        {
            if (_rigidBody.velocity.y < -_velocityToFall)
            {
                _jumpStartHeight = transform.localPosition.y;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Casts a ray of length _impactOffset from the player's position against the Ground and
        /// Obstacle layers only.
        /// </summary>
        public bool CheckForLand()
        {
            return Physics.Raycast(transform.position, transform.TransformDirection(-transform.up),
                _impactOffset, LayerMask.GetMask(new[] { "Ground", "Obstacle"}));
        }

        /// <summary>
        /// Lerps toward the limit rather than snapping to it. With a limit of 100, a velocity of
        /// −120, a delta time of 0.02 and a deceleration of 20, t is 0.4 and the new y velocity is
        /// −112.
        /// </summary>
        public void ClampFallingSpeed()
        {
            if (_rigidBody.velocity.y < -_maxFallingSpeed)
            {
                _rigidBody.SetVelocityY(Mathf.Lerp(_rigidBody.velocity.y, -_maxFallingSpeed,
                    Time.deltaTime * _decelerationSpeed));
            }
        }
        #endregion
        
        #region Collision
        /// <summary>
        /// Distance is measured on the parent's local position, not this body's. The PLAYER_MOVED
        /// event is suppressed while _doMovementCheck is false. The state update runs in every step
        /// regardless.
        /// </summary>
        protected virtual void FixedUpdate()
        {
            float deltaTime = Time.deltaTime;
            Vector3 currentPos = transform.parent.localPosition;
            float moveDistance = Vector3.Distance(_lastPosition, currentPos);
            _lastPosition = currentPos;
            if (_doMovementCheck)
                KoEvents.DispatchEvent(PLAYER_MOVED, gameObject, moveDistance, deltaTime);
            _state.FixedUpdate(this, _animatorController, deltaTime);
        }

        /// <summary>
        /// Enter and Stay both resolve the collision, so a contact that lasts several physics steps
        /// is re-evaluated in each of them.
        /// </summary>
        private void OnCollisionEnter(Collision pCollision)
        {
            ResolveCollision(pCollision);
        }

        private void OnCollisionStay(Collision pCollision)
        {
            ResolveCollision(pCollision);
        }

        /// <summary>
        /// Hook for subclasses. Returning true skips all of the default handling in
        /// ResolveCollision.
        /// </summary>
        protected virtual bool ResolveCollisionSpecific(Collision pCollision)
        {
            return false;
        }

        private void ResolveCollision(Collision pCollision)
        {
            if (ResolveCollisionSpecific(pCollision))
            {
                return;
            }
            
            // Passes only when the state reports ducking. The collider becomes a trigger, so
            // further contact goes to the trigger path. A Duck-tagged obstacle hit while not
            // ducking falls through to the normal-based checks below.
            if (pCollision.gameObject.CompareTag("Duck") && _state.IsDucking)
            {
                KoEvents.DispatchEvent(DUCK_OBSTACLE);
                pCollision.collider.isTrigger = true;
            }
            //We check if we hit an obstacle (the part that will make us stumble) we can hit sideways
            else if ( pCollision.collider.gameObject.layer == LayerMask.NameToLayer("Stumble Obstacle"))
            {
                E_Direction movingDirection = KoSingletonComponent<EsLevelManager>.Instance.SplineMover.MovingDirection;
                // On an obstacle in the side layer, the first hit is a near miss. A hit while the
                // near-miss window is open is another near miss in Zombie mode and a real hit
                // otherwise.
                if (PlayerCanBeHit(pCollision.collider))
                {
                    if (IsNearMissing)
                    {
                        if (KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Zombie)
                        {
                            NearMiss(pCollision.collider, movingDirection);
                        }
                        else
                        {
                            HitObstacle(pCollision.collider);
                        }
                    }
                    else
                    {
                        NearMiss(pCollision.collider, movingDirection);
                    }
                }
            }
            else
            {
                // Only the first contact point is used. Its normal is compared with the player's
                // forward, right and up axes through dot products.
                ContactPoint contactPoint = pCollision.contacts[0];
                Vector3 normal = contactPoint.normal;
                float collisionAngleFwd = Vector3.Dot(normal, transform.forward);
                float collisionAngleRgt = Vector3.Dot(normal, transform.right);
                
                // Both vectors are unit length, so this holds only when the normal matches
                // transform.forward. The collider is then disabled and nothing else happens.
                if (collisionAngleFwd >= 1)
                {
                    pCollision.collider.enabled = false;
                }
                else
                {
                    // A normal within 60° of the player's up (dot > 0.5) counts as ground and
                    // hands off to the state's Land.
                    if (Vector3.Dot(normal, transform.up) > 0.5f) //ground
                    {
                        Land();
                    }
                    else if (Mathf.Abs(collisionAngleRgt) > 0.5f)
                    {
                        E_Direction movingDirection = KoSingletonComponent<EsLevelManager>.Instance.SplineMover.MovingDirection;

                        // The side of the contact, from the sign of the right dot, is compared
                        // with the integer value of the moving direction. When they differ, each
                        // near miss also calls Bounce with the contact point. Apart from that,
                        // both branches share the same near-miss and hit rules.
                        int collisionDir = (int)Mathf.Sign(collisionAngleRgt);
                        if (collisionDir != (int)movingDirection)
                        {
                            //Player was coming from the other side, it means that we need to display the obstacle so the player can see it before hitting it
                            if (PlayerCanBeHit(pCollision.collider))
                            {
                                if (IsNearMissing)
                                {
                                    if (KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Zombie)
                                    {
                                        NearMiss(pCollision.collider, movingDirection);
                                        KoSingleton<EsInputManager>.Instance.Bounce(contactPoint.point, false);
                                    }
                                    else
                                    {
                                        HitObstacle(pCollision.collider);
                                    }
                                }
                                else
                                {
                                    NearMiss(pCollision.collider, movingDirection);
                                    KoSingleton<EsInputManager>.Instance.Bounce(contactPoint.point, false);
                                }
                            }
                        }
                        //We are looking at the same direction our character is moving
                        else
                        {
                            if (PlayerCanBeHit(pCollision.collider))
                            {
                                if (IsNearMissing)
                                {
                                    if (KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Zombie)
                                    {
                                        NearMiss(pCollision.collider, movingDirection);
                                    }
                                    else
                                    {
                                        HitObstacle(pCollision.collider);
                                    }
                                }
                                else
                                {
                                    NearMiss(pCollision.collider, movingDirection);
                                }
                            }
                        }
                    }
                    else if (collisionAngleFwd < -0.9999f)
                    {
                        // A normal within about 0.8° of straight against the player's forward is a
                        // head-on hit. It goes to HitObstacle directly, with no near-miss chance.
                        if (PlayerCanBeHit(pCollision.collider))
                        {
                            HitObstacle(pCollision.collider);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns false in the MurderVan state, with a Shield power-up, or with a special weapon.
        /// In each of these cases it first calls Kill with E_DeathType.None, which still calls
        /// Die(None) on the animator controller and disables the obstacle's collider.
        /// </summary>
        private bool PlayerCanBeHit(Collider col)
        {
            if (KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.MurderVan)
            {
                Kill(col, E_DeathType.None);
                return false;
            }
            
            if (KoSingletonPrefab<UdGameManager>.Instance.Character.WeaponPowerUp != null &&
                KoSingletonPrefab<UdGameManager>.Instance.Character.WeaponPowerUp.PowerUpType ==
                E_PowerUpType.Shield)
            {
                Kill(col, E_DeathType.None);
                return false;
            }

            if (KoSingletonPrefab<UdGameManager>.Instance.Character.Weapon != null &&
                KoSingletonPrefab<UdGameManager>.Instance.Character.Weapon.IsSpecial)
            {
                Kill(col, E_DeathType.None);
                return false;
            } 
            
            return true;
        }
        
        /// <summary>
        /// In Zombie mode this drains the brain meter first. It then dispatches PLAYER_CRASHED and
        /// CLIP_OBSTACLE, opens the near-miss window with a coroutine, disables the collider so the
        /// same obstacle cannot hit again, and plays the animation.
        /// </summary>
        public virtual void NearMiss(Collider pCollider, E_Direction pDirection)
        {
            if (KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Zombie)
            {
                KoSingletonPrefab<UdGameManager>.Instance.Character.BrainMeterDrain();
            }
            
            Debug.LogError("NEAR MISS");
            KoEvents.DispatchEvent(PLAYER_CRASHED, pCollider.gameObject, this.gameObject, false);
            KoEvents.DispatchEvent(CLIP_OBSTACLE);
            ChasingZombiesManager.Instance.NearMiss(true, true);
            StartCoroutine(NearMissCooldown());
            pCollider.enabled = false;
            _animatorController.NearMiss(pDirection);
        }

        private bool CheckNearMiss(Collider pCollider)
        {
            return false;
        }

        /// <summary>
        /// The chasing zombies are notified whenever the character is not invulnerable, even when
        /// CheckDeathHitObstacle later returns None and no Kill follows.
        /// </summary>
        public virtual void HitObstacle(Collider pCollider)
        {
            if (!KoSingletonPrefab<UdGameManager>.Instance.Character.Invulnerable)
            {
                ChasingZombiesManager.Instance.playerKilled();
                ChasingZombiesManager.Instance.ChasingZombiesAttack();
            }
            
            E_DeathType deathType = CheckDeathHitObstacle(pCollider);

            if (deathType != E_DeathType.None)
            {
                Kill(pCollider, deathType);
            }
        }

        /// <summary>
        /// God mode yields None. A Duck-tagged obstacle hit while grounded yields Duck. An obstacle
        /// with an EsMovingObstacle component yields MovingObstacle. Anything else yields Obstacle.
        /// </summary>
        public virtual E_DeathType CheckDeathHitObstacle(Collider pCollider)
        {
            if (CheckNearMiss(pCollider) || EsDebugConsole.GodMode)
            {
                return E_DeathType.None;
            }
            
            E_DeathType deathType = E_DeathType.Obstacle;
            if (_state.IsGrounded && pCollider.gameObject.CompareTag("Duck"))
            {
                deathType = E_DeathType.Duck;
            }
            else if (pCollider.GetComponent<EsMovingObstacle>() != null)
            {
                deathType = E_DeathType.MovingObstacle;
            }
            
            return deathType;
        }
        
        /// <summary>
        /// A null collider is allowed. The collider is left enabled for a ZombieStarve death.
        /// </summary>
        public virtual void Kill(Collider pCollider, E_DeathType pDeathType)
        {
            _animatorController.Die(pDeathType);
            if (pDeathType != E_DeathType.ZombieStarve && pCollider != null)
            {
                pCollider.enabled = false;
            }
        }

        public virtual void Revive()
        {
            _animatorController.Revive();
            ChasingZombiesManager.Instance.playerRevive(); //just to be safe.
        }

        /// <summary>
        /// The flag tells the state whether this is the first contact (true) or a later stay step
        /// (false).
        /// </summary>
        private void OnTriggerEnter(Collider pCollider)
        {
            ResolveTrigger(pCollider, true);
        }

        private void OnTriggerStay(Collider pCollider)
        {
            ResolveTrigger(pCollider, false);
        }

        private void ResolveTrigger(Collider pCollider, bool pIsEntering)
        {
            _state.ResolveTrigger(this, pCollider, pIsEntering);
        }
        #endregion

        /// <summary>
        /// Only the linear velocity is cleared. Angular velocity is left as it is.
        /// </summary>
        public void ResetSpeed()
        {
            _rigidBody.velocity = Vector3.zero;
        }

        private void Land()
        {
            _state.Land(this);
        }

        private void OnDrawGizmos()
        {
        }

        public bool IsNearMissing { get; set; }
        
        public float DuckDuration => _duckDuration;
        
        /// <summary>
        /// Holds the near-miss flag for _nearMissCooldown seconds, then clears it and tells
        /// ChasingZombiesManager the near miss is over.
        /// </summary>
        public IEnumerator NearMissCooldown()
        {
            IsNearMissing = true;
            yield return new WaitForSeconds(_nearMissCooldown);
            IsNearMissing = false;
            ChasingZombiesManager.Instance.NearMiss(false, true);
        }

        /// <summary>
        /// When false, FixedUpdate still runs the state but no longer dispatches PLAYER_MOVED.
        /// </summary>
        public void SetDoMovementCheck(bool check)
        {
            _doMovementCheck = check;
        }
    }
}
