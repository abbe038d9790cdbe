using UnityEngine;

namespace Quavarel.Managers
{
    /// <summary>
    /// One instance per T: the first to wake becomes it. Get makes one on a new GameObject when
    /// none exists and T is concrete; Instance and GetAsIs only return what is there.
    /// </summary>
    public abstract class KoSingletonManager<T> : KoBaseMonoBehaviour where T : KoBaseMonoBehaviour
    {
        private static T instance;
        private static bool isApplicationQuitting;

        public static bool Exists
        {
            get { return instance != null; }
        }

        public static T GetAsIs
        {
            get { return instance; }
        }

        /// <summary>
        /// Null while the application quits, or when no instance exists and T is abstract.
        /// </summary>
        public static T Get
        {
            get
            {
                if (instance == null)
                {
                    // Drops a destroyed instance, which only compares equal to null.
                    instance = null;

                    if (!isApplicationQuitting && !typeof(T).IsAbstract)
                    {
                        T created = new GameObject(typeof(T).Name).AddComponent<T>();

                        if (instance == null)
                        {
                            instance = created;
                        }
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// The instance, or null when none exists; never creates one.
        /// </summary>
        public static T Instance
        {
            get { return instance == null ? null : instance; }
        }

        /// <summary>
        /// A later duplicate logs an error and stays alive, but never replaces the first.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            if (instance == null)
            {
                instance = this as T;
            }
            else if (instance != this)
            {
                Debug.LogError("Instance of type " + typeof(T) + " already exists");
            }
        }

        protected virtual void OnApplicationQuit()
        {
            isApplicationQuitting = true;
        }

        protected override void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }

            base.OnDestroy();
        }
    }
}
