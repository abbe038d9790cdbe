/*
 * Exposes an inspector-assigned zombie spawner and a serialized but inspector-hidden array of
 * zombie art through read-only properties.
 */
using UnityEngine;

namespace UndeadCityRun
{
	public class UdDebugZombieSpawner : MonoBehaviour
	{
		[SerializeField]
		private UdZombieSpawner _zombieSpawner;

		[SerializeField, HideInInspector]
		private GameObject[] _zombieArts;

		public UdZombieSpawner ZombieSpawner
		{
			get
			{
				return _zombieSpawner;
			}
		}

        public GameObject[] ZombieArts
        {
            get
            {
                return _zombieArts;
            }
        }
	}
}
