/*
 * Inspector entry that spawns one prefab under a parent only when a spline index equals its lane,
 * keeping the prefab's own position as a local offset.
 */
using UnityEngine;
using System;

namespace EndlessEngine
{	
	[Serializable]
	public class EsArtLane
	{
		[SerializeField] private int _lane;
		[SerializeField] private GameObject _art;
		
		public bool PickArt(int pSplineIndex,Transform pParent)
		{
			bool isMatchingLane = pSplineIndex == _lane;
			
			if (!isMatchingLane)
				return false;
			
			Transform instantiatedArt = GameObject.Instantiate(_art).transform;
			Vector3 position = instantiatedArt.position;
			instantiatedArt.SetParent(pParent);
			instantiatedArt.localPosition = position;
			
			return true;
		}
	}
}
