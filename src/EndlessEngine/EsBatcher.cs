/*
 * Holds an inspector-assigned list of GameObjects and returns that same list, not a copy, through
 * a getter.
 */
using UnityEngine;
using PrideLin;
using System.Collections.Generic;

namespace EndlessEngine
{
	public class EsBatcher : MonoBehaviour
	{
		[SerializeField] private List<GameObject> _objectsToBatch;
		
		public List<GameObject> ObjectsToBatch { get { return _objectsToBatch; } }
	}
}
