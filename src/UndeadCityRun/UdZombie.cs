/*
 * Base pooled zombie whose behaviour is handed to a swappable state object. That object receives
 * trigger and collision callbacks, the FixedUpdate tick and visibility events. Four trigger
 * colliders are switched in stages: sight while asleep, lock-target after WaitForTarget, attack
 * after AcquireTarget, and combat once ResolveCombat first runs. Attack, Kill, Die and DeActivate
 * switch them off again. BeSmashed subtracts damage, reports it to the score manager and returns
 * whether health reached zero. ReturnToPool puts animation, triggers, state and mesh pivots back
 * to rest, and Init must run after each spawn to reset targeting and health.
 */
using UnityEngine;
using System.Collections;
using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
    public class UdZombie : UdAIBase
    {
        /// <summary>
        /// Spawner reference
        /// </summary>
        public UdZombieSpawner spawner;

        // ///////////////
        // COMPOSITION
        /// <summary>
        /// Animator Controller
        /// </summary>
        [SerializeField]
        protected UdZombieAnimatorController _animatorController;

        /// <summary>
        /// Sight Trigger
        /// </summary>
        [SerializeField]
        protected BoxCollider _sightTrigger;

        /// <summary>
        /// Lock Target Trigger
        /// </summary>
        [SerializeField]
        protected BoxCollider _lockTargetTrigger;

        /// <summary>
        /// Attack Trigger
        /// </summary>
        [SerializeField]
        protected BoxCollider _attackTrigger;

        /// <summary>
        /// Combat Trigger
        /// </summary>
        [SerializeField]
        protected Collider _combatTrigger;

        /// <summary>
        /// Need duck to kill
        /// </summary>
        [SerializeField]
        protected bool _needDuckToKill;

        /// <summary>
        /// Need jump to kill
        /// </summary>
        [SerializeField]
        protected bool _needJumpToKill;

        /// <summary>
        /// Its BecameInvisible event is subscribed in Awake and forwarded to the current state.
        /// </summary>
        [SerializeField]
        protected KoVisibleChecker _visibleChecker;

        [SerializeField]
        protected Transform _head;

        [SerializeField]
        protected Transform _belly;

        /// <summary>
        /// Pivots turned by LookAt and restored by ResetRotation; both keep each pivot at zero
        /// local position.
        /// </summary>
        [SerializeField]
        private Transform[] _meshPivots;

        /// <summary>
        /// Optional pool used on death to spawn a bombshell when the zombies_explode bonus roll
        /// succeeds.
        /// </summary>
        [SerializeField] private KoPool _reviveExplosion;

        /// <summary>
        /// UdHangZombie, UdZombieRunner and UdZombieVan set this to false in their Init.
        /// </summary>
        [SerializeField]
        protected bool _throwAway = true;

        // //////////////
        // STATE
        protected Rigidbody _rigidBody;
        /// <summary>
        /// Found in Awake; Init enables it and DeActivate disables it.
        /// </summary>
        protected Collider _bodyCollider;
        public BoxCollider SightTrigger => _sightTrigger;
        public Transform Head => _head;
        public Transform Belly => _belly;
        public int Health => _health;
        public Rigidbody Rigidbody => _rigidBody;
        public Collider BodyCollider => _bodyCollider;
        protected UdIZombieState _state;
        private E_ZombieType _zombieType;
        private E_DamageType _lastDamageType;
        private UdWeapon _lastWeaponDamage;
        /// <summary>
        /// Incremented by every BeSmashed call and not reset by Init; the first hit selects wake-up
        /// blend 3 and later hits blend 4.
        /// </summary>
        protected int _nbHits;
        /// <summary>
        /// Set when CanBeTargeted grants a claim, and blocks further claims until
        /// WaitToBeReTargeted or Init clears it.
        /// </summary>
        protected bool _hasBeenTargeted;
        protected KoCoroutine _waitToBeRetargeted;
        /// <summary>
        /// Stays at 1 until Init assigns the value chosen by the spawner.
        /// </summary>
        protected int _health = 1;

        /// <summary>
        /// Static, so every zombie draws its Init wake-up blend from one shared sequence.
        /// </summary>
        protected static KoPlaylistedRandomNumber _randomWakeUp = new KoPlaylistedRandomNumber(0, 2);

        /// <summary>
        /// Copied from the spawner in Init. UdZombieSpawner.Flip negates it, and UdHangZombie
        /// checks its sign.
        /// </summary>
        public int SplineIndex{ get; set; }
        public int TargetSplineIndex { get; set; }

        public virtual bool RotateOnStart => true;
        public virtual bool Rotate => true;

        /// <summary>
        /// Assigning calls Exit on the previous state, if there is one, then Enter on the new one.
        /// The new value must not be null, because Enter is called on it.
        /// </summary>
        public UdIZombieState State
        {
            get
            {
                return _state;
            }
            set
            {
                if (_state != null)
                {
                    _state.Exit(this);
                }
                _state = value;
                _state.Enter(this);
            }
        }

        public E_ZombieType ZombieType => _zombieType;

        public E_DamageType LastDamageType
        {
            get { return _lastDamageType; }
            set { _lastDamageType = value; }
        }

        public UdWeapon LastWeaponDamage
        {
            get { return _lastWeaponDamage; }
            set { _lastWeaponDamage = value; }
        }

        // ///////////////
        // INITIALIZATION
        protected virtual void Awake()
        {
            // Init, DeActivate and CanBeTargeted use the collider and the retarget coroutine
            // wrapper created here.
            _bodyCollider = GetComponent<Collider>();
            _visibleChecker.BecameInvisible += OnBecameInvisible;
            _waitToBeRetargeted = new KoCoroutine(this);
        }

        protected virtual void Start()
        {
            _rigidBody = GetComponent<Rigidbody>();
            // Both Start and Init assign a fresh sleep state.
            State = new UdSleepState();
        }

        /// <summary>
        /// Clears the targeting claim, returns to sleep, leaves only the sight trigger and the body
        /// collider enabled, stores health and picks a wake-up blend.
        /// </summary>
        public virtual void Init(int pSplineIndex, E_ZombieType pZombieType, int pHealth)
        {
            _hasBeenTargeted = false;
            SplineIndex = pSplineIndex;
            State = new UdSleepState();
            _sightTrigger.enabled = true;
            _lockTargetTrigger.enabled = false;
            _attackTrigger.enabled = false;
            _combatTrigger.enabled = false;
            _zombieType = pZombieType;
            _bodyCollider.enabled = true;
            _health = pHealth;

            _animatorController.SetWakeUpBlend(_randomWakeUp.Next());
        }

        /// <summary>
        /// Grants one caller a claim on this zombie. It returns false if the zombie is already
        /// claimed or the state refuses. Otherwise it marks the claim and schedules its release
        /// after the travel time from pPosition at pSpeed plus 0.25 s. Example: 20 units at speed
        /// 40 takes 0.5 s, so the claim clears after 0.75 s.
        /// </summary>
        public bool CanBeTargeted(Vector3 pPosition, float pSpeed)
        {
            if(_hasBeenTargeted || !_state.CanBeTargeted)
            {
                return false;
            }
            
            _hasBeenTargeted = true;

            float duration = Vector3.Distance(pPosition, transform.position) / pSpeed;
            _waitToBeRetargeted.Start(WaitToBeReTargeted(duration));
            
            return true;
        }

        /// <summary>
        /// Runs through _waitToBeRetargeted so that DeActivate can stop it before it clears the
        /// flag.
        /// </summary>
        private IEnumerator WaitToBeReTargeted(float pDuration){
            yield return new WaitForSeconds(pDuration + 0.25f);
            _hasBeenTargeted = false;
        }

        /// <summary>
        /// Second stage: the sight trigger is swapped for the lock-target trigger and the wake-up
        /// animation plays.
        /// </summary>
        public virtual void WaitForTarget()
        {
            _sightTrigger.enabled = false;
            _lockTargetTrigger.enabled = true;
            _attackTrigger.enabled = false;
            _combatTrigger.enabled = false;

            _animatorController.WakeUp();
        }

        /// <summary>
        /// Third stage: the zombie is reparented under the level's world parent, ENEMY_READIES is
        /// dispatched with this zombie, and only the attack trigger is left on.
        /// </summary>
        public virtual void AcquireTarget()
        {
            transform.SetParent(EsLevelManager.Instance.WorldParent);
            KoEvents.DispatchEvent("ENEMY_READIES", this);

            _sightTrigger.enabled = false;
            _lockTargetTrigger.enabled = false;
            _attackTrigger.enabled = true;
            _combatTrigger.enabled = false;

            _animatorController.AcquireTarget();
        }

        /// <summary>
        /// The combat trigger is not touched here. Stopping the retarget wait leaves
        /// _hasBeenTargeted as it is until the next Init.
        /// </summary>
        public virtual void DeActivate()
        {
            _waitToBeRetargeted.Stop();
            _sightTrigger.enabled = false;
            _lockTargetTrigger.enabled = false;
            _attackTrigger.enabled = false;
            _bodyCollider.enabled = false;
            State = new UdSleepState();
        }

        public virtual void Attack()
        {
            _attackTrigger.enabled = false;
            _combatTrigger.enabled = false;
        }

        /// <summary>
        /// Unlike Die, this only disables triggers and animates; it neither scores nor changes
        /// state.
        /// </summary>
        public virtual void Kill(float pBlendValue)
        {
            _attackTrigger.enabled = false;
            _combatTrigger.enabled = false;

            _animatorController.Kill(pBlendValue);
        }

        /// <summary>
        /// The score manager receives the zombie type's name and the head position before the dead
        /// state is entered.
        /// </summary>
        public virtual void Die(float pBlendValue)
        {
            // zombie should no longer be able to attack the character
            _attackTrigger.enabled = false;

            // start the zombie death animation
            _animatorController.Die(pBlendValue);
            KoSingletonComponent<UdScoreManager>.Instance.KillZombie(ZombieType.ToString(), _head.position);

            State = new UdDeadState();
        }

        public virtual void BeAttacked()
        {
            _attackTrigger.enabled = false;
            _animatorController.BeAttacked();
            // The smashed state is constructed with false.
            State = new UdSmashedState(false);
        }

        /// <summary>
        /// Undoes LookAt by restoring identity rotation and zero offset on each pivot.
        /// </summary>
        public void ResetRotation()
        {
            for(int i = 0; i < _meshPivots.Length; ++i)
            {
                var pivots = _meshPivots[i];
                pivots.localRotation = Quaternion.identity;
                pivots.localPosition = Vector3.zero;
            }
        }

        public void LookAt(Transform pTarget, Vector3 pUp)
        {
            for (int i = 0; i < _meshPivots.Length; ++i)
            {
                var pivots = _meshPivots[i];
                // Each pivot is aimed at the target, then pinned back to zero local position.
                pivots.LookAt(pTarget, pUp);
                pivots.localPosition = Vector3.zero;
            }
        }
        /// <summary>
        /// Smash and zombie reduces health points
        /// </summary>
        public virtual bool BeSmashed(int pDamages, KoPool pImpactPoolFx, bool pInstantKill)
        {
            // Example: health 3 and damage 1 leave 2 and return false. Damage 5 leaves -2 and
            // reports 5 lost points. With pInstantKill, health becomes 0 and the lost amount
            // reported is the old health.
            int lastHealth = _health;
            _health -= pDamages;

            _nbHits++;
            // Replaces the random wake-up blend chosen in Init.
            _animatorController.SetWakeUpBlend( _nbHits == 1 ? 3 : 4);

            if (pInstantKill)
            {
                _health = 0;            
            }

            KoSingletonComponent<UdScoreManager>.Instance.HitZombie(lastHealth - _health);

            // Dynamite
            if (_health <= 0 && _reviveExplosion != null && Random.Range(0f, 1f) < KoSingletonComponent<UdRunBonusManager>.Instance.GetBonusValueIfActive("zombies_explode"))
            {
                // With the active zombies_explode bonus value as the probability, a bombshell is
                // spawned under the world parent at the explosion pool's position and detonated at
                // once.
                var bombshell = _reviveExplosion.Spawn<UdBombshell>(KoSingletonComponent<EsLevelManager>.Instance.WorldParent);
                bombshell.transform.position = _reviveExplosion.transform.position;
                bombshell.ForceExplosion();
            }

            // Any result at or below zero counts as dead, including overkill.
            return _health <= 0;
            
        }

        // /////////////////////
        // COLLIDER BEHAVIOURS
        private void OnTriggerEnter(Collider pCollider)
        {
            // Enter and Stay both go through ResolveTrigger, so the state sees an overlapping
            // collider on every physics step, not only on first contact.
            ResolveTrigger(pCollider);
        }

        private void OnTriggerStay(Collider pCollider){
            ResolveTrigger(pCollider);
        }



        protected virtual void ResolveTrigger(Collider pCollider)
        {
            // Only flags colliders on the Obstacle layer; the current state decides how to react.
            bool obstacle = pCollider.gameObject.layer == LayerMask.NameToLayer("Obstacle");
            _state.ResolveCollider(this, pCollider, obstacle);
        }

        private void OnCollisionEnter(Collision pCollision)
        {
            _state.ResolveCollision(this, pCollision);
        }

        private void OnCollisionStay(Collision pCollision)
        {
            _state.ResolveCollision(this, pCollision);
        }

        private void FixedUpdate()
        {
            // The state is ticked first; then a zombie whose spawner reference is null, including
            // a destroyed spawner, is sent back to the pool.
            _state.FixedUpdate(this);

            // garbage protection
            if(spawner == null){
                ReturnToPool();
            }
        }

        /// <summary>
        ///  Zombie return to pool
        /// </summary>
        public override void ReturnToPool()
        {
            // Order: sleep animation, then sleep state with colliders off, then pivot reset, then
            // the base pooling.
            _animatorController.Sleep();
            DeActivate();
            ResetRotation();
            base.ReturnToPool();
        }


        /// <summary>
        /// Check if bullet impact zombie
        /// </summary>
        public virtual bool CheckBullet(Collider pCollider)
        {
            // Bullet and Bullet Shellproof layers count. The bullet component is looked for on the
            // collider first, then on its parents. A splash plays, and damage is routed through
            // the game manager as Bullet damage.
            if ( pCollider.gameObject.layer == LayerMask.NameToLayer("Bullet") || pCollider.gameObject.layer == LayerMask.NameToLayer("Bullet Shellproof") ) 
            {
                var bullet = pCollider.GetComponent<UdBulletBase>();
                if(bullet == null){
                    bullet = pCollider.GetComponentInParent<UdBulletBase>();
                }

                Splash(bullet.ImpactPosition, bullet.transform);

                KoSingletonPrefab<UdGameManager>.Instance.AttackZombie(this, bullet.Damages, bullet.InstantKill, null, E_DamageType.Bullet, bullet.SpecialDeath);

                return true;
            }

            return false;
        }

        public void Splash(E_ImpactPosition pImpactPosition, Transform pImpact = null)
        {
            // An impact position not matched by any case leaves the splash at the world origin.
            Vector3 position = Vector3.zero;

            switch(pImpactPosition)
            {
                case E_ImpactPosition.Origin:
                    // Origin reads pImpact, so callers must pass a transform for this case.
                    position = pImpact.position;
                    break;
                case E_ImpactPosition.Head:
                    position = _head.position;
                    break;
                case E_ImpactPosition.Belly:
                    position = _belly.position;
                    break;
            }

            // spawn splash fx
            KoSingletonComponent<UdFxManager>.Instance.SpawnSplashFx(position, pImpact != null ? pImpact.eulerAngles : transform.eulerAngles);
        }

        /// <summary>
        /// Resolves the combat.
        /// </summary>
        /// <param name="pCollider">The Player collider.</param>
        public virtual void ResolveCombat(Collider pCollider)
        {

            // check bullet on support
            if (CheckBullet(pCollider))
            {
                return;
            }

            // if the character is invulnerable we skip the combat
            if (KoSingletonPrefab<UdGameManager>.Instance.Character.Invulnerable && !EsDebugConsole.GodMode)
            {
                return;
            }

            // On first contact the combat trigger is off, so the attack animation plays and the
            // trigger is switched on. Later contacts from the Weapon or Player layers are handed
            // to the game manager, and both branches make the same call.
            if (!_combatTrigger.enabled)
            {
                _attackTrigger.enabled = false;
                _animatorController.Attack();
                _combatTrigger.enabled = true;
            }
            else
            {
                if (pCollider.gameObject.layer == LayerMask.NameToLayer( "Weapon"))
                {
                    KoSingletonPrefab<UdGameManager>.Instance.ResolveCombat(this, _needDuckToKill, _needJumpToKill);
                }
                else if (pCollider.gameObject.layer == LayerMask.NameToLayer( "Player"))
                {
                    KoSingletonPrefab<UdGameManager>.Instance.ResolveCombat(this, _needDuckToKill, _needJumpToKill);
                }
            }
        }

        private void OnBecameInvisible()
        {
            _state.OnBecameInvisible(this);
        }

        /// <summary>
        /// Movement commands do nothing for the base zombie; UdZombieVan overrides Jump and Duck.
        /// </summary>
        protected override void GoLeft()
        {
        }

        protected override void GoRight()
        {
        }

        protected override void Jump()
        {
        }

        protected override void Duck()
        {
        }

        private void OnDrawGizmos()
        {
        }
    }
}
