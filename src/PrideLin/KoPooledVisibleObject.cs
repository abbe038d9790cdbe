/*
 * Pooled object that goes back to its pool when its KoVisibleChecker raises BecameInvisible.
 */
using UnityEngine;

namespace PrideLin
{
	public class KoPooledVisibleObject : KoPooledObject
	{
		[SerializeField] private KoVisibleChecker _visibleChecker;

		/// <summary>
		/// Unsubscribes, so the checker no longer calls into a destroyed object.
		/// </summary>
		private void OnDestroy()
		{
			_visibleChecker.BecameInvisible -= ReturnToPool;
		}

		private void Start()
		{
			_visibleChecker.BecameInvisible += ReturnToPool ;
		}
	}
}
