/*
 * Switches the game manager to the inspector-set _gameState whenever a spline mover reaches this
 * node, after the base node handling, and returns true.
 */
using UnityEngine;
using EndlessEngine;
using Quavarel;
using Quavarel.Managers;
using PrideLin;

namespace UndeadCityRun
{
    public class UdChangeGameStateNode : EsSplineNode
    {
        [SerializeField] private E_GameState _gameState;

        public UdChangeGameStateNode() { }

        public override bool OnReachNode(EsSplineMover pSplineMover, EsSpline pSpline, int pSplineIndex, int pNodeIndex)
        {
            base.OnReachNode(pSplineMover, pSpline, pSplineIndex, pNodeIndex);

            KoSingletonPrefab<UdGameManager>.Instance.ChangeGameState(_gameState);
            return true;
        }
    }
}
