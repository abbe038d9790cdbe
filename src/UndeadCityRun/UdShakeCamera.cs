/*
 * Shakes its object's local position. Start registers it with the HUD manager and disables it, and
 * BeginShake stores the parameters and enables it. FixedUpdate then jitters x and y around the
 * saved position once per frequency interval until the duration runs out, restores the position
 * and disables itself.
 */
namespace UndeadCityRun
{
	using UnityEngine;
	using PrideLin;

	public class UdShakeCamera : MonoBehaviour 
	{
		private float					_duration;
		private float					_frequency;
		private float					_radius;

		private float					_time;
		private float					_frequencyTime;

		private Vector3					_originalLocalPosition = Vector3.zero;
	
		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start()
		{
			KoSingletonComponent<UdHudManager>.Instance.ShakeCamera = this;

			enabled = false;
		}

		/// <summary>
		/// Begins the shake.
		/// </summary>
		/// <param name="pDuration">Duration.</param>
		/// <param name="pFrequency">Frequency.</param>
		/// <param name="pRadius">Radius.</param>
		public void BeginShake(float pDuration, float pFrequency, float pRadius)
		{
			// The rest position is saved only when no shake is running, so restarting mid-shake
			// does not make a jittered position the new rest point.
			if(!enabled)
			{
				_originalLocalPosition = transform.localPosition;
			}

			enabled = true;

			_duration = pDuration;
			_frequency = pFrequency;
			_radius = pRadius;

			_time = _duration;
			// A value of zero makes the first FixedUpdate move the object at once.
			_frequencyTime = 0;
		}

		/// <summary>
		/// Update this instance.
		/// </summary>
		private void FixedUpdate()
		{
			float delta = Time.deltaTime;

			if (_time > 0)
			{
				_time -= delta;

				_frequencyTime-= Time.deltaTime;

				if(_frequencyTime > 0)
				{
					return;
				}

					_frequencyTime = _frequency;

				// The offset is uniform in the range from minus radius to plus radius on each
				// axis, and z keeps its current value.
				float posX = Random.Range(-_radius, _radius) + _originalLocalPosition.x;
				float posY = Random.Range(-_radius, _radius) + _originalLocalPosition.y;

				transform.localPosition = new Vector3(posX, posY, transform.localPosition.z);

			}else
			{
				OnEndShake();
			}
		}

		/// <summary>
		/// Ends the sake.
		/// </summary>
		public void EndSake()
		{
			OnEndShake();
		}

		/// <summary>
		/// Raises the end shake event.
		/// </summary>
		private void OnEndShake()
		{
			transform.localPosition = _originalLocalPosition;

			enabled = false;
		}
	}
}
