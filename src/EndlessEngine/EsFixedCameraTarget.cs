/*
 * Camera target whose only behaviour is its enabled flag. It registers as the Fixed target in
 * Awake, starts disabled and is toggled by the manager; a second instance would fail to register.
 */
namespace EndlessEngine
{
    using PrideLin;
    using UnityEngine;

    public class EsFixedCameraTarget : MonoBehaviour, EsICameraTarget
    {
        private void OnDestroy()
        {
            EsCameraManager.Instance.UnregisterCameraTarget(E_CameraTargetType.Fixed);
        }

        private void Awake()
        {
            EsCameraManager.Instance.RegisterCameraTarget(E_CameraTargetType.Fixed, this);
            enabled = false;
        }

        public void Enable()
        {
            enabled = true;
        }

        public void Disable()
        {
            enabled = false;
        }
    }
}
