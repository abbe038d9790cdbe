/*
 * Fades and toggles a ShadowProjector on the same object according to its distance from the main
 * camera, but only on devices without real-time shadow support. On devices with that support, it
 * switches the projector and its dummy object off every frame instead. Start caches the projector
 * and the support check once, and Update reads both each frame.
 */
using UnityEngine;
using PrideLin;
using UndeadCityRun;

public class ShadowDistanceCheck : MonoBehaviour {

	public bool isPlayerCharacter = false;

	private ShadowProjector shadowProjector;
	private float currentDistance;

    bool deviceSupportsRealTimeShadows = true;

	// Use this for initialization
	void Start () {
		shadowProjector = GetComponent<ShadowProjector>();

        if (!RenderSettingsShadowEnabler.DeviceSupportsRealTimeShadows())
        {
            deviceSupportsRealTimeShadows = false;
        }
	}
	
	// Update is called once per frame
	void Update () {

        // When real-time shadows are supported, the else branch below disables the projector again
        // every frame. If Camera.main is null, neither inner branch runs and the projector keeps
        // its last state.
        if (!deviceSupportsRealTimeShadows)
        {
            if (Camera.main != null && !isPlayerCharacter)
            {
                currentDistance = Vector3.Distance(Camera.main.transform.position, transform.position);
                if (Vector3.Distance(Camera.main.transform.position, transform.position) > 15f)
                {
                    shadowProjector.enabled = false;
                }
                else
                {
                    shadowProjector.enabled = true;
                    // Opacity falls linearly over 18 units and is capped at 0.75. At distance 3, 1
                    // - 3/18 ≈ 0.83 clamps to 0.75; at 9 it is 0.5; at 15 it is ≈ 0.17, and just
                    // beyond 15 the projector is switched off.
                    float alpha = (1 - currentDistance / (15 + 3));
                    alpha = Mathf.Clamp(alpha, 0f, 0.75f);
                    shadowProjector.ShadowOpacity = alpha;
                }
            }
            else if (Camera.main != null && isPlayerCharacter)
            {
                // The player character's shadow has no distance fade: it is shown in every game
                // state except MurderVan.
                if (KoSingletonPrefab<UdGameManager>.Instance.currentGameState != E_GameState.MurderVan)
                {
                    shadowProjector.enabled = true;
                }
                else
                {
                    shadowProjector.enabled = false;
                }
            }
        }
        else
        {
            if (shadowProjector != null)
            {
                shadowProjector._ShadowDummy.gameObject.SetActive(false);
                shadowProjector.enabled = false;
            }
        }
	}
}
