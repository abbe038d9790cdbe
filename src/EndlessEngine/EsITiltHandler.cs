/*
 * Contract receiving a tilt reading as a Vector3 value.
 */
using UnityEngine;

namespace EndlessEngine
{
	public interface EsITiltHandler
	{		
		void Tilt(Vector3 tiltValue);
	}
}
