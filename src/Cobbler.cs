/*
 * Tears down the running scene and restarts from the Bootstrap scene. After Start, one coroutine
 * broadcasts a destroy event and destroys the game object of each found component that is
 * ILoadable or derives from KoSingletonComponent<>. It then shuts down KoEvents, frees unused
 * assets and memory, fades the label out over about a second, and loads Bootstrap.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Quavarel;
using PrideLin;
using System.Collections;
using System.Collections.Generic;

public class Cobbler :  KoBaseMonoBehaviour
{

	public const string DESTROY_COBBLER_OBJECTS = "DestroyCobbleObjects";

	[SerializeField]
	protected Text label;

	/// <summary>
	/// Game objects already queued for Destroy. An object with several qualifying components is
	/// added and destroyed once, and the logged count is the size of this list.
	/// </summary>
	protected List<GameObject> destroyedObjects = new List<GameObject>();

	/// <summary>
	/// Start this instance.
	/// </summary>
	protected override void Start()
	{

		base.Start();
		
		StartCoroutine(DelayDestroyLoaders());
	}
	
	public IEnumerator DelayDestroyLoaders()
	{
		destroyedObjects.Clear();

		yield return new WaitForSeconds(0.5f);
		
		// Listeners get 0.1 seconds to react before the sweep. KoEvents is shut down right after
		// the sweep, so this is the last event the coroutine dispatches.
		KoEvents.DispatchEvent(DESTROY_COBBLER_OBJECTS);

		yield return new WaitForSeconds(0.1f);
		
		Component[] components = FindObjectsOfType<Component>();

		for (int i = 0; i < components.Length; i++)
		{	
            if(components[i] != null)
            {
                if(components[i] is ILoadable || IsSingletonType(components[i].GetType()))
                {
    
                    GameObject rootGameObject = components[i].gameObject;
    
                    if(rootGameObject && !destroyedObjects.Contains(rootGameObject))
                    {
                        destroyedObjects.Add(rootGameObject);
                        Destroy(rootGameObject);
                    }
                }
            }
		}

		KoEvents.Shutdown();

		KoLogger.Log(string.Format("{0} objects destroyed", destroyedObjects.Count));
		
		Resources.UnloadUnusedAssets();

		yield return new WaitForEndOfFrame();
		
		System.GC.Collect();

		yield return new WaitForEndOfFrame();

		float remaining = 1;

		while (remaining > 0)
		{
			if(label != null)
			{
				label.color = new Color(1, 1, 1, remaining);
			}
			yield return new WaitForEndOfFrame();

			remaining-= Time.deltaTime;
		}

		SceneManager.LoadScene("Bootstrap");
	}

	private static bool IsSingletonType(System.Type type)
	{
		while (type != null)
		{
			// Matches only the open generic KoSingletonComponent<>. A class declared as Foo :
			// KoSingletonComponent<Foo> is found one step up its base chain, and a class not
			// derived from it returns false once BaseType reaches null.
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(KoSingletonComponent<>))
			{
				return true;
			}
			type = type.BaseType;
		}
		return false;
	}
}
