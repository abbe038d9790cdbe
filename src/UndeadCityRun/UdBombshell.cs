/*
 * Explosive projectile that flies until it touches a non-trigger collider or ForceExplosion is
 * called, then runs a single explosion coroutine. The coroutine leaves a blast mark if ground is
 * close below, hides the mesh and plays the effect. It then grows the explosion transform from the
 * start radius to the full radius over the configured duration and returns the bullet to the pool.
 * Radius and duration come from the arrow explosion settings or the standard ones, depending on
 * _isArrow.
 */
using EndlessEngine;
using PrideLin;
using System.Collections;
using UnityEngine;

namespace UndeadCityRun
{
	public class UdBombshell : UdMovingBullet
	{
	    private float _radius = 10;
		private float _duration = 1;
		[SerializeField]
		private float _blastMarkDistanceMin = 0.8f;
		[SerializeField]
		private Renderer _mesh;
		[SerializeField]
		private Transform _explosion;
		[SerializeField]
		private ParticleSystem _explosionFx;
		[SerializeField]
		private bool _isArrow;
		private KoCoroutine _explosionCoroutine;
		private float _startRadius;
		public override bool InstantKill { get { return true; } }

		protected override void Awake()
		{
			base.Awake();

			var settings = KoSingletonPrefab<UdGameManager>.Instance.Settings;
			var explosionSettings = _isArrow ? settings.ArrowExplosionSettings : settings.ExplosionSettings;
			_startRadius = explosionSettings.StartRadius;
			_radius = explosionSettings.Radius;
			_duration = explosionSettings.Duration;

			_explosionCoroutine = new KoCoroutine(this);
			_explosion.gameObject.SetActive(false);
		}

		public override void Shoot(bool pUnParent, int pDamages, float pSpeed, float pReach, float pCooldown, E_BulletPosition pBulletPosition, Transform pTarget, bool pisStaticTarget)
		{
			base.Shoot(pUnParent, pDamages, pSpeed, pReach, pCooldown, pBulletPosition, pTarget, pisStaticTarget);
			_mesh.enabled = true;
		}

		void OnTriggerEnter(Collider pCollider)
		{
			if (pCollider.isTrigger)
			{
				return;
			}

			// The running check stops repeated contacts from restarting the explosion.
			if (!_explosionCoroutine.IsRunning)
			{
				_moveCoroutine.Stop();
				_explosionCoroutine.Start(Explode());
			}
		}

		private void DispayMark()
		{
			RaycastHit hit;
		    int mask = LayerMask.GetMask("Ground");
			// A mark is spawned only when the Ground layer lies within _blastMarkDistanceMin along
			// the bullet's down axis.
			if (Physics.Raycast(new Ray(_explosion.position, -transform.up), out hit, _blastMarkDistanceMin, mask))
			{
				var blastMark = KoSingletonComponent<UdFxManager>.Instance.BlastMarks.Spawn().transform;
				blastMark.position = hit.point;
				blastMark.Translate(Vector3.up*0.01f);
			}
		}

		public void ForceExplosion()
		{
			if (!_explosionCoroutine.IsRunning)
			{
				_explosionCoroutine.Start(Explode());
			}
		}

		private IEnumerator Explode()
		{
			DispayMark();
			if (_mesh != null)
			{
				_mesh.enabled = false;
			}
			_explosionFx.Play();
			_explosion.gameObject.SetActive(true);
			var time = _duration;
			while (time >= 0)
			{
				// Progress runs from 0 to 1 as time counts down; with a start radius of 1, a
				// radius of 10 and a duration of 1, halfway gives a radius of 5.5 and a scale of
				// 11.
				float radius = Mathf.Lerp(_startRadius, _radius, 1f - (time / _duration));
				UpdateExplosion(radius);

				time -= Time.deltaTime;
				yield return null;
			}
			ReturnToPool();
		}

		public override void ReturnToPool()
		{
			base.ReturnToPool();
			_explosionCoroutine.Stop();
			// Shrinks the explosion back so the next shot starts again from the start radius.
			UpdateExplosion(_startRadius);
			_explosion.gameObject.SetActive(false);
		}

		private void UpdateExplosion(float pValue)
		{
			_explosion.localScale = Vector3.one * pValue * 2;
		}
	}
}
