/*
 * Base for scrollbar visibility effects: Awake hooks the subclass's OnShow and OnHide onto the
 * sibling KoScrollbar's events, so overrides of Awake must call base.Awake.
 */
using UnityEngine;

namespace PrideLin
{
	[RequireComponent(typeof(KoScrollbar))]
	public abstract class KoScrollbarEffect : MonoBehaviour
	{
		protected virtual void Awake()
		{
			var scrollbar = GetComponent<KoScrollbar>();
			scrollbar.OnShow += OnShow;
			scrollbar.OnHide += OnHide;
		}

		protected abstract void OnShow(CanvasGroup pCanvasGroup);
		protected abstract void OnHide(CanvasGroup pCanvasGroup);
	
	}
}
