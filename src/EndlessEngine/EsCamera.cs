/*
 * Smoothly follows a target transform during fixed updates, and blends lens, aim and pivot
 * settings when the camera manager switches to this camera from another one. Each instance
 * registers with EsCameraManager under its camera type in Awake and then disables itself, so
 * FixedUpdate runs only between Enable and Disable. Enable reparents the camera, enables its
 * matching camera target and starts a coroutine that eases from the previous camera's speeds and
 * offset to this camera's own values. OnEndTransition then snaps the aim, pivot offset, rotation
 * and field of view to their exact end values. Disable stops an unfinished blend and applies that
 * end state, so the next activation starts from consistent values.
 */
namespace EndlessEngine
{
    using PrideLin;
    using System.Collections;
    using UnityEngine;

    public class EsCamera : MonoBehaviour
    {
        /// <summary>
        /// Assigned only in the two Enable overloads; Disable and UnregisterCamera leave it
        /// unchanged.
        /// </summary>
        protected static EsCamera _activeInstance = null;
        public static EsCamera ActiveInstance
        {
            get { return _activeInstance; }
        }

        [SerializeField]
        protected E_CameraType _cameraType = E_CameraType.Run;
        [SerializeField]
        protected Camera _camera;
        [SerializeField]
        private Transform _cameraPivot;
        [SerializeField]
        protected Transform _target;
        [SerializeField]
        protected Transform _aim;
        [SerializeField]
        private E_CameraTargetType _cameraTarget;

        /// <summary>
        /// Parent saved in Awake; Enable restores it when _unParent is false.
        /// </summary>
        protected Transform _parent;
        protected float _newX;
        protected bool _transitionDone;
        [SerializeField]
        protected float _fieldOfView = 70.0f;
        [SerializeField]
        protected Vector3 _aimLocalPosition = Vector3.zero;
        [SerializeField]
        protected float _horizontalSpeed = 1.0f;
        [SerializeField]
        protected float _verticalSpeed = 1.0f;
        [SerializeField]
        protected float _turnSpeed = 5.0f;
        [SerializeField]
        protected Vector3 _cameraOffset = Vector3.zero;
        [SerializeField]
        protected bool _lookAtTarget = true;
        [SerializeField]
        private Vector3 _localRotation = Vector3.zero;
        [SerializeField]
        protected bool _unParent = true;
        [SerializeField]
        private float _transitionDuration = .5f;

        private Coroutine _transition;
        /// <summary>
        /// Destination speeds saved when a blend starts, so Disable can restore them if it stops
        /// the blend midway.
        /// </summary>
        private float _targetVerticalSpeed;
        private float _targetHorizontalSpeed;

        public bool TransitionDone
        {
            get { return _transitionDone; }
        }

        protected virtual void OnDestroy()
        {
            UnregisterCamera();
        }

        protected virtual void Awake()
        {
            _parent = transform.parent;
            RegisterCamera();
            // Starts disabled so FixedUpdate does not move the camera until the manager enables
            // it.
            enabled = false;
        }

        /// <summary>
        /// Copies six values. The speeds take effect on the next FixedUpdate, but aim position,
        /// offset, rotation and field of view reach the transforms and lens only at the next
        /// transition or OnEndTransition. Turn speed, transition duration and the flags keep their
        /// serialized values.
        /// </summary>
        public void Init(EsCameraSettings pCameraSettings)
        {
            _fieldOfView = pCameraSettings.FieldOfView;
            _aimLocalPosition = pCameraSettings.AimLocalPosition;
            _horizontalSpeed = pCameraSettings.HorizontalSpeed;
            _verticalSpeed = pCameraSettings.VerticalSpeed;
            _cameraOffset = pCameraSettings.CameraOffset;
            _localRotation = pCameraSettings.LocalRotation;
        }

        public void RegisterCamera()
        {
            EsCameraManager.Instance.Register(_cameraType, this);
        }

        public void UnregisterCamera()
        {
            EsCameraManager.Instance.Unregister(_cameraType);
        }

        protected virtual void FixedUpdate()
        {
            // Inside FixedUpdate, Unity reports the fixed timestep here, so each lerp factor is
            // speed times that step. With speed 10 and a 0.02 s step, the camera closes 20% of the
            // remaining gap per step; Mathf.Lerp clamps the factor, so a product of 1 or more
            // snaps straight to the target.
            var deltaTime = Time.deltaTime;
            var start = transform.position;
            var end = _target.position;

            // Follow the position and rotation of the target
            var newX = Mathf.Lerp(start.x, end.x, deltaTime * _horizontalSpeed);
            var newY = Mathf.Lerp(start.y, end.y, deltaTime * _verticalSpeed);
            var newZ = Mathf.Lerp(start.z, end.z, deltaTime * _horizontalSpeed);
            var newPosition = new Vector3(newX, newY, newZ);
            transform.position = newPosition;
            var forward = _target.forward;
            // Only the target's forward direction is used, paired with world up, so the target's
            // roll is ignored.
            var targetRotation = Quaternion.LookRotation(forward, Vector3.up);
            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, _turnSpeed * deltaTime);

            if (_lookAtTarget)
            {
                _cameraPivot.LookAt(_aim, _aim.up);
            }
        }

        protected virtual void DoTransition(EsCamera pPreviousCamera, bool instantTransition = false)
        {
            // With no previous camera there is nothing to blend from, so end values are applied at
            // once. The instant flag is not passed in that case, so the root is not snapped to the
            // target.
            if (pPreviousCamera != null)
                _transition = StartCoroutine(DoTransition(pPreviousCamera, _transitionDuration, instantTransition));
            else
                OnEndTransition();
        }

        /// <summary>
        /// Blends over pDuration seconds toward this camera's configured values. Speeds and pivot
        /// offset start from the previous camera; aim position, pivot rotation and field of view
        /// start from this camera's current state. StartCoroutine runs this synchronously up to the
        /// first yield, so with instantTransition or a non-positive duration OnEndTransition runs
        /// before StartCoroutine returns.
        /// </summary>
        protected IEnumerator DoTransition(EsCamera pFrom, float pDuration, bool instantTransition = false)
        {
            _transitionDone = false;

            var toSpeedY = _verticalSpeed;
            var toSpeedZ = _horizontalSpeed;
            _targetVerticalSpeed = toSpeedY;
            _targetHorizontalSpeed = toSpeedZ;
            var toAimPosition = _aimLocalPosition;
            // The configured speeds are saved above; starting from the previous camera's speeds
            // keeps the follow lag continuous at the switch.
            _verticalSpeed = pFrom._verticalSpeed;
            _horizontalSpeed = pFrom._horizontalSpeed;

            var fromAimPosition = _aim.localPosition;
            var fromCameraPosition = pFrom._cameraOffset;
            var fromCameraRotation = _cameraPivot.localRotation;
            var cameraPivot = _cameraPivot;
            var toCameraRotation = Quaternion.Euler(_localRotation);
            var fromFov = _camera.fieldOfView;
            var time = pDuration;
            while (time > 0 && !instantTransition)
            {
                // Rises from 0 toward 1: with a 0.5 s duration, after 0.25 s it is 0.5. The loop
                // exits once time reaches 0, before 1 is hit, so OnEndTransition supplies the
                // exact end values.
                var percentage = 1.0f - (time / pDuration);
                _verticalSpeed = Mathf.Lerp(pFrom._verticalSpeed, toSpeedY, percentage);
                _horizontalSpeed = Mathf.Lerp(pFrom._horizontalSpeed, toSpeedZ, percentage);
                _aim.localPosition = Vector3.Lerp(fromAimPosition, toAimPosition, percentage);
                _cameraPivot.transform.localPosition = Vector3.Lerp(fromCameraPosition, _cameraOffset, percentage);
                _camera.fieldOfView = Mathf.Lerp(fromFov, _fieldOfView, percentage);

                // When looking at the target, FixedUpdate overwrites the pivot rotation every
                // step, so it is blended only in the other case.
                if (!_lookAtTarget)
                {
                    cameraPivot.localRotation = Quaternion.Lerp(fromCameraRotation, toCameraRotation, percentage);
                }

                time -= Time.deltaTime;
                yield return new WaitForFixedUpdate();
            }
            // Speeds are finalised here rather than in OnEndTransition, which is why Disable
            // restores them itself when it interrupts a blend.
            _verticalSpeed = toSpeedY;
            _horizontalSpeed = toSpeedZ;

            OnEndTransition(instantTransition);
        }

        /// <summary>
        /// Applies the final aim position, pivot offset, pivot rotation (only when not looking at
        /// the target) and field of view. It is called after a blend, when there is no previous
        /// camera, and by Disable for an interrupted blend.
        /// </summary>
        protected virtual void OnEndTransition(bool instantTransition = false)
        {
            _aim.localPosition = _aimLocalPosition;
            _cameraPivot.transform.localPosition = _cameraOffset;
            if (!_lookAtTarget)
                _cameraPivot.localRotation = Quaternion.Euler(_localRotation);
            _camera.fieldOfView = _fieldOfView;

            if (instantTransition)
            {
                // An instant switch also places the root on the target and faces it along the
                // target's forward, skipping the gradual follow.
                transform.position = _target.position;
                transform.rotation = Quaternion.LookRotation(_target.forward, Vector3.up);
                if (_lookAtTarget)
                {
                    _cameraPivot.LookAt(_aim, _aim.up);
                }
            }

            // Set last, so TransitionDone reports true only after all end values are applied.
            _transitionDone = true;
        }

        protected virtual void UpdateX(float pDeltaTime)
        {
        }

        public virtual void Enable(EsCamera pPreviousCamera, bool instantTransition = false)
        {
            enabled = true;

            // The manager indexes its target dictionary directly, so this throws if no target is
            // registered for _cameraTarget.
            EsCameraManager.Instance.EnableTarget(_cameraTarget);

            if (_unParent)
            {
                // With _unParent the camera goes under the level's world parent; otherwise it goes
                // back under the parent saved in Awake.
                transform.SetParent(EsLevelManager.Instance.WorldParent);
            }
            else
            {
                transform.SetParent(_parent);
            }

            DoTransition(pPreviousCamera, instantTransition);

            // Set after the transition starts; for an instant switch, the end state has already
            // been applied by this point.
            _activeInstance = this;
        }

        /// <summary>
        /// Re-enables following and the camera target without reparenting or blending; the
        /// manager's parameterless EnableCamera uses this.
        /// </summary>
        public virtual void Enable()
        {
            enabled = true;

            EsCameraManager.Instance.EnableTarget(_cameraTarget);

            _activeInstance = this;
        }

        public virtual void Disable()
        {
            EsCameraManager.Instance.DisableTarget(_cameraTarget);

            // _transition stays set after a blend finishes, so the done flag decides whether end
            // values still need applying.
            if (_transition != null)
            {
                StopCoroutine(_transition);
                _transition = null;
                if (!_transitionDone)
                {
                    // The coroutine's own final speed assignment will not run, so the saved
                    // destination speeds are applied here.
                    _verticalSpeed = _targetVerticalSpeed;
                    _horizontalSpeed = _targetHorizontalSpeed;
                    OnEndTransition();
                }
            }

            enabled = false;
        }

        public virtual void Stop()
        { }
    }
}
