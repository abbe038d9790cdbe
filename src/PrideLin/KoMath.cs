using UnityEngine;

namespace PrideLin
{
	/// <summary>
	/// Contains many useful math static functions.
	/// </summary>
	public static class KoMath
	{
		#region Static Public Methods
		/// <summary>
		/// Clamps a Vector2 into a sphere.
		/// 
		/// Useful to limit a joystick input for example.
		/// </summary>
		/// <returns>The original vector clamped.</returns>
		/// <param name="pOrignalVector">Vector to clamp.</param>
		/// <param name="pRadius">Radius of clamping sphere.</param>
		static public Vector2 Clamp(Vector2 pOrignalVector, float pRadius)
		{
			// Vector (3,4) with radius 2 has magnitude 5 and becomes (1.2,1.6); shorter vectors
			// are returned unchanged.
			if(pOrignalVector.magnitude > pRadius)
			{
				return pOrignalVector.normalized * pRadius;
			}
			return pOrignalVector;
		}

		/// <summary>
		/// Clamps a Vector2 into a cube.
		/// 
		/// Useful to limit a trajectory with min pMin and max pMax.
		/// </summary>
		/// <returns>The original vector clamped.</returns>
		/// <param name="pOrignalVector">Vector to clamp.</param>
		/// <param name="pMin">Min.</param>
		/// <param name="pMax">Max.</param>
		static public Vector2 Clamp(Vector2 pOrignalVector, Vector2 pMin, Vector2 pMax)
		{
			// Each axis is clamped independently, so pMin must not be above pMax on any axis.
			pOrignalVector.x = Mathf.Clamp(pOrignalVector.x, pMin.x, pMax.x);
			pOrignalVector.y = Mathf.Clamp(pOrignalVector.y, pMin.y, pMax.y);
			return pOrignalVector;
		}

		/// <summary>
		/// Rotates a point around a pivot.
		/// </summary>
		/// <returns>The original point rotated.</returns>
		/// <param name="pPoint">Position of point.</param>
		/// <param name="pPivot">Pivot.</param>
		/// <param name="pAngle">Rotation angle of point</param>
		static public Vector3 RotatePointAroundPivot(Vector3 pPoint, Vector3 pPivot, Vector3 pAngle) 
		{
			Vector3 dir = pPoint - pPivot; //get point direction relative to pivot
			// Euler angles in degrees are applied to the offset from the pivot, not to the point
			// itself.
			dir = Quaternion.Euler(pAngle) * dir; //rotate it
			pPoint = dir + pPivot; //calculate rotated point
			return pPoint; //return it
		}

		/// <summary>
		/// Gets the closest vertex of a point.
		/// </summary>
		/// <returns>The closest vertex.</returns>
		/// <param name="pPoint">Position of point.</param>
		/// <param name="pMeshTransform">Mesh Transform.</param>
		static public Vector3 GetClosestVertex(Vector3 pPoint, Transform pMeshTransform)
		{
			// Needs a MeshFilter with a mesh; an empty mesh returns Vector3.zero.
			Mesh lMehs = pMeshTransform.GetComponent<MeshFilter>().sharedMesh;
			float lClosestSqrtDist = float.PositiveInfinity;
			Vector3 lClosestVertex = Vector3.zero;
			foreach (Vector3 tpVertex in lMehs.vertices)
			{
				//Transform the vertex to world space
				Vector3 lVertexPosition = pMeshTransform.TransformPoint(tpVertex);

				//Optimized Magnitude (if v is a Vector3 its magnitude is sqrt(x*x + y*y + z*z))
				float lDistSqrt = (pPoint - lVertexPosition).sqrMagnitude;

				//Save the smallest distance and the vertex node
				if(lDistSqrt < lClosestSqrtDist)
				{
					lClosestSqrtDist = lDistSqrt;
					lClosestVertex = lVertexPosition;
				}

			}

			return lClosestVertex;
		}

		/// <summary>
		/// Computes the distance to impact.
		/// </summary>
		/// <returns>The intersection.</returns>
		/// <param name="pSpeed">Speed of the first object.</param>
		/// <param name="pOtherSpeed">Speed of the second object.</param>
		/// <param name="pDistance">Distance between both objects.</param>
		public static float Intersection(float pSpeed, float pOtherSpeed, float pDistance)
		{
			// Speeds 2 and 3 at distance 10 give 10*2/5 = 4, the distance the first object
			// travels. Opposite speeds that sum to 0 divide by zero.
			return pDistance * pSpeed / (pOtherSpeed + pSpeed);
		}
		
		/// <summary>
		/// Gets the percentage between the current value and min/max values.
		/// </summary>
		/// <returns>The percentage.</returns>
		/// <param name="pValue">Value.</param>
		/// <param name="pMin">Minimum.</param>
		/// <param name="pMax">Maximun.</param>
		public static float Percentage(float pValue, float pMin, float pMax)
		{
			// Not clamped: value 15 in 0..10 gives 1.5. When pMin equals pMax the float division
			// gives infinity or NaN.
			return (pValue - pMin) / (pMax - pMin);
		}
		#endregion
	}
}
