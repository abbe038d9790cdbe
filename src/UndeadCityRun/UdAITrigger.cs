/*
 * Picks a random AI action for whatever enters this trigger's collider. In Start, the serialized
 * _actions flags are checked and turned into a KoPlaylistedRandomList; the flags are indexed by
 * E_AIAction value. OnTriggerEnter draws the next action from that list and passes it to the
 * entering object's UdAIBase. Flip and CopyValues change only the flags, so they affect the chosen
 * actions only if they run before Start builds the list.
 */
using UnityEngine;
using System.Collections.Generic;
using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
    public class UdAITrigger : MonoBehaviour, EsIFlippable, KoINestedComponent
    {
        #region Attributes

        /// <summary>
        /// One flag per E_AIAction, indexed by the enum's int value; true means that action may be
        /// chosen.
        /// </summary>
        [SerializeField, HideInInspector]
        private bool[] _actions;

        private KoPlaylistedRandomList<E_AIAction> _actionPlaylist;

        #endregion

        #region Methods

        private void Start()
        {
            // Must run before the list is built, so that an all-false array still yields choices.
            ValidateActions();
            
            var possibleActions = new List<E_AIAction>();
            for( int i = 0; i < _actions.Length; ++i )
            {
                if ( _actions[ i ] )
                {
                    // Example: flags {false, true, false, true} give the actions whose values are
                    // 1 and 3.
                    possibleActions.Add( (E_AIAction)i );
                }
            }

            _actionPlaylist = new KoPlaylistedRandomList<E_AIAction>( possibleActions );
        }


        private void ValidateActions()
        {
            // Stops at the first true flag; an empty array leaves isValid false.
            bool isValid = false;
            for( int i = 0; i < _actions.Length; ++i )
            {
                isValid = _actions[ i ];
                if ( isValid )
                {
                    break;
                }
            }

            if ( !isValid )
            {
                Debug.LogError( "AI Trigger has no valid options!" );
                // Enables every action as a fallback; with an empty array nothing changes and the
                // list stays empty.
                for( int i = 0; i < _actions.Length; ++i )
                {
                    _actions[ i ] = true;
                }
            }
        }

        private void OnTriggerEnter( Collider pCollider )
        {
            // Expects the collider's object to carry a UdAIBase; each entry consumes one draw from
            // the playlist.
            var ai = pCollider.GetComponent<UdAIBase>();
            var action = _actionPlaylist.Next();
            ai.DoAction( action );
        }

        public void Flip()
        {
            // Swaps entries 0 and 1, so a mirrored trigger exchanges the two actions at those
            // indices.
            bool left = _actions[ 0 ];
            bool right = _actions[ 1 ];
            _actions[ 0 ] = right;
            _actions[ 1 ] = left;
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawSphere( transform.position, 0.5f );
        }

        public void CopyValues( KoINestedComponent pOriginal )
        {
            var original = pOriginal as UdAITrigger;

            // Copies the flag array rather than sharing it, so a later Flip on one trigger does
            // not touch the other.
            _actions = new bool[ original._actions.Length ];
            original._actions.CopyTo( _actions, 0 );
        }
        #endregion
    }
}
