/*
 * Implements the zombie states that UdZombie delegates to. Each class says whether the zombie can
 * be targeted and reacts to enter, exit, physics steps, trigger and collision notifications, and
 * leaving view. A state changes by assigning a new instance to pZombie.State, so fields such as
 * _isExiting and _smashDistance start fresh for each stay. Sleep moves to Wait, and Wait to Idle,
 * when CheckBullet returns false for a non-obstacle collider. Smashed flings the zombie and moves
 * to Dead or Wait after landing, or kills it on an obstacle.
 */
using UnityEngine;
using System.Collections;
using EndlessEngine;
using PrideLin;
using UndeadCityRun;

namespace UndeadCityRun
{
    /// <summary>
    /// Makes no transition of its own; the disabled body collider stops any further hits, and the
    /// zombie returns to the pool once unseen.
    /// </summary>
    public class UdDeadState : UdIZombieState
    {
        public bool CanBeTargeted { get { return false; } }

        public void Enter(UdZombie pZombie)
        {
            pZombie.ResetRotation();

            // Important: we don't want any more collisions
            pZombie.BodyCollider.enabled = false;
        }

        public void Exit(UdZombie pZombie)
        {
        }
         
        public void FixedUpdate(UdZombie pZombie)
        {
        }

        public void ResolveCollider(UdZombie pZombie, Collider pCollider, bool pIsObstacle)
        {
        }

        public void ResolveCollision(UdZombie pZombie, Collision pCollision)
        {
        }

        public void OnBecameInvisible(UdZombie pZombie)
        {
            pZombie.ReturnToPool();
        }
    }

    public class UdIdleState : UdIZombieState
    {
        /// <summary>
        /// Runs LookAtPlayer on the zombie; Exit stops it.
        /// </summary>
        private KoCoroutine _lookAtCoroutine;
        /// <summary>
        /// Set in Exit so that a notification arriving after Exit cannot restart the look-at
        /// coroutine.
        /// </summary>
        private bool _isExiting;

        public bool CanBeTargeted { get { return true; } }

        public void Enter(UdZombie pZombie)
        {
            _isExiting = false;
            _lookAtCoroutine = new KoCoroutine(pZombie);

            /// Check for new target
            pZombie.AcquireTarget();

            // Records the player's current spline index as the zombie's target spline index when
            // the state begins.
            pZombie.TargetSplineIndex = KoSingletonPrefab<UdGameManager>.Instance.Character.GetSplineIndex();
        }

        public void Exit(UdZombie pZombie)
        {
            _lookAtCoroutine.Stop();
            _isExiting = true;
        }

        public void FixedUpdate(UdZombie pZombie)
        {

        }

        public void ResolveCollider(UdZombie pZombie, Collider pCollider, bool pIsObstacle)
        {
            if(pIsObstacle)
            {
                return;
            }

            // Combat is resolved for every non-obstacle collider, whether or not the zombie then
            // turns.
            pZombie.ResolveCombat(pCollider);
 
            /// Note: Don't rotate the enemy, because we want to anticipate the meat
            if (!_isExiting && pZombie.Rotate && !_lookAtCoroutine.IsRunning)
            {
                // At most one look-at coroutine runs at a time because of the IsRunning check, and
                // zombies whose Rotate is false never turn.
                Transform player = KoSingletonPrefab<UdGameManager>.Instance.Character.transform;
                _lookAtCoroutine.Start(LookAtPlayer(pZombie, player), true); 
            }
        }

        public void ResolveCollision(UdZombie pZombie, Collision pCollision)
        {
        }

        public void OnBecameInvisible(UdZombie pZombie)
        {
            pZombie.ReturnToPool();
        }

        private IEnumerator LookAtPlayer(UdZombie pZombie, Transform pPlayer)
        {
            // Never ends by itself; it turns the zombie toward the player every frame until Exit
            // stops it.
            while (true)
            {
                pZombie.LookAt(pPlayer, Vector3.up);

                yield return null;
            }
        }
    }

    public class UdSleepState : UdIZombieState
    {
        public bool CanBeTargeted { get { return true; } }

        public void Enter(UdZombie pZombie)
        {
        }

        public void Exit(UdZombie pZombie)
        {
        }

        public void FixedUpdate(UdZombie pZombie)
        {
        }

        public void ResolveCollider(UdZombie pZombie, Collider pCollider, bool pIsObstacle)
        {
            if(pIsObstacle)
            {
                return;
            }

            /// Let the player escape while trying to kill this zombie
            if(!pZombie.CheckBullet(pCollider))
            {
                // A sleeping zombie needs two such colliders to reach Idle: the first moves it to
                // Wait, and Wait moves to Idle on the next.
                pZombie.State = new UdWaitState();
            }
        }

        public void ResolveCollision(UdZombie pZombie, Collision pCollision)
        {
        }

        /// <summary>
        /// Sleep and Wait stay out of the pool when unseen, unlike Dead, Idle and Smashed.
        /// </summary>
        public void OnBecameInvisible(UdZombie pZombie)
        {
        }
    }

    public class UdSmashedState : UdIZombieState
    {
        public bool CanBeTargeted { get { return false; } }

        /// <summary>
        /// Chooses the state after landing: Dead when true, Wait when false.
        /// </summary>
        private bool _isDead;
        /// <summary>
        /// Distance pushed back since Enter; reset in both Enter and Exit.
        /// </summary>
        private float _smashDistance;

        public UdSmashedState(bool pIsDead)
        {
            _isDead = pIsDead;
        }

        public void Enter(UdZombie pZombie)
        {
            _smashDistance = 0;

            pZombie.ResetRotation();

            pZombie.BodyCollider.enabled = true;

            Rigidbody body = pZombie.Rigidbody;
            // The body becomes dynamic with gravity for the flight; Exit restores kinematic, no
            // gravity and zero velocity, so the next state starts with a still body.
            body.isKinematic = false;
            body.useGravity = true;
            body.AddForce(Vector3.up * UdGameManager.Instance.ZombieSmashJumpForce, ForceMode.Impulse);
        }

        public void Exit(UdZombie pZombie)
        {
            _smashDistance = 0;

            Rigidbody body = pZombie.Rigidbody;
            body.isKinematic = true;
            body.useGravity = false;
            body.velocity = Vector3.zero;
        }

        public void FixedUpdate(UdZombie pZombie)
        {
            UdGameManager gameManager = UdGameManager.Instance;

            Transform t = pZombie.transform;
            Rigidbody body = pZombie.Rigidbody;
            // VelocityChange ignores mass, so each physics step adds ZombieSmashGravityForce of
            // speed along the zombie's own down axis, on top of normal gravity.
            body.AddForce(-t.up * gameManager.ZombieSmashGravityForce, ForceMode.VelocityChange);

            // Inside FixedUpdate, Time.deltaTime returns the fixed step: at speed 20 and a 0.02 s
            // step the zombie moves 0.4 back per step and passes 5 units after 13 steps (5.2).
            float distance = gameManager.ZombieSmashSpeed * Time.deltaTime;
            _smashDistance += distance;
            body.MovePosition(t.position - t.forward * distance);
        }

        private void Land(UdZombie pZombie)
        {
            // Ground contacts are ignored until more than 5 units have been travelled, so early
            // touches do not end the flight.
            if(_smashDistance <= 5)
            {
                return;
            }

            if (_isDead)
            {
                pZombie.State = new UdDeadState();
            }
            else
            {
                pZombie.State = new UdWaitState();
            } 
        }

        /// Notifications
        public void ResolveCollider(UdZombie pZombie, Collider pCollider, bool pIsObstacle)
        {
            // Only solid obstacle colliders kill; obstacle triggers are ignored.
            if(pIsObstacle && !pCollider.isTrigger)
            {
                KoEvents.DispatchEvent("ENEMY_DAMAGED", pZombie, pCollider.gameObject, E_DamageType.Obstacle, true);
                Die(pZombie);
            }
        }

        public void ResolveCollision(UdZombie pZombie, Collision pCollision)
        {
            // Compared by layer name, so the layers must be named exactly Ground and Obstacle.
            string layer = LayerMask.LayerToName(pCollision.gameObject.layer);

            if(layer == "Ground")
            {
                Land(pZombie);
            }
            else if(layer == "Obstacle")
            {
                KoEvents.DispatchEvent("ENEMY_DAMAGED", pZombie, pCollision.gameObject, E_DamageType.Obstacle, true);
                Die(pZombie);
            }
        }

        private void Die(UdZombie pZombie)
        {
            /// Note: Since it flies away there is no impact point
            pZombie.Splash(E_ImpactPosition.Belly, null);
            pZombie.Die(3);
            pZombie.ReturnToPool();
        }

        public void OnBecameInvisible(UdZombie pZombie)
        {
            pZombie.ReturnToPool();
        }
    }

    /// <summary>
    /// Entered from Sleep or from a non-fatal Smashed landing; moves to Idle on a non-obstacle
    /// collider for which CheckBullet returns false.
    /// </summary>
    public class UdWaitState : UdIZombieState
    {
        /// <summary>
        /// Mirror for sleep state
        /// </summary>
        public bool CanBeTargeted { get { return true; } }

        public void Enter(UdZombie pZombie)
        {
            pZombie.WaitForTarget();
        }

        public void Exit(UdZombie pZombie)
        {
        }

        public void FixedUpdate(UdZombie pZombie)
        {

        }

        /// Notifications
        public void ResolveCollider(UdZombie pZombie, Collider pCollider, bool pIsObstacle)
        {
            if(pIsObstacle)
            {
                return;
            }

            if(!pZombie.CheckBullet(pCollider))
            {
                pZombie.State = new UdIdleState();
            }
        }

        public void ResolveCollision(UdZombie pZombie, Collision pCollision)
        {
        }

        public void OnBecameInvisible(UdZombie pZombie)
        {
        }
    }
}
