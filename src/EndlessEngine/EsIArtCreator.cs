/*
 * Contract for creating art, counting it, and invoking a GameObject callback.
 */
using System;
using UnityEngine;

namespace EndlessEngine
{
	public interface EsIArtCreator
	{
		int ArtCount { get; }

		Action<GameObject> OnArtCreated { get; set; }

		void InstantiateArt();
	}
}
