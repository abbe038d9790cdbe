/*
 * Base for carousel effects: Awake subscribes UpdateEffects to the sibling KoCarousel's per-item
 * callback. If the flag is set, it also subscribes EndUpdateEffects to the callback after each
 * pass. Subclasses that override Awake must call base.Awake before using _carousel.
 */
using UnityEngine;

namespace PrideLin
{
	[RequireComponent(typeof(KoCarousel))]
	public abstract class KoCarouselEffect : MonoBehaviour
	{
		/// <summary>
		/// This flag is read only in Awake, so changing it later has no effect.
		/// </summary>
		public bool SubscribeToOnEndUpdateEffects = false;
		protected KoCarousel _carousel;

		protected abstract void UpdateEffects(RectTransform pItem, float pOffset, int pIndex);


		protected virtual void Awake()
		{
			_carousel = GetComponent<KoCarousel>();
			_carousel.OnUpdateEffects += UpdateEffects;
			if (SubscribeToOnEndUpdateEffects)
			{
				GetComponent<KoCarousel>().OnEndUpdateEffects += EndUpdateEffects;
			}
		}
		
		protected virtual void EndUpdateEffects(RectTransform[] pItems)
		{
		}
		
	}
}
