/*
 * Mirrors tilt events onto two animator bools. Start subscribes to TILTING_UPDATE, the handler
 * reads two bools from the event parameters, and OnDestroy unsubscribes the listener.
 */
using PrideLin;

namespace UndeadCityRun
{
    public class UdMurderVanAnimatorController : KoAnimatorController, KoEventListener
    {
        #region EVENTS
        public const string TILTING_UPDATE = "tiltingUpdate";
        #endregion

        private const string TURN_LEFT = "TurnLeft";
        private const string TURN_RIGHT = "TurnRight";

        private void Start()
        {
            KoEvents.RegisterEventListener(TILTING_UPDATE, this, TiltUpdate);
        }

        private void TiltUpdate(EventParamsInfo epi)
        {
            bool moveLeft = epi.GetObjectAtIndex<bool>(0);
            bool moveRight = epi.GetObjectAtIndex<bool>(1);

            // Index 0 (moveLeft) drives TurnRight and index 1 (moveRight) drives TurnLeft. Each
            // parameter is written only when it differs from the animator's current value.
            if (GetBool(TURN_RIGHT) != moveLeft)
                SetBool(TURN_RIGHT, moveLeft);

            if (GetBool(TURN_LEFT) != moveRight)
                SetBool(TURN_LEFT, moveRight);
        }

        private void OnDestroy()
        {
            KoEvents.RemoveListener(this);
        }   
    }
}
