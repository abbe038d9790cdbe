/*
 * Relays Show and Hide requests to the subscribed KoScrollbarEffect handlers, passing the
 * CanvasGroup cached in Awake. With no subscriber, both calls do nothing.
 */
using UnityEngine;
using System;

namespace PrideLin
{
	[RequireComponent(typeof(CanvasGroup))]
	public class KoScrollbar : MonoBehaviour
	{

		private CanvasGroup _canvasGroup;

		public Action<CanvasGroup> OnShow;
		public Action<CanvasGroup> OnHide;

		private void Awake()
		{
			_canvasGroup = GetComponent<CanvasGroup>();
		}

		public void Show()
		{
			if(OnShow != null)
			{
				OnShow(_canvasGroup);
			}
		}


		public void Hide()
		{
			if(OnHide != null)
			{
				OnHide(_canvasGroup);
			}
		}

	}
}
