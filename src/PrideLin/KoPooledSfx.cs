/*
 * Pooled sound that plays its AudioSource and then stops it and returns it to the pool after a
 * delay.
 */
using PrideLin;
using System.Collections;
using UnityEngine;

namespace PrideLin
{
	public class KoPooledSfx : KoPooledObject
	{
		[SerializeField] private AudioSource _audioSource;
		[SerializeField] private float _duration;

		private void Awake()
		{
			if(_audioSource == null)
			{
				_audioSource = GetComponent<AudioSource>();
			}
		}

		public void Play()
		{
			_audioSource.Play();

	        // The wait runs as a coroutine on the KoAudioManager instance, so deactivating this
	        // object doesn't stop it. That instance must exist. The delay is _duration when
	        // positive, otherwise clip length plus one second, so a 2.5 s clip waits 3.5 s.
	        KoSingletonComponent<KoAudioManager>.Instance.StartCoroutine(Wait(_duration > 0 ? _duration : _audioSource.clip.length + 1));
	    }

		public void Play(Vector3 pPosition, Vector3 pRotation)
		{
			transform.position = pPosition;
			transform.eulerAngles = pRotation;

			Play();
		}

		/// <summary>
		/// Moves and rotates the object without playing it.
		/// </summary>
		public void SetPosition(Vector3 pPosition, Vector3 pRotation)
		{
			transform.position = pPosition;
			transform.eulerAngles = pRotation;
		}

		private IEnumerator Wait(float pTime)
		{
			yield return new WaitForSeconds(pTime);

			_audioSource.Stop();
			ReturnToPool();
		}
	}
}
