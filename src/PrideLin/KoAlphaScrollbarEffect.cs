/*
 * Fades a scrollbar's CanvasGroup between AlphaMin and AlphaMax when the sibling KoScrollbar
 * raises show or hide. The scrollbar starts fully faded at AlphaMin. Each fade runs as a coroutine
 * over Delay seconds of unscaled time. A new request stops any fade still running, so the next
 * fade continues from the current alpha instead of jumping.
 */
using UnityEngine;
using System.Collections;

namespace PrideLin
{
	[RequireComponent(typeof(KoScrollbar))]
	public class KoAlphaScrollbarEffect : KoScrollbarEffect
	{

		public float AlphaMin;
		public float AlphaMax = 1f;
		public float Delay;

		protected override void Awake()
		{
			base.Awake();
			GetComponent<CanvasGroup>().alpha = AlphaMin;
		}
		
		protected override void OnShow(CanvasGroup pCanvasGroup)
		{
			StopAllCoroutines();
			StartCoroutine(Show(pCanvasGroup));
		}
		
		protected override void OnHide(CanvasGroup pCanvasGroup)
		{
			StopAllCoroutines();
			StartCoroutine(Hide(pCanvasGroup));
		}
		
		private IEnumerator Show(CanvasGroup pCanvasGroup)
		{
			// The remaining time is scaled by how far alpha still is from AlphaMax: with AlphaMin
			// 0, AlphaMax 1, Delay 0.5 and alpha 0.4, time is (1 - 0.4) × 0.5 = 0.3 s.
			float time = (1f - (pCanvasGroup.alpha - AlphaMin) / (AlphaMax - AlphaMin)) * Delay;
			while(time > 0)
			{
				pCanvasGroup.alpha = Mathf.Lerp(AlphaMin, AlphaMax, 1 - time / Delay);
				time -= Time.unscaledDeltaTime;
				yield return null;
			}
			pCanvasGroup.alpha = AlphaMax;
		}
		
		private IEnumerator Hide(CanvasGroup pCanvasGroup)
		{
			// This mirrors Show, scaled by the distance to AlphaMin: alpha 0.4 with the same
			// settings leaves 0.4 × 0.5 = 0.2 s of fading.
			float time = (pCanvasGroup.alpha - AlphaMin) / (AlphaMax - AlphaMin) * Delay;
			while(time > 0)
			{
				pCanvasGroup.alpha = Mathf.Lerp(AlphaMin, AlphaMax, time / Delay);
				time -= Time.unscaledDeltaTime;
				yield return null;
			}
			pCanvasGroup.alpha = AlphaMin;
		}

	}
}
