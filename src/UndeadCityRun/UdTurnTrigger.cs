/*
 * Turns a human that walks into the trigger. The human is snapped to the trigger's position and
 * rotated 90 degrees, and the side is drawn from a playlist of the directions enabled in
 * _directions. Flip swaps the first two flags, and CopyValues duplicates the flags from another
 * instance.
 */
using System;
using EndlessEngine;
using UnityEngine;
using PrideLin;
using System.Collections.Generic;

namespace UndeadCityRun
{ 
    public class UdTurnTrigger : MonoBehaviour, EndlessEngine.EsIFlippable, KoINestedComponent
    {
        [SerializeField, HideInInspector]
        private bool[] _directions;

        private KoPlaylistedRandomList<E_TurnDirection> _directionPlaylist;

        //---------------------------------

        void Start()
        {
            List<E_TurnDirection> availableDirections = new List<E_TurnDirection>();
            for(int i=0; i<_directions.Length; ++i)
            {
                if(_directions[i])
                {
                    availableDirections.Add((E_TurnDirection) i);
                }
            }
            // Built once from the flags, so a Flip after Start does not change the directions
            // drawn.
            _directionPlaylist = new KoPlaylistedRandomList<E_TurnDirection>(availableDirections);
        }

        void OnTriggerEnter(Collider pCollider)
        {
            /// 1. Reposition the human
            Transform human = pCollider.transform;
            human.transform.position = this.transform.position;

            /// 2. Choose a direction and rotate him
            E_TurnDirection direction = _directionPlaylist.Next(false);
            float val = direction == E_TurnDirection.Left ? -1.0f : 1.0f;
            // Rotate works in the human's own space: Left gives -90 degrees about its up axis, and
            // any other direction gives +90.
            human.Rotate(Vector3.up * 90 * val);
        }

        #region IMitable

        public void CopyValues(KoINestedComponent pOriginal)
        {
            UdTurnTrigger original = pOriginal as UdTurnTrigger;

            // A new array keeps the copy independent, so flipping one instance leaves the other's
            // flags unchanged.
            _directions = new bool[original._directions.Length];
            original._directions.CopyTo(_directions, 0);
        }

        #endregion

        #region IFlippable
        public void Flip()
        {
            bool left = _directions[0];
            bool right = _directions[1];
            _directions[0] = right;
            _directions[1] = left;
        }
        #endregion
    }
}
