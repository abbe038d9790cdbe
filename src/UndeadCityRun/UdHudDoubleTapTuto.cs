/*
 * At run start shows a tutorial hint, waits _delay seconds, fades its canvas group alpha from 1 to
 * 0 over _duration seconds, then deactivates it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Quavarel;

namespace UndeadCityRun
{
	public class UdHudDoubleTapTuto : MonoBehaviour 
	{
		[SerializeField]
		private CanvasGroup _canvasGroup;

		[SerializeField]
		private float _delay = 3f;

		[SerializeField]
		private float _duration = .5f;

		public void StartRun()
		{
			StartCoroutine(UpdateAlpha());
		}

		private IEnumerator UpdateAlpha()
		{
			_canvasGroup.gameObject.SetActive(true);
			
			yield return new WaitForSeconds(_delay);

			float currentTime = _duration;

			while(currentTime > -0f)
			{
				// currentTime / _duration falls from 1 to 0; with a duration of 0.5, after 0.25 s
				// the alpha is 0.5.
				_canvasGroup.alpha = Mathf.Lerp(0f, 1f, currentTime/ _duration);
				currentTime -= Time.deltaTime;
				yield return null;
			}

			// The last loop frame can leave alpha slightly above zero, so it is cleared here.
			_canvasGroup.alpha = 0f;
			_canvasGroup.gameObject.SetActive(false);

		}
	}
}
