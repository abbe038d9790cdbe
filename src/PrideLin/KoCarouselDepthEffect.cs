/*
 * Moves carousel items along local z as they near the centre. When SubscribeToOnEndUpdateEffects
 * is set, it also reassigns their Canvas sorting orders after every update pass.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrideLin
{
	public class KoCarouselDepthEffect : KoCarouselEffect
	{
		public float PositionZMin;
		public float PositionZMax = -200f;

		public int SortingOrderReference;

		protected override void UpdateEffects(RectTransform pItem, float pOffset, int pIndex)
		{
			if(pOffset >= 0)
			{
				var position = pItem.localPosition;
				// With the defaults, offset 1 gives z = -200, offset 0.5 gives -100, and items a
				// full step or more away stay at 0.
				position.z = Mathf.Lerp(PositionZMin, PositionZMax, pOffset);
				pItem.localPosition = position;
			}
			else
			{
				var position = pItem.localPosition;
				position.z = PositionZMin;
				pItem.localPosition = position;
			}
		}

		protected override void EndUpdateEffects(RectTransform[] pItems)
		{
			var list = new List<RectTransform>(pItems);
			list.Sort(new KoDepthComparer());
			for(int i = 0; i < pItems.Length; i++)
			{
				var canvas = list[i].GetComponent<Canvas>();
				// Position i in the sorted list gets the order SortingOrderReference + 1 + i:
				// reference 10 with three items gives 11, 12 and 13. Each item needs a Canvas
				// component.
				canvas.sortingOrder = i + SortingOrderReference + 1;
			}
		}

	}
}
