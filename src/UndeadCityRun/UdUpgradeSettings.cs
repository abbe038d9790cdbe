/*
 * Holds the price of one upgrade step, defaulting to 0, with no validation.
 */
using System;
using UnityEngine;

namespace UndeadCityRun
{
	[Serializable]
	public class UdUpgradeSettings
	{
		[SerializeField]
		private int		_price		= 0;

		public int Price
		{
			get { return _price; }
			set { _price = value; }
		}
	}
}
