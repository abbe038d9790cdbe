/*
 * Extension methods that overwrite one axis of a Rigidbody's position or velocity and keep the
 * other two.
 */
using UnityEngine;

namespace PrideLin
{
	/// <summary>
	/// Static extention class for Rigidbody.
	/// </summary>
	public static class KoRigidbodyExtension
	{
		#region Extension Public Methods
		public static void SetPositionX(this Rigidbody tpRigidbody, float pPosX)
		{
			// position returns a Vector3 copy, so the axis is changed on a local and the whole
			// vector is written back; assigning the component on the property itself does not
			// compile.
			Vector3 lPosition = tpRigidbody.position;
			lPosition.x = pPosX;
			tpRigidbody.position = lPosition;
		}
		
		public static void SetPositionY(this Rigidbody tpRigidbody, float pPosY)
		{
			Vector3 lPosition = tpRigidbody.position;
			lPosition.y = pPosY;
			tpRigidbody.position = lPosition;
		}
		
		public static void SetPositionZ(this Rigidbody tpRigidbody, float pPosZ)
		{
			Vector3 lPosition = tpRigidbody.position;
			lPosition.z = pPosZ;
			tpRigidbody.position = lPosition;
		}

		public static void SetVelocityX(this Rigidbody tpRigidbody, float pVelocityX)
		{
			// Same read, change, write pattern; the untouched axes keep the velocity they had at
			// the moment of the read.
			Vector3 lVelocity = tpRigidbody.velocity;
			lVelocity.x = pVelocityX;
			tpRigidbody.velocity = lVelocity;
		}
		
		public static void SetVelocityY(this Rigidbody tpRigidbody, float pVelocityY)
		{
			Vector3 lVelocity = tpRigidbody.velocity;
			lVelocity.y = pVelocityY;
			tpRigidbody.velocity = lVelocity;
		}
		
		public static void SetVelocityZ(this Rigidbody tpRigidbody, float pVelocityZ)
		{
			Vector3 lVelocity = tpRigidbody.velocity;
			lVelocity.z = pVelocityZ;
			tpRigidbody.velocity = lVelocity;
		}
		#endregion
	}
}
