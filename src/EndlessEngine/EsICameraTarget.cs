/*
 * Contract for camera targets that can be switched on and off.
 */
using UnityEngine;

namespace EndlessEngine
{
	public interface EsICameraTarget
	{
		void Enable();

		void Disable();
	}
}
