/*
 * Turns public sound callbacks on a character into KoEvents dispatches, each carrying this
 * gameObject so listeners know which object made the sound; setting NPC suppresses all of them.
 */
using UnityEngine;
using Quavarel.Managers;
using PrideLin;

namespace UndeadCityRun
{
    public class UdAnimationAudio : MonoBehaviour
    {
        /// <summary>
        /// When true, every method returns without dispatching anything.
        /// </summary>
        public bool NPC;

        public void StepSound()
        {
            if (NPC == false)
            {
                KoEvents.DispatchEvent("STEP_SOUND", gameObject);
            }
        }

        public void SlideSound(string slideType)
        {
            if (NPC == false)
            {
                // The added flag is true only when slideType equals "Slide" exactly; any other
                // value, null included, sends false.
                KoEvents.DispatchEvent("SLIDE_SOUND", gameObject, slideType == "Slide");
            }
        }

        public void JumpSound()
        {
            if (NPC == false)
            {
                KoEvents.DispatchEvent("JUMP_SOUND", gameObject);
            }
        }

        public void LandSound()
        {
            if (NPC == false)
            {
                KoEvents.DispatchEvent("LAND_SOUND", gameObject);
            }
        }

        public void TurnSound()
        {
            if (NPC == false)
            {
                KoEvents.DispatchEvent("TURN_SOUND", gameObject);
            }
        }
    }

}
