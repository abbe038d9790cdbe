/*
 * Contract for spawning from a caller-supplied list of GameObjects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EndlessEngine
{
	public interface EsIShapedSpawner
	{
		void Spawn(List<GameObject> pPawns);
	}
}
