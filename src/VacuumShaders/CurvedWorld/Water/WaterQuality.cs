using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif


namespace VacuumShaders.CurvedWorld.Water
{
	public enum WaterQuality  { High = 2, Medium = 1, Low = 0 }
}
