/*
 * Pooled particle effect that plays once and then returns itself to its pool after a set time.
 */
using System.Collections;
using UnityEngine;

namespace PrideLin
{
	public class KoPooledFx : KoPooledObject
	{
		[SerializeField] private ParticleSystem _particleSystem;
		[SerializeField] private float _duration;

		private void Awake()
		{
			if(_particleSystem == null)
			{
				_particleSystem = GetComponent<ParticleSystem>();
			}
		}

		/// <summary>
		/// A negative pSpeed keeps the current playback speed. The wait uses _duration when it is
		/// positive, and otherwise the particle system's own duration; the coroutine runs on this
		/// object.
		/// </summary>
		public void Play(float pSpeed = -1f)
		{
			if(pSpeed >= 0)
			{
				_particleSystem.playbackSpeed = pSpeed;
			}
			_particleSystem.Play();

			StartCoroutine(Wait(_duration > 0 ? _duration : _particleSystem.duration));
		}

		public void Play(Vector3 pPosition, Vector3 pRotation, float pSpeed = -1f)
		{
			transform.position = pPosition;
			transform.eulerAngles = pRotation;

			Play(pSpeed);
		}

		private IEnumerator Wait(float pTime)
		{
			yield return new WaitForSeconds(pTime);

			ReturnToPool();
		}
	}
}
