/*
 * Fades each carousel item's CanvasGroup from AlphaMin, when it is one item or more from the
 * centre, up to AlphaMax when it is centred. The CanvasGroups are cached in Awake in child order,
 * which is the same order as the index KoCarousel passes to UpdateEffects.
 */
using UnityEngine;

namespace PrideLin
{
	public class KoCarouselCanvasGroupAlphaEffect : KoCarouselEffect
	{

		private CanvasGroup[] _canvasGroups;

		public float AlphaMin = 0.2f;
		public float AlphaMax = 1f;

		protected override void Awake()
		{
			base.Awake();
			var content = _carousel.Content.transform;
			var size = content.childCount;
			_canvasGroups = new CanvasGroup[size];
			int i = 0;
			foreach (Transform ct in content)
			{
				_canvasGroups[i] = ct.GetComponent<CanvasGroup>();
				i++;
			}
		}
		
		protected override void UpdateEffects(RectTransform pItem, float pOffset, int pIndex)
		{
			var canvasGroup = _canvasGroups[pIndex];
			if(pOffset >= 0)
			{
				// With the defaults, offset 0.5 gives alpha 0.6; negative offsets fall through to
				// AlphaMin.
				canvasGroup.alpha = Mathf.Lerp(AlphaMin, AlphaMax, pOffset);
			}
			else
			{
				canvasGroup.alpha = AlphaMin;
			}
		}
		
	}
}
