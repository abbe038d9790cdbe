/*
 * Auto-scrolls the ScrollRect on this object downward, jumps back to the top on reaching the
 * bottom, and pauses while a pointer is held on the panel, resuming on release.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using PrideLin;

namespace UndeadCityRun
{
	public class UdCreditsPanel : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
	{
		private ScrollRect _scrollView;
		private KoCoroutine _scrollCoroutine;
		
		[SerializeField]
		private float _scrollSpeed = 1f;


		private void Start()
		{
			_scrollView = GetComponent<ScrollRect>();
			_scrollCoroutine = new KoCoroutine(this);
			
			
			_scrollView.onValueChanged.AddListener(OnValueChanged);
			_scrollCoroutine.Start(Scroll(), true);
		}


		private IEnumerator Scroll()
		{
			while (true)
			{
				// Normalized position runs from 1 at the top to 0 at the bottom, so a speed of 0.1
				// crosses the whole content in ten seconds.
				_scrollView.verticalNormalizedPosition -= _scrollSpeed * Time.deltaTime;
				yield return null;
			}
		}


		private void OnValueChanged(Vector2 pValue)
		{
			// While the user holds the view the coroutine is stopped, so dragging to the bottom
			// does not wrap.
			if (!_scrollCoroutine.IsRunning)
			{
				return;
			}
			
			if (pValue.y <= 0f)
			{
				_scrollView.verticalNormalizedPosition = 1f;
			}
		}


		public void OnPointerDown(PointerEventData eventData)
		{
			_scrollCoroutine.Stop();
		}


		public void OnPointerUp(PointerEventData eventData)
		{
			_scrollCoroutine.Start(Scroll(), true);
		}
	}
}
