/*
 * Holds one lane: its ordered nodes, a width and its left and right neighbour lanes. EsSplineMover
 * walks Nodes in order, scales lane-change offsets by Width and ignores a swipe toward a null
 * neighbour.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EndlessEngine
{
    public class EsSpline : MonoBehaviour
    {
        /// <summary>
        /// Walked from index 0; after the last node the mover asks the level manager for the next
        /// tile's spline.
        /// </summary>
        [SerializeField]
        List<EsSplineNode> _nodes = new List<EsSplineNode>();
        [SerializeField]
        float _width;
        [SerializeField]
        EsSpline _leftSpline;
        [SerializeField]
        EsSpline _rightSpline;

        public List<EsSplineNode> Nodes
        {
            get
            {
                return _nodes;
            }
            set
            {
                _nodes = value;
            }
        }

        public float Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        public EsSpline LeftSpline
        {
            get
            {
                return _leftSpline;
            }
            set
            {
                _leftSpline = value;
            }
        }
        public EsSpline RightSpline
        {
            get
            {
                return _rightSpline;
            }
            set
            {
                _rightSpline = value;
            }
        }
    }
}
