/*
 * A camera target that moves along splines through its base class and is registered with the
 * camera manager as the free-offset target for its lifetime. It takes its height from _target,
 * with a lower limit at _groundMax. It shifts sideways by the scaled lane offset and narrows lane
 * changes by _borderOffset at edge splines.
 */
namespace UndeadCityRun
{
	using UnityEngine;
	using EndlessEngine;
	using PrideLin;

	public class UdVanCameraTarget : EsSplineMoverFollower , EsICameraTarget
	{
		[SerializeField]
		private Transform		_target;
		[SerializeField]
		private float			_borderOffset;
		[SerializeField]
		private float			_groundMax = -20;

		[SerializeField]
		private float			_offsetScalar = 0.5f;

		private void OnDestroy()
		{
			KoSingleton<EsCameraManager>.Instance.UnregisterCameraTarget(E_CameraTargetType.FreeOffset);
		}

		protected override void Awake()
		{
			base.Awake();

			transform.SetParent(KoSingletonComponent<EsLevelManager>.Instance.WorldParent);

			KoSingleton<EsCameraManager>.Instance.RegisterCameraTarget(E_CameraTargetType.FreeOffset, this);

		}

		public override void Move(Vector3 newPosition, Quaternion newRotation, float pFreeLaneOffset)
		{
			base.Move(newPosition, newRotation, pFreeLaneOffset);

			transform.SetPositionY(_target.position.y);

			// The local height plus the world parent's height is compared to the limit. For
			// example, a local height of -25 under a parent at 0 is below -20, so SetPositionY is
			// called with -20.
			if(transform.localPosition.y + KoSingletonComponent<EsLevelManager>.Instance.WorldParent.position.y < _groundMax)
			{
				transform.SetPositionY(_groundMax);
			}
		}

		public override void UpdateOffset(float offset)
		{
			base.UpdateOffset(offset);

			// For example, an offset of 4 with the default scalar 0.5 places this object at
			// _target.position plus 2 along x.
			transform.position = _target.position - (Vector3.right * (-offset * _offsetScalar));
		}

		public override void ChangeLane(float pPercentage, float pWidth, float pSign, EsSpline pCurrentSpline, EsSpline pTargetSpline)
		{
			// Each of the two splines that lacks a neighbour on one side narrows the move by
			// _borderOffset. A move between two edge splines is therefore narrowed twice.
			if (pTargetSpline.LeftSpline == null || pTargetSpline.RightSpline == null)
			{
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

			// On a spline with no left neighbour the settled offset gains _borderOffset, and on
			// one with no right neighbour it loses _borderOffset. A spline with neither neighbour
			// takes only the left-side case.
			if (pNewSpline.LeftSpline == null)
			{
				_changeLaneOffset += _borderOffset;
			}
			
			else if (pNewSpline.RightSpline == null)
			{
				_changeLaneOffset -= _borderOffset;
			}
		}

		public void Enable()
		{

		}

		public void Disable()
		{
			
		}
	}
}
