/*
 * Concrete weapon spawner. For a spawned weapon, it looks up settings by weapon type and tier key,
 * initializes the weapon with them and strips the clone suffix from its name. It then applies the
 * tier stored for that name, or BRONZE when none is listed.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
	public class UdWeaponSpawner : UdWeaponSpawnerBase
	{
		#region Methods

		protected override void ApplySettings( Transform pTransform, int pWeaponType, string pTier, KoPooledObject pFxs, string pWeaponName )
		{
			var weapon = pTransform.GetComponent<UdWeapon>();
			var weaponSettings = KoSingletonPrefab<UdGameManager>.Instance.Settings.WeaponSettings[pWeaponType][pTier];
			// Init runs before ApplyTier, because ApplyTier overwrites the hit total that Init
			// sets.
			weapon.Init( weaponSettings, pFxs, pWeaponType );

			string weaponName = weapon.name;
			// Case-insensitive check; the last seven characters are dropped, so "Axe(Clone)"
			// becomes "Axe", the key for the tier lookup.
			if (weaponName.ToLower().Contains("(clone)"))
			{
				weaponName = weaponName.Substring(0, weaponName.Length - 7);
			}
			
			weapon.name = weaponName;
			
			if (KoSingletonPrefab<UdGameManager>.Instance.Settings.WeaponTierSettings.ContainsKey(weaponName))
			{
				UdWeaponTierSettings tiersSettings = KoSingletonPrefab<UdGameManager>.Instance.Settings.WeaponTierSettings[weaponName];
				weapon.ApplyTier( tiersSettings.Tier );
			}
			else
			{
                weapon.ApplyTier( E_MeleeWeaponTier.BRONZE );
			}
		}

		#endregion
	}
}
