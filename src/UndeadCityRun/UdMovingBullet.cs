/*
 * Abstract base for bullets that travel by Rigidbody.MovePosition once per physics step. Shoot
 * picks one of three Move coroutines: toward a fixed point, chasing a moving Transform, or
 * straight ahead. All of them spend a distance budget of reach times _rangeMultiplier, and once
 * the point is reached or the target is lost, any budget left is flown straight ahead. While the
 * game is paused nothing moves and no budget is spent.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun{
	public abstract class UdMovingBullet : UdBulletBase{
		[SerializeField]
		protected float _rangeMultiplier = 1;

        private Rigidbody _rigidBody;
		protected KoCoroutine _moveCoroutine;
        protected Transform _target;

        protected virtual void Awake(){
			_rigidBody = GetComponent<Rigidbody>();
			_moveCoroutine = new KoCoroutine(this);
		}

		public override void Shoot(bool pUnParent, int pDamages, float pSpeed, float pReach, float pCooldown, E_BulletPosition pBulletPosition, Transform pTarget, bool pisStaticTarget){
			base.Shoot(pUnParent, pDamages, pSpeed, pReach, pCooldown, pBulletPosition, pTarget, pisStaticTarget);
			if(pTarget == null){
                _target = null;
				_moveCoroutine.Start(Move(pSpeed, pReach * _rangeMultiplier));
				return;
			}
			if(pisStaticTarget){
				// A static target's position is read once, so later movement of pTarget is
				// ignored.
				_moveCoroutine.Start(Move(pTarget.transform.position, pSpeed, pReach * _rangeMultiplier));
			}
            else{
                _target = pTarget;
                _moveCoroutine.Start(Move(_target, pSpeed, pReach * _rangeMultiplier));
			}
		}

		private System.Collections.IEnumerator Move(Vector3 pTarget, float pSpeed, float pReach){
            float distanceLeft = pReach;
			float targetDistance  = Vector3.Distance(pTarget, transform.position);
			// The loop ends within 0.2 units of the point and doesn't check the budget, so a point
			// farther than the reach is still flown to. Example: speed 10 at 0.02 s per step moves
			// 0.2 per step; reach 5 with multiplier 1.5 gives 7.5, and a point 3 away leaves about
			// 4.5 for straight flight.
			while(targetDistance > 0.2f){
				if(KoSingletonPrefab<UdGameManager>.Instance.currentGameState != E_GameState.Paused){
				    float distance = pSpeed * Time.deltaTime;
				    Vector3 direction = pTarget - transform.position;
                    direction.Normalize();
                    _rigidBody.MovePosition(transform.position + direction * distance);
                    distanceLeft -= distance;
				    targetDistance = Vector3.Distance(pTarget, transform.position);
				}
                yield return new WaitForFixedUpdate();
            }
            if(distanceLeft > 0){
                _moveCoroutine.Start(Move(pSpeed, distanceLeft));
            }
            else{
                ReturnToPool();
            }
		}

        //	Move the bullet toward the target position
        private System.Collections.IEnumerator Move(Transform pTarget, float pSpeed, float pReach) {
            float distanceLeft = pReach;
            // Only _target becoming null ends the chase (a destroyed Unity object also compares
            // equal to null); a spent budget does not stop it.
            while (_target != null) {
                if (KoSingletonPrefab<UdGameManager>.Instance.currentGameState != E_GameState.Paused) {
                    float distance = pSpeed * Time.deltaTime;
                    Vector3 direction = pTarget.position - transform.position;
                    direction.Normalize();
                    _rigidBody.MovePosition(transform.position + direction * distance);
                    distanceLeft -= distance;
                }
                yield return new WaitForFixedUpdate();
            }
            if (distanceLeft > 0) {
                _moveCoroutine.Start(Move(pSpeed, distanceLeft));
            }
            else {
                ReturnToPool();
            }
        }

		private System.Collections.IEnumerator Move(float pSpeed, float pReach){
            float distanceLeft = pReach;
            // The last step can overshoot: 0.3 left at 0.2 per step takes two steps and moves 0.4.
            while(distanceLeft > 0){
				if(KoSingletonPrefab<UdGameManager>.Instance.currentGameState != E_GameState.Paused){
				    float distance = pSpeed * Time.deltaTime;
                    // Nothing here rotates the body, so straight flight follows the transform's
                    // current forward, not the last direction of approach.
                    _rigidBody.MovePosition(transform.position + transform.forward * distance);
                    distanceLeft -= distance;
				}
                yield return new WaitForFixedUpdate();
            }
            ReturnToPool();
		}

		public override void ReturnToPool(){
			base.ReturnToPool();
			_moveCoroutine.Stop();
		}
	}
}
