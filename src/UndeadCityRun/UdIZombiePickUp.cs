/*
 * Contract for a zombie pickup, initialized with a KoPooledObject.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
	public interface UdIZombiePickUp
	{	
		void Init(KoPooledObject pFxs);
	}
}
