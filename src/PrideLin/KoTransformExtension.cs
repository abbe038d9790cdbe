/*
 * Extension methods that replace one component of a Transform's world or local position or Euler
 * angles and keep the others, plus a helper that reparents and zeroes the local pose.
 */
using UnityEngine;

namespace PrideLin
{
	/// <summary>
	/// Static extention class for Transform.
	/// </summary>
	public static class KoTransformExtension
	{
		#region Extension Public Methods
		public static void SetPositionX(this Transform tpTransform, float pPosX)
		{
			// Each setter copies the struct, edits one component and writes all three back, since
			// a component of a property's returned Vector3 cannot be assigned directly.
			Vector3 lPosition = tpTransform.position;
			lPosition.x = pPosX;
			tpTransform.position = lPosition;
		}
		
		public static void SetPositionY(this Transform tpTransform, float pPosY)
		{
			Vector3 lPosition = tpTransform.position;
			lPosition.y = pPosY;
			tpTransform.position = lPosition;
		}
		
		public static void SetPositionZ(this Transform tpTransform, float pPosZ)
		{
			Vector3 lPosition = tpTransform.position;
			lPosition.z = pPosZ;
			tpTransform.position = lPosition;
		}

		public static void SetLocalPositionX(this Transform tpTransform, float pPosX)
		{
			// Local variants work in the parent's space; without a parent they equal the world
			// values.
			Vector3 lPosition = tpTransform.localPosition;
			lPosition.x = pPosX;
			tpTransform.localPosition = lPosition;
		}
		
		public static void SetLocalPositionY(this Transform tpTransform, float pPosY)
		{
			Vector3 lPosition = tpTransform.localPosition;
			lPosition.y = pPosY;
			tpTransform.localPosition = lPosition;
		}
		
		public static void SetLocalPositionZ(this Transform tpTransform, float pPosZ)
		{
			Vector3 lPosition = tpTransform.localPosition;
			lPosition.z = pPosZ;
			tpTransform.localPosition = lPosition;
		}
		
		public static void SetEulerAnglesX(this Transform tpTransform, float pEulerX)
		{
			// The other two angles come from the current rotation as Unity reports it. That can be
			// an equivalent triple that differs from the one last set, so the result may not match
			// separate per-axis edits.
			Vector3 lEuler = tpTransform.eulerAngles;
			lEuler.x = pEulerX;
			tpTransform.eulerAngles = lEuler;
		}
		
		public static void SetEulerAnglesY(this Transform tpTransform, float pEulerY)
		{
			Vector3 lEuler = tpTransform.eulerAngles;
			lEuler.y = pEulerY;
			tpTransform.eulerAngles = lEuler;
		}
		
		public static void SetEulerAnglesZ(this Transform tpTransform, float pEulerZ)
		{
			Vector3 lEuler = tpTransform.eulerAngles;
			lEuler.z = pEulerZ;
			tpTransform.eulerAngles = lEuler;
		}
		
		public static void SetLocalEulerAnglesX(this Transform tpTransform, float pEulerX)
		{
			Vector3 lEuler = tpTransform.localEulerAngles;
			lEuler.x = pEulerX;
			tpTransform.localEulerAngles = lEuler;
		}
		
		public static void SetLocalEulerAnglesY(this Transform tpTransform, float pEulerY)
		{
			Vector3 lEuler = tpTransform.localEulerAngles;
			lEuler.y = pEulerY;
			tpTransform.localEulerAngles = lEuler;
		}
		
		public static void SetLocalEulerAnglesZ(this Transform tpTransform, float pEulerZ)
		{
			Vector3 lEuler = tpTransform.localEulerAngles;
			lEuler.z = pEulerZ;
			tpTransform.localEulerAngles = lEuler;
		}

		public static void SetParentAndResetTransform(this Transform tpTransform, Transform pParent, bool pResetTransform = true, bool pResetScale = false)
		{
			// SetParent keeps the world pose, so the reset below is what snaps the object onto the
			// parent's origin. With a null pParent the object becomes a root and lands at world
			// origin.
			tpTransform.SetParent(pParent);
			if(pResetTransform)
			{
				tpTransform.localPosition = Vector3.zero;
				tpTransform.localRotation = Quaternion.identity;
				// pResetScale is only read when pResetTransform is true.
				if(pResetScale)
				{
					tpTransform.localScale = Vector3.one;
				}
			}
		}
		#endregion
	}
}
