using System;
using UnityEngine;

namespace EndlessEngine
{
	public interface EsISplineProgressionFollower
	{
		/// <summary>
		/// Indicates that the progression along a path has changed.
		/// </summary>
		/// <param name="pPercentage">The position on the spline</param>
		/// <param name="pCurrentNode">If the index has a value, it indicates a node, otherwise is null</param>
		void Progress(float pPercentage, EsSplineNode pCurrentNode);

		void NextNode(EsSplineNode pNewNode);

		/// <summary>
		/// Within this interface, NextTile is the only call that supplies an EsSpline. NextNode and
		/// Progress pass nodes only.
		/// </summary>
		void NextTile(EsSpline pNewSpline, EsSplineNode pNewNode);
	}
}
