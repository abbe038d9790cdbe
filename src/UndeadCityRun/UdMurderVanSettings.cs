/*
 * Groups the murder van's steering tuning (a response curve, start and end thresholds, low and
 * high steering speeds), its speed increase and its list of parts. All of it is serialized inside
 * UdSettings and exposed through unchecked get/set properties.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
	[Serializable]
	public class UdMurderVanSettings
	{
		/// <summary>
		/// Starts as a curve with no keys; its keys come from the asset's data.
		/// </summary>
		[SerializeField]
		private AnimationCurve			_murderVanSteeringCurve		= new AnimationCurve();
		/// <summary>
		/// The defaults keep the start threshold (0.1) below the end threshold (0.5) and the low
		/// speed (1.5) below the high one (5.0). The setters do not enforce either order.
		/// </summary>
		[SerializeField]
		private float					_murderVanSteeringThresholdStart = 0.1f;
		[SerializeField]
		private float					_murderVanSteeringSpeedLow	= 1.5f;
		[SerializeField]
		private float					_murderVanSteeringSpeedHigh = 5.0f;
		[SerializeField]
		private float					_murderVanSteeringThresholdEnd	= 0.5f;
		[SerializeField]
		private float					_murderVanSpeedIncrease		= 1f;
		
		[SerializeField]
		private List<UdMurderVanPart>	_murderVanParts				= new List<UdMurderVanPart>();

		public AnimationCurve MurderVanSteeringCurve
		{
			get { return _murderVanSteeringCurve; }
			set { _murderVanSteeringCurve = value; }
		}

		public float MurderVanSteeringThresholdStart
		{
			get { return _murderVanSteeringThresholdStart; }
			set { _murderVanSteeringThresholdStart = value; }
		}

		public float MurderVanSteeringSpeedLow
		{
			get { return _murderVanSteeringSpeedLow; }
			set { _murderVanSteeringSpeedLow = value; }
		}

		public float MurderVanSteeringSpeedHigh
		{
			get { return _murderVanSteeringSpeedHigh; }
			set { _murderVanSteeringSpeedHigh = value; }
		}

		public float MurderVanSteeringThresholdEnd
		{
			get { return _murderVanSteeringThresholdEnd; }
			set { _murderVanSteeringThresholdEnd = value; }
		}

		public float MurderVanSpeedIncrease
		{
			get { return _murderVanSpeedIncrease; }
			set { _murderVanSpeedIncrease = value; }
		}
		
		public List<UdMurderVanPart> MurderVanParts
		{
			get { return _murderVanParts; }
			set { _murderVanParts = value; }
		}
	}
}
