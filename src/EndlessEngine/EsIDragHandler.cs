/*
 * Drag input contract with begin, delta-carrying move, and end callbacks.
 */
using UnityEngine;

namespace EndlessEngine
{
	public interface EsIDragHandler
	{
		void BeginDrag();

		void Drag(Vector2 pDelta);

		void EndDrag();
	}
}
