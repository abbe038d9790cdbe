/*
 * Dims the canvas group to 60% opacity while the Button on the same GameObject is not
 * interactable, checking at Start and again on each REFRESH_UI event.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UndeadCityRun
{
	// Visual indicator while disabled on the craft and upgrades screen
    public class UICanvasAlpha : MonoBehaviour , KoEventListener
    {
        // Public fields ==========================================
		[SerializeField]
		private CanvasGroup canvasGroup;


        // Private fields =========================================
        private Button self;


        // Private methods ========================================
        void Start (){
            // Opacity follows interactable only at these checks, so a change to the button shows
            // after the next REFRESH_UI dispatch.
            KoEvents.RegisterEventListener( "REFRESH_UI", this, RefreshCanvas );
            KoEvents.RegisterEventListener("REFRESH_UI", this, RefreshCanvas);
            self = gameObject.GetComponent<Button> ();
            if (self.interactable == true) {
                canvasGroup.alpha = 1f;
            } else {
                canvasGroup.alpha = 0.6f;
            }
        }

        /// <summary>
        /// Unregisters this object from KoEvents when it is destroyed.
        /// </summary>
        void OnDestroy(){
            KoEvents.RemoveListener(this);
        }

        void RefreshCanvas(EventParamsInfo epi){
            if (self.interactable == true) {
                canvasGroup.alpha = 1f;
            } else {
                canvasGroup.alpha = 0.6f;
            }
        }
    }

}
