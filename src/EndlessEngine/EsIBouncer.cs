/*
 * Contract for objects that react to a bounce at a Vector3 point.
 */
using UnityEngine;

namespace EndlessEngine
{
	public interface EsIBouncer
	{
		void Bounce(Vector3 pPoint);
	}
}
