using UnityEngine;
using EndlessEngine;
using PrideLin;

namespace UndeadCityRun
{
    /// <summary>
    /// Fires STATE_EXIT once per behaviour instance, once the state's normalized time reaches the fire threshold.
    /// Input is turned off around the dispatch so listeners can't act on input during it.
    /// </summary>
    public class UdPlayerStartRunningSM : StateMachineBehaviour
    {
        public const string STATE_EXIT = "startRunningStateExit";
        /// <summary>
        /// This is never reset, so reusing the behaviour won't fire the event again.
        /// </summary>
        private bool fired = false;

        [SerializeField]
        private float fireThreshold = 0.75f;

        public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateUpdate(animator, stateInfo, layerIndex);
            if (!fired && stateInfo.normalizedTime >= fireThreshold)
            {
                EsInputManager inputManager = KoSingleton<EsInputManager>.Instance;
                inputManager.DisableAllInputs();
                inputManager.Enabled = false;

                fired = true;
                KoEvents.DispatchEvent(STATE_EXIT);

                inputManager.Enabled = true;
                inputManager.EnableAllInputs();
            }
        }
    }
}
