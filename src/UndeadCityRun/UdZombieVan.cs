/*
 * A zombie that, after WaitForTarget, moves backwards along its local forward axis each fixed step
 * while the game is not paused. Deactivating, smashing or attacking stops that movement. Die
 * repeats the base death steps but reports the object's name, then slides the body backwards for
 * half a second. Jump raises the _character child along a curve over _jumpDuration and then fires
 * the wake-up trigger, while Duck only plays an animation.
 */
using UnityEngine;
using System.Collections;
using PrideLin;

namespace UndeadCityRun
{
    public class UdZombieVan : UdZombie
    {

        /// <summary>
        /// Length in seconds of the backwards slide after death.
        /// </summary>
        private const float TRAVEL_TIME = 0.5f;

        private KoCoroutine _moveCoroutine;

        [SerializeField]
        private AnimationCurve _jumpLaneCurve;

        /// <summary>
        /// Child whose local Y is raised during a jump.
        /// </summary>
        [SerializeField]
        private Transform _character;


        [SerializeField]
        private float _speed = 10f;

        public float Speed => _speed;

        [SerializeField]
        private float _jumpHeight = 1.5f;

        [SerializeField]
        private float _jumpDuration = 1f;

        public override bool RotateOnStart => true;
        public override bool Rotate => false;
        protected override void Start()
        {
            base.Start();
            _moveCoroutine = new KoCoroutine(this);
        }

        public override void WaitForTarget()
        {
            _moveCoroutine.Start(Move());
            base.WaitForTarget();
        }

        public override void Init(int pSplineIndex, E_ZombieType pZombieType, int pHealth)
        {
            base.Init(pSplineIndex, pZombieType, pHealth);

            _throwAway = false;
        }

        public override void DeActivate()
        {
            _moveCoroutine.Stop();
            base.DeActivate();
        }

        public override bool BeSmashed(int pDamages, KoPool pImpactPoolFx, bool pInstantKill)
        {
            _moveCoroutine.Stop();
            return base.BeSmashed(pDamages, pImpactPoolFx, pInstantKill);
        }

        public override void Attack()
        {
            _moveCoroutine.Stop();
            base.Attack();
        }

        IEnumerator Move()
        {
            while (true)
            {
                if (KoSingletonPrefab<UdGameManager>.Instance.currentGameState != E_GameState.Paused)
                {
                    // The negative speed moves the zombie along its local -forward axis.
                    transform.Translate(Vector3.forward * -_speed * Time.deltaTime);
                }
                yield return new WaitForFixedUpdate();
            }
        }

        public override void Die(float pBlendValue)
        {
            // zombie should no longer be able to attack the character
            _attackTrigger.enabled = false;

            // start the zombie death animation
            _animatorController.Die(pBlendValue);
            // The score manager receives the GameObject's name here, not the zombie type name.
            KoSingletonComponent<UdScoreManager>.Instance.KillZombie(name, _head.position);

            State = new UdDeadState();
            // Runs with StartCoroutine rather than _moveCoroutine, so DeActivate does not stop it.
            StartCoroutine(VanZombieDeathCoroutine());
        }

        IEnumerator VanZombieDeathCoroutine()
        {
            float t = TRAVEL_TIME;

            while(t > 0)
            {
                t -= Time.deltaTime;
                // Example: at player speed 10 the slide moves 15 units per second against forward,
                // about 7.5 units over 0.5 s.
                transform.position += transform.forward * KoSingletonPrefab<UdGameManager>.Instance.PlayerSpeed * 1.5f * Time.deltaTime * (-1f);
                yield return new WaitForEndOfFrame();
            }
        }


        protected override void Jump()
        {
            _animatorController.Jump();
            // Started with StartCoroutine, so each call begins a separate lift coroutine.
            StartCoroutine(DoJump());
        }

        protected override void Duck()
        {
            _animatorController.Duck();
        }

        protected IEnumerator DoJump()
        {
            float time = _jumpDuration;

            while (time > 0f)
            {
                // The fraction runs from 0 to 1: with a duration of 1 and 0.25 s elapsed it is
                // 0.25, and the height is curve(0.25) × _jumpHeight.
                float percentage = 1f - (time / _jumpDuration);
                float jumpHeight = _jumpLaneCurve.Evaluate(percentage) * _jumpHeight;

                _character.SetLocalPositionY(jumpHeight);

                time -= Time.deltaTime;
                yield return null;

            }

            // The last loop step may stop above the ground, so the height is set to 0 explicitly.
            _character.SetLocalPositionY(0);

            // The wake-up trigger fires once the jump has finished.
            _animatorController.WakeUp();
        }
    }
}
