/*
 * Holds a tile's parallel splines, addressed by signed lane numbers around a centre spline.
 */
using UnityEngine;
using System.Collections.Generic;
using PrideLin;

namespace EndlessEngine
{
    public class EsTrack : MonoBehaviour
    {
        [SerializeField]
        protected List<EsSpline> _splines = new List<EsSpline>();

        public List<EsSpline> Splines
        {
            get
            {
                return _splines;
            }
            set
            {
                _splines = value;
            }
        }

        /// <summary>
        /// Turns a spline's position among its siblings into a signed lane. With 3 splines,
        /// positions 0,1,2 give -1,0,1; with 4 splines, 0..3 give -2,-1,1,2, so an even count has
        /// no lane 0.
        /// </summary>
        public int GetSplineIndex(Transform pSpline)
        {
            int splinesCount = _splines.Count;
            int index = pSpline.GetSiblingIndex();
            index -= splinesCount / 2;

            if (splinesCount % 2 == 0 && index >= 0)
            {
                index++;
            }

            return index;
        }

        /// <summary>
        /// The reverse for odd counts: with 3 splines, lane 0 gives list index 1 and lane -1 gives
        /// index 0.
        /// </summary>
        public EsSpline GetSpline(int pIndex)
        {
            int splinesCount = _splines.Count;
            int index = splinesCount / 2 + pIndex;
            return _splines[index];
        }

        /// <summary>
        /// Converts a list index to a lane by subtracting half the count, with no skip of zero for
        /// even counts.
        /// </summary>
        public int GetRealSplineIndex(int pIndex)
        {
            int splinesCount = _splines.Count;
            return pIndex - splinesCount / 2;
        }
    }
}
