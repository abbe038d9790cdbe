/*
 * Spline node that, when a mover reaches it, reports its assigned EsPath to the level manager and
 * points the mover's current and target lane index at 0, then lets the mover continue.
 */
using UnityEngine;
using PrideLin;

namespace EndlessEngine
{
    public class EsSplineOutNode : EsSplineNode
    {
        [SerializeField]
        string _name;

        EsPath _path;
        public string Name
        {
            get
            {
                return _name;
            }
        }

        public EsPath Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        public override bool OnReachNode(EsSplineMover pSplineMover, EsSpline pSpline, int pSplineIndex, int pNodeIndex)
        {
            KoSingletonComponent<EsLevelManager>.Instance.OnReachPath(_path);
            pSplineMover.Switch(0);

			return true;
        }
    }
}
