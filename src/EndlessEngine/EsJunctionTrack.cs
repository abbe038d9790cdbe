/*
 * A track that also keeps a list of spline out nodes, starting as an empty list.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EndlessEngine
{
	public class EsJunctionTrack : EsTrack
	{
		[SerializeField] private List<EsSplineOutNode> _outNodes = new List<EsSplineOutNode>();

		public List<EsSplineOutNode> OutNodes
		{
			get { return _outNodes; }
			set { _outNodes = value; }
		}
	}
}
