/*
 * A junction node that picks the left or right branch for the runner and splices the chosen out
 * node onto its spline. When a mover reaches it, the node chooses the branch from the lane the
 * mover is on or heading to. ChoosePath then moves the intersection nodes to the runner, drops the
 * nodes to remove, links the last next node to the branch and returns swipe input to the level's
 * spline mover. A branch flagged CompleteCheckpoint also dispatches the checkpoint event and
 * resets checkpoint progress.
 */
using UnityEngine;
using EndlessEngine;
using PrideLin;
using Quavarel;
using UndeadCityRun;

namespace UndeadCityRun
{
    public class UdTurnNode : EsSplineNode, EsISwiper
    {

        [SerializeField] private EsSpline _spline;
        [SerializeField] private EsSplineOutNode _turnLeftNode;
        [SerializeField] private EsSplineOutNode _turnRightNode;
        [SerializeField] private EsSplineNode[] _nextNodes;
        [SerializeField] private EsSplineNode[] _nodesToRemove;

        public UdTurnNode()
        {
        }

        /// <summary>
        /// Unregisters in case the node is destroyed while it still holds swipe input.
        /// </summary>
        void OnDestroy()
        {
            KoSingleton<EsInputManager>.Instance.UnregisterSwiper(this);
        }

        public override bool OnReachNode(EsSplineMover pSplineMover, EsSpline pSpline, int pSplineIndex, int pNodeIndex)
        {
            // This swap lasts only for the call, since the branch is chosen at once and ChoosePath
            // hands input back to the level's spline mover.
            KoSingleton<EsInputManager>.Instance.UnregisterSwiper(pSplineMover);
            KoSingleton<EsInputManager>.Instance.RegisterSwiper(this);

            // A lane change under way ends here, on this node's spline (only its turn node gets linked to the branch);
            // the lane being entered picks the branch.
            int lane = pSplineMover.IsChangingLane ? pSplineMover.TargetedSplineIndex : pSplineIndex;
            pSplineMover.SnapToSpline(pSplineIndex);

            // Lane -1 takes the left branch and every other lane takes the right; e.g. a mover on
            // lane 0 changing to -1 turns left, while one staying on lane 0 turns right.
            if (lane == -1)
            {
                SwipeLeft();
            }
            else
            {
                SwipeRight();
            }
            return true;
        }

        public void SwipeLeft()
        {
            ChoosePath(_turnLeftNode, true);
        }

        public void SwipeRight()
        {
            ChoosePath(_turnRightNode, false);
        }

        void ChoosePath(EsSplineOutNode pNode, bool pLeft)
        {
            if (pNode is UdSplineOutNode && (pNode as UdSplineOutNode).CompleteCheckpoint)
            {
                KoEvents.DispatchEvent("CHECKPOINT_REACHED");
                KoSingletonComponent<UdHudManager>.Instance.CheckpointProgression.Reset();
                KoSingletonPrefab<UdGameManager>.Instance.OnPassCheckpoint();
            }

            EsSplineMover splineMover = KoSingletonComponent<EsLevelManager>.Instance.SplineMover;
            Vector3 curPos = splineMover.transform.position;

            //turn intersection
            foreach (var n in _nextNodes)
            {
                // Every next node is moved to the runner's current position, so the turn starts
                // where the runner is.
                n.transform.position = curPos;
            }

            Transform parent = transform.parent;

            // Each removed node leaves the spline and is reparented to this node's grandparent,
            // out of the parent that now receives the branch.
            foreach (var n in _nodesToRemove)
            {
                _spline.Nodes.Remove(n);
                n.transform.SetParent(parent.parent);
            }

            Transform child = pNode.transform;
            // Assumes _nextNodes has at least one entry; its last node faces the chosen branch and
            // is linked to it below.
            _nextNodes[_nextNodes.Length - 1].transform.LookAt(child.position, child.up);
            child.SetParent(parent);

            _spline.Nodes.Add(pNode);
            _spline.LeftSpline = null;
            _spline.RightSpline = null;

            _nextNodes[_nextNodes.Length - 1].NextNode = pNode;
            EsInputManager tim = KoSingleton<EsInputManager>.Instance;
            tim.UnregisterSwiper(this);
            tim.RegisterSwiper(splineMover);

            KoSingletonPrefab<UdGameManager>.Instance.Turn();
        }
    }
}
