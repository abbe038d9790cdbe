/*
 * Holds an inspector-assigned art transform and sight, obstacle and settings fields, plus Unity's
 * selected-gizmo hook.
 */
using UnityEngine;

using EndlessEngine;

namespace UndeadCityRun
{
	public class UdDebugObstacleMover : MonoBehaviour
	{
		[SerializeField]
		private Transform _art;

		private BoxCollider _sight;
		private EsMovingObstacle _movingObstacle;
		private UdSettings _settings;

        private void OnDrawGizmosSelected()
        {
        }
	}
}
