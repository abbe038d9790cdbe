/*
 * Tracks the one current camera and a table of camera targets keyed by target type. It switches
 * cameras by disabling the current one before enabling the next. Cameras register through the
 * inherited registry by camera type. Targets register through RegisterCameraTarget and are toggled
 * by each camera's Enable and Disable.
 */
namespace EndlessEngine
{
    using System.Collections.Generic;
    using PrideLin;
    using UnityEngine;

    public sealed class EsCameraManager : KoEntityManager<EsCameraManager, E_CameraType, EsCamera>
    {
        public Transform CameraFxsParent { get; set; }

        private EsCamera _currentCamera;
        private Dictionary<E_CameraTargetType, EsICameraTarget> _cameraTargets = new Dictionary<E_CameraTargetType, EsICameraTarget>();

        public void EnableCamera()
        {
            // Throws NullReferenceException if no camera has been switched to yet.
            _currentCamera.Enable();
        }

        public void EnableCamera(E_CameraType pCameraType, bool instantTransition = false)
        {
            var previousCamera = _currentCamera;

            if (previousCamera != null)
            {
                // Because the old camera is disabled first, a target type shared by both cameras
                // is disabled and then enabled again.
                previousCamera.Disable();
            }

            _currentCamera = _entities[pCameraType];
            _currentCamera.Enable(previousCamera, instantTransition);
        }

        public void DisableCamera()
        {
            _currentCamera.Disable();
        }

        public void RegisterCameraTarget(E_CameraTargetType pCameraType, EsICameraTarget pCameraTarget)
        {
            // Dictionary.Add throws on a second registration for the same type, so only one target
            // per type can be registered at a time.
            _cameraTargets.Add(pCameraType, pCameraTarget);
        }

        public void UnregisterCameraTarget(E_CameraTargetType pCameraType)
        {
            _cameraTargets.Remove(pCameraType);
        }

        public void EnableTarget(E_CameraTargetType pCameraType)
        {
            _cameraTargets[pCameraType].Enable();
        }

        public void DisableTarget(E_CameraTargetType pCameraType)
        {
            _cameraTargets[pCameraType].Disable();
        }
    }
}
