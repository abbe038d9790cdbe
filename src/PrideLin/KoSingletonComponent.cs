using UnityEngine;

namespace PrideLin
{
	/// <summary>
	/// Scene-component singleton that is claimed in Awake and released in OnDestroy.
	/// </summary>
	public abstract class KoSingletonComponent<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T _instance;

		[SerializeField] private bool _isSingle = true;

		public static T Instance
		{
			get { return _instance; }
		}

		public static bool Exists { get { return _instance != null; } }

		public static T Get
		{
			get { return _instance; }
		}

		/// <summary>
		/// Clears Instance only when this object holds it, and removes any KoEvents listeners
		/// registered for this object.
		/// </summary>
		protected virtual void OnDestroy()
		{
			if(ReferenceEquals(_instance, this))
			{
				_instance = null;
			}

			if(this is KoEventListener)
			{
				KoEvents.RemoveListener(this as KoEventListener);
			}
		}

		/// <summary>
		/// With _isSingle, the first object claims Instance and survives scene loads; later copies
		/// only log an error and are not destroyed. With _isSingle false, every Awake overwrites
		/// Instance.
		/// </summary>
		protected virtual void Awake()
		{
			if(!_isSingle ||_instance == null)
			{
				_instance = GetComponent<T>();

				if(_isSingle)
				{
					DontDestroyOnLoad(gameObject);
				}
			}
			else
			{
				Debug.LogError("Instance of type : " + typeof(T) + "already exist");
			}
		}

		protected virtual void Start() {}
	}
}
