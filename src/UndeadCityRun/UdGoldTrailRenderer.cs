/*
 * A pooled object that exposes, read-only, the TrailRenderer assigned to it in the inspector.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
    public class UdGoldTrailRenderer : KoPooledObject
    {
        [SerializeField]
        private TrailRenderer _trailerRenderer;
        public TrailRenderer TrailerRenderer
        {
            get { return _trailerRenderer; }
        }
    }
}
