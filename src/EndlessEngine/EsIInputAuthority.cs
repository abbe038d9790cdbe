/*
 * Redeclares the swipe, jump, duck, bounce, drag and tap methods without inheriting those
 * interfaces.
 */
using UnityEngine;

namespace EndlessEngine
{
	public interface EsIInputAuthority
	{
		void SwipeLeft();

		void SwipeRight();

		void Jump();

		void HoldJump();

		void StopJump();

		void Duck();

		void Bounce(Vector3 pPoint);

		void BeginDrag();

		void Drag(Vector2 pDelta);

		void EndDrag();

		void Tap();

		void DoubleTap();
	}
}
