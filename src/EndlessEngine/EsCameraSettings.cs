/*
 * Serializable set of six camera values that EsCamera.Init copies onto a camera; the setters store
 * values without checks. Its defaults (field of view 60, both speeds 10) differ from EsCamera's
 * own serialized defaults of 70 and 1.
 */
namespace EndlessEngine
{
    using System;
    using UnityEngine;

    [Serializable]
    public class EsCameraSettings
    {
        [SerializeField]
        private float _fieldOfView = 60.0f;
        [SerializeField]
        private Vector3 _aimLocalPosition = Vector3.zero;
        /// <summary>
        /// Used as a lerp rate: 10 times a 0.02 s fixed step gives a factor of 0.2 per step, and at
        /// 50 or more the factor reaches 1, so the camera snaps.
        /// </summary>
        [SerializeField]
        private float _horizontalSpeed = 10.0f;
        [SerializeField]
        private float _verticalSpeed = 10.0f;
        [SerializeField]
        private Vector3 _cameraOffset = Vector3.zero;
        /// <summary>
        /// Euler angles in degrees, applied to the camera pivot only when that camera is not
        /// looking at its target.
        /// </summary>
        [SerializeField]
        private Vector3 _localRotation = Vector3.zero;

        public float FieldOfView
        {
            get { return _fieldOfView; }
            set
            {
                _fieldOfView = value;
            }
        }
        public Vector3 AimLocalPosition
        {
            get { return _aimLocalPosition; }
            set
            {
                _aimLocalPosition = value;
            }
        }
        public float HorizontalSpeed
        {
            get { return _horizontalSpeed; }
            set
            {
                _horizontalSpeed = value;
            }
        }
        public float VerticalSpeed
        {
            get { return _verticalSpeed; }
            set
            {
                _verticalSpeed = value;
            }
        }
        public Vector3 CameraOffset
        {
            get { return _cameraOffset; }
            set
            {
                _cameraOffset = value;
            }
        }
        public Vector3 LocalRotation
        {
            get { return _localRotation; }
            set
            {
                _localRotation = value;
            }
        }
    }
}
