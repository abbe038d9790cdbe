/*
 * Tier spawner for special weapons. It takes its weapon type from a serialized enum and spawns one
 * weapon per tier.
 */
using UnityEngine;
using EndlessEngine;
using PrideLin;
using Quavarel.Managers;

namespace UndeadCityRun
{
	public class UdSpecialWeaponTierSpawner : UdWeaponTierSpawnerBase
	{
		protected override int NbInTiers { get { return 1; } }
		
		/// <summary>
		/// The name is the enum's name and the type is its integer value.
		/// </summary>
		public override string WeaponName{ get { return _weaponType.ToString(); }}
		public override int WeaponType{ get { return (int)_weaponType; }}
		[SerializeField]
		private E_SpecialWeaponType _weaponType;
		
	}
}
