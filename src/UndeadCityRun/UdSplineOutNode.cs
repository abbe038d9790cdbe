/*
 * Spline out node with an inspector flag, CompleteCheckpoint, which UdTurnNode reads to run
 * checkpoint handling when this branch is chosen.
 */
using UnityEngine;
using EndlessEngine;

namespace UndeadCityRun
{
    public class UdSplineOutNode : EsSplineOutNode
    {
        [SerializeField] private bool _completeCheckpoint;

        public UdSplineOutNode()
        {
        }

        public bool CompleteCheckpoint
        {
            get
            {
                return _completeCheckpoint;
            }
        }
    }

}
