/*
 * Gives pooled AI characters one entry point, DoAction, which turns an E_AIAction value into one
 * of four abstract moves that subclasses such as UdHumanMeat implement. Triggers call it, and the
 * public _aiEnabled flag gates every dispatch.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
    public abstract class UdAIBase : KoPooledObject
    {
        protected abstract void GoLeft();
        protected abstract void GoRight();
        protected abstract void Jump();
        protected abstract void Duck();

        /// <summary>
        /// When false, DoAction ignores every action.
        /// </summary>
        public bool _aiEnabled = true;
        
        public virtual void DoAction(E_AIAction pAction)
        {
            if ( _aiEnabled )
            {
                // Values outside the four handled cases fall through and do nothing.
                switch( pAction )
                {
                    case E_AIAction.Duck:
                        Duck();
                        break;
                    case E_AIAction.Jump:
                        Jump();
                        break;
                    case E_AIAction.GoLeft:
                        GoLeft();
                        break;
                    case E_AIAction.GoRight:
                        GoRight();
                        break;
                }
            }
        }
    }
}
