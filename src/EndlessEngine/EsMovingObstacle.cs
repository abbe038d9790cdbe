/*
 * Once a collider on the player layer enters its trigger, the obstacle moves toward its local back
 * at _speed per second, stepping after each fixed update. It stands still while the game manager's
 * state is Paused. A second entry restarts the movement coroutine.
 */
using UnityEngine;
using System.Collections;
using PrideLin;

namespace EndlessEngine
{
	public class EsMovingObstacle : MonoBehaviour, KoINestedComponent
	{
		[SerializeField]
		private float _speed = 10;

		private KoCoroutine _moveCoroutine;

		public float Speed
		{
			get
			{
				return _speed;
			}
		}

		void Start ()
		{
			_moveCoroutine = new KoCoroutine( this );
		}

		void OnTriggerEnter( Collider pCollider )
		{
			// only player can trigger
			if( pCollider.gameObject.layer != LayerMask.NameToLayer( EsUtils.LAYER_PLAYER ) )
			{
				return;
			}
			_moveCoroutine.Start( Move(), true );
		}

		IEnumerator Move()
		{
			Vector3 rDir = Vector3.back;

			while( true )
			{
				// do not move when on pause
				if( KoSingletonPrefab<UndeadCityRun.UdGameManager>.Instance.currentGameState != UndeadCityRun.E_GameState.Paused )
				{
					transform.Translate( rDir * _speed * Time.deltaTime );
				}

				yield return new WaitForFixedUpdate();
			}
		}

		/// <summary>
		/// Copies the speed from another component of the same type; the cast expects pOriginal to
		/// be an EsMovingObstacle.
		/// </summary>
		public void CopyValues( KoINestedComponent pOriginal )
		{
			EsMovingObstacle rSource = (pOriginal as EsMovingObstacle);
			_speed = rSource._speed;
		}
	}
}
