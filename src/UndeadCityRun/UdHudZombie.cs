/*
 * Updates a brain-shaped meter from a 0–100 amount, tinting both its bar and brain image. It can
 * also play a pulse animation on the container's Animator.
 */
using UnityEngine;

using UnityEngine.UI;

namespace UndeadCityRun
{
    public class UdHudZombie : MonoBehaviour
    {
        [SerializeField]
        private GameObject brainometerContainer;
        [SerializeField]
        private Image brainometerBrain;
        [SerializeField]
        private Image brainometerValue;
        [SerializeField]
        private Color brainometerFullColor;
        [SerializeField]
        private Color brainometerEmptyColor;

        private Animator brainOMeterAnimator;

        void Start()
        {
            Show(false);
            // BrainPulse relies on this Animator, so it must not be called before Start has run.
            brainOMeterAnimator = brainometerContainer.GetComponent<Animator>();
        }

        public void Show( bool pShow )
        {
        }

        public void BrainPulse()
        {
            brainOMeterAnimator.Play("BrainPulse");
        }

        public void UpdateBrainometer(float pAmount)
        {
            // The amount is on a 0–100 scale: 50 gives half fill and a colour halfway between the
            // empty and full colours. That colour is applied to both the bar and the brain.
            brainometerValue.fillAmount = pAmount / 100f;
            brainometerValue.color = Color.Lerp( brainometerEmptyColor, brainometerFullColor, pAmount / 100f );
            brainometerBrain.color = Color.Lerp(brainometerEmptyColor, brainometerFullColor, pAmount / 100f);
        }




    }
}
