/*
 * Component singleton for prefab objects: the first Awake claims Instance and keeps the object
 * across scene loads.
 */
using UnityEngine;

namespace PrideLin
{
	public abstract class KoSingletonPrefab<T> : MonoBehaviour where T : MonoBehaviour
	{
		public const string PATH_SINGLETONS = "Assets/Prefabs/Singletons";

		private static T _instance;

		public static T Instance
		{
			get { return _instance; }
		}

		private static bool _isApplicationQuiting = false;

		private void OnApplicationQuit()
		{
			_isApplicationQuiting = true;
		}

		public static bool Exists { get { return _instance != null; } }

		protected virtual void OnDestroy()
		{
			if (_instance == this)
				_instance = null;
		}
		
		/// <summary>
		/// A later copy only logs an error; it is neither destroyed nor made Instance, and the
		/// first copy stays Instance until it is destroyed.
		/// </summary>
		protected virtual void Awake()
		{
			if(_instance == null)
			{
				_instance = GetComponent<T>();
				DontDestroyOnLoad(gameObject);
			}
			else
			{
				Debug.LogError("instance of type " + typeof(T) + " already exists");
			}
		}

		private static void CreateInstance()
		{
		}
	}
}
