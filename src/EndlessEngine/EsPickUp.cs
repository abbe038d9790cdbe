/*
 * Base class for pooled pickups. Any trigger entry hides the visual, plays the effect and hands
 * the collider to the subclass's OnPicked. OnEnable and ReturnToPool show the visual again, so a
 * reused instance starts visible. ReturnToPool also stops the effect.
 */
using UnityEngine;
using PrideLin;

namespace EndlessEngine
{
	public abstract class EsPickUp : KoPooledObject
	{
		[SerializeField]
		protected ParticleSystem _pickUpFx;

		[SerializeField]
		protected GameObject _pickupObject;

		public GameObject PickUpObject
		{
			get
			{
				return _pickupObject;
			}
		}

		protected abstract void OnPicked( Collider pCollider );

		protected virtual void OnEnable()
		{
			if( _pickupObject != null )
			{
				_pickupObject.SetActive( true );
			}
		}

		protected virtual void OnTriggerEnter( Collider pCollider )
		{
			if( _pickupObject != null )
			{
				_pickupObject.SetActive( false );
			}

			if( _pickUpFx != null )
			{
				_pickUpFx.Play();
			}

			OnPicked( pCollider );
		}

		public override void ReturnToPool()
		{
			if( _pickUpFx != null )
			{
				_pickUpFx.Stop();
			}

			if( _pickupObject != null )
			{
				_pickupObject.SetActive( true );
			}

			base.ReturnToPool();
		}
	}
}
