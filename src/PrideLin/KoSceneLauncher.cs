/*
 * Forces auto-rotation to the two portrait orientations, then waits for the overridable PreStart
 * coroutine and the configured delay, loads the main scene and finally adds each additive scene in
 * array order.
 */
using UnityEngine;
using System.Collections;

namespace PrideLin
{
	/*
		KoSceneLauncher is used to provide a base for which all KoSceneLauncher behaviors can share.
	*/
	public class KoSceneLauncher : MonoBehaviour
	{
		[SerializeField]
		string		_scene;
		[SerializeField]
		float		_delay = 0.0f;
		[SerializeField]
		string[]	_additiveScenes = new string[0];
		
		IEnumerator Start()
		{
			Screen.autorotateToPortrait = true;
			Screen.autorotateToPortraitUpsideDown = true;
			Screen.orientation = ScreenOrientation.AutoRotation;
			Screen.autorotateToLandscapeRight = false;
			Screen.autorotateToLandscapeLeft = false;

			yield return StartCoroutine( PreStart() );
			
			yield return new WaitForSeconds( _delay );
			
			// The main scene is loaded first because a non-additive load replaces everything
			// loaded before it, which would discard any additive scenes already added.
			Application.LoadLevel( _scene );
			
			for (int i = 0; i < _additiveScenes.Length; ++i)
			{
				Application.LoadLevelAdditive( _additiveScenes[ i ] );
			}
		}
		
		protected virtual IEnumerator PreStart()
		{
			yield return null;
		}
	}
}
