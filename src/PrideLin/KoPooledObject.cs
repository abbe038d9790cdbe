/*
 * Base for pooled copies: ReturnToPool reparents the object under the pool transform that KoPool
 * assigned and deactivates it, so Spawn can hand it out again.
 */
using UnityEngine;

namespace PrideLin
{
	public class KoPooledObject : MonoBehaviour
	{
		private Transform _pool;

		public Transform Pool
		{
			get { return _pool; }
			set { _pool = value; }
		}

		public virtual void ReturnToPool()
		{
			transform.SetParent(_pool);
			gameObject.SetActive(false);
		}
	}
}
