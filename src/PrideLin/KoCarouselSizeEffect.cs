/*
 * Resizes a carousel item's first child between MinSize and MaxSize according to the item's
 * closeness to the centre. The children are cached in Awake in item order, so each item must have
 * at least one child.
 */
using UnityEngine;

namespace PrideLin
{
	public class KoCarouselSizeEffect : KoCarouselEffect
	{
		private RectTransform[] _rectTransforms;

		public Vector2 MinSize = Vector2.zero;
		public Vector2 MaxSize = Vector2.zero;

		protected override void Awake()
		{
			base.Awake();
			var content = _carousel.Content.transform;
			var size = content.childCount;
			_rectTransforms = new RectTransform[size];
			int i = 0;
			foreach (Transform ct in content)
			{
				_rectTransforms[i] = ct.GetChild(0).GetComponent<RectTransform>();
				i++;
			}
		}
	
		protected override void UpdateEffects(RectTransform pItem, float pOffset, int pIndex)
		{
			var rt = _rectTransforms[pIndex];
			if(pOffset >= 0)
			{
				// Offset 0.5 gives the midpoint of the two sizes. Both sizes default to zero, so
				// they must be set for items to show.
				rt.sizeDelta = Vector2.Lerp(MinSize, MaxSize, pOffset);
			}
			else
			{
				rt.sizeDelta = MinSize;
			}
		}
	
	}
}
