using UnityEngine;

namespace Quavarel
{
    /// <summary>
    /// Base behaviour whose lifecycle hooks can be overridden and chained with base calls.
    /// </summary>
    public class KoBaseMonoBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        /// <summary>
        /// Drops any KoEvents handlers the script registered, so dispatch never reaches a destroyed
        /// object.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (this is KoEventListener)
            {
                KoEvents.RemoveListener(this as KoEventListener);
            }
        }
    }
}
