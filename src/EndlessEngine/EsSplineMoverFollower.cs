/*
 * Mirrors an EsSplineMover's motion on another object. The follower adds itself to the mover's
 * Followers list in Awake and is then driven by the mover's calls. During a lane change it keeps
 * its own sideways offset, fed by the mover's curve progress and a starting distance, and clears
 * it when the change ends or a snap resets it.
 */
using PrideLin;
using System.Collections;
using UnityEngine;

namespace EndlessEngine
{
    public class EsSplineMoverFollower : MonoBehaviour
    {
        [SerializeField]
        protected AnimationCurve _changingLaneCurve;

        [SerializeField]
        protected EsSplineMover _splineMover;

        protected float _changeLaneOffset = 0.0f;

        protected float _offset = 0.0f;

        /// <summary>
        /// _splineMover must already be assigned, since it is used without a check.
        /// </summary>
        protected virtual void Awake()
        {
             _splineMover.Followers.Add(this);
        }

        protected virtual void Start()
        {

        }

        public virtual void Move(Vector3 newPosition, Quaternion newRotation, float pFreeLaneOffset)
        {
            if (!this.enabled) return;

            transform.position = newPosition + transform.right * (_changeLaneOffset + pFreeLaneOffset);
            transform.rotation = newRotation;
        }

        public virtual void ChangeLane(float pPercentage, float pWidth, float pSign, EsSpline pCurrentSpline, EsSpline pTargetSpline)
        {
            if (!this.enabled) return;

            // For example, curve value 0.5, width 3 and a starting distance of 1 give an offset of
            // 2.5 times the sign.
            _changeLaneOffset = (_changingLaneCurve.Evaluate(pPercentage) * pWidth + _offset) * pSign;

        }

        public virtual void BeginChangeLane(Vector3 pCurrentPosition)
        {
            if (!this.enabled) return;

			// Only the horizontal distance to the mover counts, which keeps a trailing follower's
			// gap during the change.
			Vector3 toCurrent = transform.position - pCurrentPosition; 
			toCurrent.y = 0.0f;
			_offset = toCurrent.magnitude;
        }

		public virtual void UpdateOffset(float offset)
		{
            
		}

        public virtual void EndChangeLane(EsSpline pNewSpline)
        {
            if (!this.enabled) return;

			_offset = 0.0f;
			_changeLaneOffset = 0.0f;
        }
        
        /// <summary>
        /// Eases the lane offset to 0 one frame at a time; a zero duration skips the loop and sets
        /// it to 0 at once.
        /// </summary>
        public IEnumerator ResetChangeLaneOffset(float pDuration)
        {
			float time = pDuration;
			float originalValue = _changeLaneOffset;
			while (time > 0.0f) 
			{
                _changeLaneOffset = Mathf.Lerp(originalValue, 0.0f, 1 - time / pDuration);
				time -= Time.deltaTime;
				yield return null;
			}

			_changeLaneOffset = 0.0f;
        }
    }
}
