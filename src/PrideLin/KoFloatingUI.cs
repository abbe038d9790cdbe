/*
 * Pooled UI element that appears at a start position at full opacity and waits _fadeDelay seconds.
 * Over _fadeDuration seconds it then slides to an end position while fading out, and it returns
 * itself to the pool when _returnToPool is set. Show runs this through a KoCoroutine, and
 * ReturnToPool stops that coroutine before handing the object back.
 */
using System.Collections;
using UnityEngine;

namespace PrideLin
{
	public class KoFloatingUI:KoPooledObject
	{
		[SerializeField]
		protected float _fadeDelay		= 1f;
		[SerializeField]
		protected float _fadeDuration	= 1f;
		[SerializeField]
		protected bool _returnToPool	= true;
		protected KoCoroutine _fadeCoroutine;
		protected RectTransform _rectTransform;
		protected CanvasGroup _canvasGroup;

		protected virtual void Awake()
		{
			_fadeCoroutine	= new KoCoroutine(this);
			_rectTransform	= GetComponent<RectTransform>();
			_canvasGroup	= GetComponent<CanvasGroup>();
		}
		
		public override void ReturnToPool()
		{
			_fadeCoroutine.Stop();
			base.ReturnToPool ();
		}
		
		public void Show(Vector2 pFrom, Vector2 pTo)
		{
			if(_rectTransform == null)
			{
				Awake ();
			}
			
			_rectTransform.localScale = Vector3.one;
			_fadeCoroutine.Start(Fade(pFrom, pTo));
		}

		protected IEnumerator Fade(Vector3 pFrom, Vector3 pTo)
		{
			_rectTransform.anchoredPosition 	= pFrom;
			_canvasGroup.alpha					= 1;
			float time 							= _fadeDelay;

			while(time > 0)
			{
				time -= Time.deltaTime;
				yield return null;
			}

			time 	= _fadeDuration;

			while(time > 0)
			{
				// progress runs from 1 down to 0, so alpha falls from 1 and the position moves
				// from pFrom toward pTo; halfway through, alpha is 0.5.
				float progress 						= time / _fadeDuration;
				_canvasGroup.alpha					= Mathf.Lerp(0, 1, progress);
				_rectTransform.anchoredPosition 	= Vector2.Lerp(pTo, pFrom, progress);
				time -= Time.deltaTime;
				yield return null;
			}

			_canvasGroup.alpha					= 0;
			_rectTransform.anchoredPosition 	= pTo;

			if(_returnToPool)
			{
				ReturnToPool();
			}
		}
	}
}
