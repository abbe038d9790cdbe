/*
 * Base for pooled bullets. Shoot records the damage, can move the bullet under the level's world
 * parent, and shows its trail for a fixed time; ReturnToPool stops the trail.
 */
using EndlessEngine;
using PrideLin;
using System.Collections;
using UnityEngine;

namespace UndeadCityRun
{
	public class UdBulletBase : KoPooledObject
    {
		[SerializeField]
		protected TrailRenderer _trail;
		protected KoCoroutine _trailCoroutine;
		/// <summary>
		/// This default of 1 applies until Shoot copies the gun's damage.
		/// </summary>
		protected int _damages = 1;
		[SerializeField]
		protected float _trailDuration = 1;
	    [SerializeField]
	    protected float _trailTime = 1;

		public int Damages			    { get { return _damages; } }
	    public virtual int SpecialDeath { get { return -1; } }
		public virtual E_ImpactPosition ImpactPosition	             { get { return E_ImpactPosition.Origin; } }
        public virtual bool InstantKill         { get { return false; } }

		public virtual void Shoot(bool pUnParent, int pDamages, float pSpeed, float pReach, float pCooldown, E_BulletPosition pBulletPosition, Transform pTarget, bool pisStaticTarget)
		{
			if (pUnParent)
			{
				transform.SetParent(KoSingletonComponent<EsLevelManager>.Instance.WorldParent);
			}
			_damages = pDamages;
			if (_trail != null)
			{
				// Created on first use, so bullets without a trail never allocate it.
				if (_trailCoroutine == null)
				{
					_trailCoroutine = new KoCoroutine(this);
				}
				_trailCoroutine.Start(UpdateTrail());
			}
		}

        public override void ReturnToPool()
	    {
	        base.ReturnToPool();

	        if (_trail != null && _trailCoroutine != null)
	        {
		        _trailCoroutine.Stop();
		        _trail.time = -_trailTime;
	        }
	    }

		protected IEnumerator UpdateTrail()
		{
			_trail.time = _trailTime;
			yield return new WaitForSeconds(_trailDuration);
			// After _trailDuration seconds this writes the same negative time that ReturnToPool
			// writes when the bullet goes back.
			_trail.time = -_trailTime;
		}
    }
}
