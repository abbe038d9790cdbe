using UnityEngine;
using System;

namespace EndlessEngine
{
	/// <summary>
	/// Inspector entry that spawns one prefab under a parent when a height lies within its
	/// inclusive range.
	/// </summary>
	[Serializable]
	public class EsArtHeight
	{
		[SerializeField] private float _minHeight;
		[SerializeField] private float _maxHeight = 100f;
		
		[SerializeField] private GameObject _art;

		public bool PickArt(float pHeight, Transform pParent)
		{
			bool isInRange = pHeight >= _minHeight && pHeight <= _maxHeight;
			
			if (!isInRange)
				return false;

			Transform instantiatedArt = GameObject.Instantiate(_art).transform;
			// The new instance sits at the prefab's saved position; reusing that as the local
			// position keeps the offset relative to the new parent.
			Vector3 position = instantiatedArt.position;
			instantiatedArt.SetParent(pParent);
			instantiatedArt.localPosition = position;

			return true;
		}
	}
}
