/*
 * A zombie that, once WaitForTarget runs, moves along its local forward axis at _speed units per
 * second, stepping each fixed update while the game is not paused. Deactivating, smashing or
 * attacking stops the movement. Init also clears the throw-away flag.
 */
using UnityEngine;
using System.Collections;
using PrideLin;

namespace UndeadCityRun
{
    public class UdZombieRunner : UdZombie
    {
        private KoCoroutine _moveCoroutine;

        [SerializeField]
        private float _speed = 10f;

        public float Speed => _speed;

        public override bool RotateOnStart => true;
        public override bool Rotate => false;
        protected override void Start()
        {
            base.Start();
            // The coroutine wrapper exists only after Start, so WaitForTarget, DeActivate,
            // BeSmashed and Attack rely on Start having run.
            _moveCoroutine = new KoCoroutine(this);
        }

        public override void WaitForTarget()
        {
            // Movement starts before the base wake-up, and the loop runs until one of the Stop
            // calls.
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
                    // Translate uses local space, so the zombie walks whichever way it faces after
                    // the spawner's 180-degree turn.
                    transform.Translate(Vector3.forward * _speed * Time.deltaTime);
                }
                yield return new WaitForFixedUpdate();
            }
        }
    }
}
