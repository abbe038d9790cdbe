/*
 * Tier spawner whose weapon name and type both come from one serialized E_WeaponType value, with
 * each sub-spawner entered three times in the tier draw.
 */
using UnityEngine;

namespace UndeadCityRun
{
	public class UdWeaponTierSpawner : UdWeaponTierSpawnerBase
	{
		#region Attributes

		[SerializeField]
		private E_WeaponType _weaponType;

		#endregion
		#region Properties

		protected override int NbInTiers { get { return 3; } }
		public override string WeaponName { get { return _weaponType.ToString(); } }
		public override int WeaponType { get { return (int)_weaponType; } }

		#endregion
	}
}
