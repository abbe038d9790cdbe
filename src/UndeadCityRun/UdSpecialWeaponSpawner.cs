/*
 * Configures a freshly spawned special weapon. It looks up its settings by weapon type and tier in
 * the game settings and hands them, with the pooled effects, to the weapon's Init.
 */
using Quavarel.Managers;
using PrideLin;
using UnityEngine;

namespace UndeadCityRun
{
	public class UdSpecialWeaponSpawner : UdWeaponSpawnerBase
	{
		protected override void ApplySettings(Transform pTransform, int pWeaponType, string pTier, KoPooledObject pFxs, string pWeaponName)
		{
			var vWeaponBehaviour = pTransform.GetComponent<UdSpecialWeapon>();
			// Both the weapon type and the tier key must exist in SpecialWeaponSettings, or the
			// indexers will fail.
			var vWeaponSettings = KoSingletonPrefab<UdGameManager>.Instance.Settings.SpecialWeaponSettings[pWeaponType][pTier];

			vWeaponBehaviour.Init(vWeaponSettings, pFxs, pWeaponType);
		}
	}
}
