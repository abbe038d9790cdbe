/*
 * Holds inspector-assigned art and zombie runner references, sight and settings fields, and
 * Unity's selected-gizmo hook.
 */
using UnityEngine;

using EndlessEngine;

namespace UndeadCityRun
{
	public class UdDebugZombieRunner : MonoBehaviour
	{
		[SerializeField]
		private Transform _art;

		[SerializeField]
		private UdZombieRunner _zombieRunner;

		private BoxCollider _sight;
		private UdSettings _settings;

        private void OnDrawGizmosSelected()
        {
        }
	}
}
