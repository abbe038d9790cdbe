/*
 * On Start, asks the level manager for the spline closest to the parent's local position, then
 * spawns art from the first entry with that lane; no match spawns nothing.
 */
using UnityEngine;
using PrideLin;
using System.Collections.Generic;

namespace EndlessEngine
{
	public class EsArtLanePicker : MonoBehaviour
	{
		public const int MAX_LANES = 3;

		[SerializeField] private List<EsArtLane> _artLanes;

		private void Start()
		{
			int closestSplineIndex = KoSingletonComponent<EsLevelManager>.Instance.GetClosestSplineIndex(transform.parent.localPosition);

			foreach(EsArtLane artLane in _artLanes)
			{
				if (artLane.PickArt(closestSplineIndex, transform))
					return;
			}
		}
	}
}
