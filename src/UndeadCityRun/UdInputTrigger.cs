/*
 * Switches the player's swipe and keyboard input when a collider enters this box trigger. A
 * trigger with _swipe off records whether each input was enabled and then disables both. A trigger
 * with _swipe on re-enables only the inputs recorded as enabled. The recorded state is static, so
 * one trigger restores what another trigger disabled.
 */
using UnityEngine;
using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
    [RequireComponent(typeof(BoxCollider))]
    public class UdInputTrigger : MonoBehaviour, KoINestedComponent
    {
        [SerializeField]
        private bool _swipe = true;
        private bool _resetToPrevious = true;
        /// <summary>
        /// Both default to true, so an enabling trigger met before any disabling trigger turns both
        /// inputs on.
        /// </summary>
        private static bool _previousSwipe = true;
        private static bool _previousKeyboard = true;
        private void OnTriggerEnter(Collider collider)
        {
            if (_swipe)
            {
                if (_resetToPrevious)
                {
                    if (_previousSwipe)
                    {
                        KoSingleton<EsInputManager>.Instance.EnableInput("swipe");
                    }
                    if (_previousKeyboard)
                    {
                        KoSingleton<EsInputManager>.Instance.EnableInput("keyboard");
                    }
                }
                else
                {
                    KoSingleton<EsInputManager>.Instance.EnableInput("swipe");
                    KoSingleton<EsInputManager>.Instance.EnableInput("keyboard");
                }
            }
            else
            {
                // The states are read before the disabling calls below, so they capture what was
                // enabled on entry.
                _previousSwipe = KoSingleton<EsInputManager>.Instance.IsInputEnabled("swipe");
                _previousKeyboard = KoSingleton<EsInputManager>.Instance.IsInputEnabled("keyboard");

                KoSingleton<EsInputManager>.Instance.DisableInput("swipe");
                KoSingleton<EsInputManager>.Instance.DisableInput("keyboard");
            }
        }
        /// <summary>
        /// Only _swipe is copied. The recorded input states are static and shared by all instances.
        /// </summary>
        public void CopyValues(KoINestedComponent pOriginal)
        {
            UdInputTrigger original = pOriginal as UdInputTrigger;
            _swipe = original._swipe;
        }
    }
}
