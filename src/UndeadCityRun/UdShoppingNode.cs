/*
 * Stops the runner at this node, snapped to spline 0 with its mover disabled, and starts shopping
 * through the game manager; unlike the other nodes it skips base.OnReachNode and returns false.
 */
using UnityEngine;
using UndeadCityRun;
using EndlessEngine;
using PrideLin;

namespace UndeadCityRun
{
    public class UdShoppingNode : EsSplineNode
    {

        public UdShoppingNode()
        {
        }

        public override bool OnReachNode(EsSplineMover pSplineMover, EsSpline pSpline, int pSplineIndex, int pNodeIndex)
        {
            pSplineMover.SnapToSpline(0);
            pSplineMover.enabled = false;
            
            KoSingletonPrefab<UdGameManager>.Instance.GoShopping();

            return false;
        }

    }
}
