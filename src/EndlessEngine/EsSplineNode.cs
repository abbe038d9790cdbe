/*
 * Links nodes into a chain through NextNode. EsSplineMover calls OnReachNode on arrival, and the
 * default true lets it carry on with the leftover distance.
 */
using UnityEngine;

namespace EndlessEngine
{
    public class EsSplineNode : MonoBehaviour
    {
        [SerializeField]
        protected EsSplineNode _nextNode;

        public EsSplineNode NextNode
        {
            get
            {
                return _nextNode;
            }
            set
            {
                _nextNode = value;
            }
        }

        public virtual bool OnReachNode(EsSplineMover pSplineMover, EsSpline pSpline, int pSplineIndex, int pNodeIndex)
        {
            return true;
        }
    }
}
