/*
 * On Start, reads the parent's local height and spawns art from the first entry whose range
 * contains it; any later entries are skipped, and no match spawns nothing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EndlessEngine
{
	public class EsArtHeightPicker : MonoBehaviour
	{
		public const float MIN_HEIGHT	= -20f;
		public const float MAX_HEIGHT	= 120f;

		[SerializeField] private List<EsArtHeight> _artHeights;
		
		private void Start()
		{
			float height = transform.parent.localPosition.y;

			foreach(EsArtHeight artHeight in _artHeights)
			{
				if (artHeight.PickArt(height, transform))
					return;
			}
		}
	}
}
