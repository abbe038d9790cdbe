/*
 * Spawns every given pawn through the base overload, from this object's position, starting at
 * index 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EndlessEngine
{
    public class EsStraightSpawner : EsSpawnerBase
    {
        protected override void Spawn(List<GameObject> pPawns)
        {
            Spawn(pPawns, transform.position, 0, pPawns.Count);
        }
    }
}
