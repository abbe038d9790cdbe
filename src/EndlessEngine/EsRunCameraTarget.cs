/*
 * Camera target that moves through its base class's Move while holding its own height steady
 * during jumps and narrowing lane changes near track edges. Move tracks the target's height only
 * while the player is grounded, easing toward it, and clamps the result at _groundMax. ChangeLane
 * and EndChangeLane adjust by _borderOffset when a lane has no neighbour on one side. In Awake it
 * moves under the world parent and then registers as the Run target.
 */
namespace EndlessEngine
{
    using PrideLin;
    using UnityEngine;

    /// <summary>
    /// This class allows the camera to follow the position and rotation of its target, along its vertical axis
    /// </summary>
    public class EsRunCameraTarget : EsSplineMoverFollower, EsICameraTarget
    {
        [SerializeField]
        private Transform _target;
        [SerializeField]
        private float _borderOffset;
        /// <summary>
        /// Lowest allowed height, compared against local height plus the world parent's height.
        /// </summary>
        [SerializeField]
        private float _groundMax = -20.0f;

        /// <summary>
        /// Smoothed height the target holds; a value of 0 doubles as unset.
        /// </summary>
        private float lastPlayerPosY;


        private void OnDestroy()
        {
            EsCameraManager.Instance.UnregisterCameraTarget(E_CameraTargetType.Run);
        }

        protected override void Awake()
        {
            base.Awake();
            transform.SetParent(EsLevelManager.Instance.WorldParent);
            EsCameraManager.Instance.RegisterCameraTarget(E_CameraTargetType.Run, this);
        }

        public override void Move(Vector3 newPosition, Quaternion newRotation, float pFreeLaneOffset)
        {
            if (EsLevelManager.Instance.PlayerPhysic.State.IsGrounded)
            {
                // A stored value of exactly 0 counts as unset and snaps to the target's height, so
                // at height 0 it snaps on every grounded call.
                if (lastPlayerPosY == 0)
                {
                    lastPlayerPosY = _target.position.y;
                }
                else if (lastPlayerPosY != _target.position.y)
                {
                    // Eases by 2 * deltaTime of the gap: with a 0.02 s step, that is 4% per call.
                    lastPlayerPosY = Mathf.Lerp(lastPlayerPosY, _target.position.y, Time.deltaTime * 2);
                }
            }
            else
            {
                // While airborne the stored height is kept, so jumps do not move this target
                // vertically.
                newPosition.y = lastPlayerPosY;
            }

            base.Move(newPosition, newRotation, pFreeLaneOffset);

            transform.SetPositionY(lastPlayerPosY);

            // The clamp does not update lastPlayerPosY, so the stored height can stay below the
            // limit.
            if (transform.localPosition.y + EsLevelManager.Instance.WorldParent.position.y < _groundMax)
            {
                transform.SetPositionY(_groundMax);

            }

        }

        public override void ChangeLane(float pPercentage, float pWidth, float pSign, EsSpline pCurrentSpline, EsSpline pTargetSpline)
        {
            // we test if there is lane to left or right to reduce the wide
            if (pTargetSpline.LeftSpline == null || pTargetSpline.RightSpline == null)
            {
                // Each edge lane involved narrows the move once. With width 3 and offset 0.5,
                // moving from a middle lane to an edge lane gives 2.5, and moving between two edge
                // lanes gives 2.
                pWidth -= _borderOffset;
            }

            if (pCurrentSpline.LeftSpline == null || pCurrentSpline.RightSpline == null)
            {
                pWidth -= _borderOffset;
            }

            base.ChangeLane(pPercentage, pWidth, pSign, pCurrentSpline, pTargetSpline);
        }

        public override void EndChangeLane(EsSpline pNewSpline)
        {
            base.EndChangeLane(pNewSpline);

            // Shifts the base class's lane offset inward on the new edge lane; a lane with no
            // neighbour on either side takes only the left-edge branch.
            if (pNewSpline.LeftSpline == null)
            {
                _changeLaneOffset += _borderOffset;
            }
            else if (pNewSpline.RightSpline == null)
            {
                _changeLaneOffset -= _borderOffset;
            }
        }

        /// <summary>
        /// Left empty, so the manager's enable and disable calls have no effect on this target.
        /// </summary>
        public void Enable()
        {
        }

        public void Disable()
        {
        }
    }
}
