/*
 * Limits which orientations the screen may auto-rotate to, using four inspector flags. It applies
 * them at Start and again each time the app resumes from pause.
 */
using UnityEngine;

public class ScreenOrientationSetter : MonoBehaviour
{
    [SerializeField]
    private bool _portrait = true;
    
    [SerializeField]
    private bool _portraitUpsideDown = true;
    
    [SerializeField]
    private bool _landscapeRight = true;
    
    [SerializeField]
    private bool _landscapeLeft = true;

	private void Start()
	{
		UnityEngine.Debug.LogError ("ScreenOrientationSetter.Start()", this.gameObject);
		ForceScreenOrientation();
	}

    private void OnApplicationPause(bool pause)
    {
        // Only a resume (pause is false) reapplies the flags; going into pause changes nothing.
        if (!pause)
        {
			UnityEngine.Debug.LogError ("ScreenOrientationSetter.OnApplicationPause(false)", this.gameObject);
            ForceScreenOrientation();
        }
    }

    /// <summary>
    /// Writes all four autorotate flags and puts orientation on AutoRotation, so the device turns
    /// only among the orientations left enabled.
    /// </summary>
    private void ForceScreenOrientation()
    {
        Screen.autorotateToPortrait = _portrait;
        Screen.autorotateToPortraitUpsideDown = _portraitUpsideDown;
        // Orientation is set to AutoRotation, so the autorotate flags set
        // around it decide rotation.
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeRight = _landscapeRight;
        Screen.autorotateToLandscapeLeft = _landscapeLeft;
    }
}
