/*
 * Positions a spawner's pawns in up to three groups that step sideways across a lane change. The
 * first half stays at the spawner, an optional single pawn sits half a lane over, and the rest sit
 * a full lane over. The sideways shift is along transform.right, scaled by the integer value of
 * _direction. Spawn hands each index range and its center to the base class's range Spawn.
 * OnDrawGizmos repeats the same split using _numberOfInstances to preview it in the editor. Flip
 * swaps Left and Right, and CopyValues carries both fields over from another instance of this
 * class.
 */
using System.Collections.Generic;
using PrideLin;
using UnityEngine;

namespace EndlessEngine
{
    public class EsChangeLaneSpawner : EsSpawnerBase, EsIFlippable
    {
        #region Fields
        [SerializeField]
        private E_Direction _direction = E_Direction.Left;

        [SerializeField]
        private float _laneWidth = 5f;
        #endregion

        #region Methods
        protected override void Spawn(List<GameObject> pPawns)
        {
            // The split puts half the pawns (rounded down) in the first group and the same count
            // in the last group. The middle group holds one pawn only when the count is odd. With
            // 5 pawns the ranges are [0,2), [2,3) and [3,5). With 4 pawns they are [0,2), an empty
            // [2,2) and [2,4).
            int middle = pPawns.Count / 2;
            int typeB = middle;
            int typeC = 0;
            if (middle + typeB < pPawns.Count)
            {
                typeC++;
            }

            Vector3 centeredLocation = transform.position;
            Vector3 right = transform.right;

            int from = 0;

            float halfWidth = _laneWidth / 2f;
            
            //Type A
            Spawn(pPawns, centeredLocation, from, middle);
            
            //Type B
            from = middle;
            // Each shift adds half a lane, so the middle group is half a lane over and the last
            // group a full lane over. The second shift is still applied when the middle group is
            // empty, so the last group always lands a full lane away.
            centeredLocation += right * ((int)_direction) * halfWidth;
            Spawn(pPawns, centeredLocation, from, from + typeC);
            
            //Type C
            from = middle + typeC;
            centeredLocation += right * ((int)_direction) * halfWidth;
            Spawn(pPawns, centeredLocation, from, from + typeB);
        }

        private void OnDrawGizmos()
        {
            // Mirrors the split in Spawn exactly, but it is sized from _numberOfInstances rather
            // than a pawn list, so the preview matches what Spawn produces for that many pawns.
            int middle = _numberOfInstances / 2;
            int typeB = middle;
            int typeC = 0;
            if (middle + typeB < _numberOfInstances)
            {
                typeC++;
            }
            
            Vector3 centeredLocation = transform.position;
            Vector3 right = transform.right;

            int from = 0;
            
            // The last argument passed to DrawGizmos below is a quarter of the lane width. With
            // the default 5 it is 1.25.
            float halfWidth = _laneWidth / 2f;
            
            //Type A
            DrawGizmos(centeredLocation, from, middle, _laneWidth/4f);
            
            //Type B
            from = middle;
            centeredLocation += right * ((int)_direction) * halfWidth;
            DrawGizmos(centeredLocation, from, from + typeC, _laneWidth / 4f);
            
            //Type C
            from = middle + typeC;
            centeredLocation += right * ((int)_direction) * halfWidth;
            DrawGizmos(centeredLocation, from, from + typeB, _laneWidth / 4f);
        }

        public override void CopyValues(KoINestedComponent pOriginal)
        {
            base.CopyValues(pOriginal);
            var original = pOriginal as EsChangeLaneSpawner;
            if (original == null)
            {
                return;
            }
            _direction = original._direction;
            _laneWidth = original._laneWidth;
        }

        /// <summary>
        /// Only Left and Right are swapped. Any other E_Direction value is left unchanged.
        /// </summary>
        public void Flip()
        {
            if (_direction == E_Direction.Left)
            {
                _direction = E_Direction.Right;
            }
            else if (_direction == E_Direction.Right)
            {
                _direction = E_Direction.Left;
            }
        }
        #endregion
    }
}
