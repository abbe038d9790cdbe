/*
 * Boombox power-up. On pickup it adds the base, upgrade and character-bonus durations, scales the
 * sum by a run-bonus factor and registers itself with the power-up manager. Activate and
 * Deactivate switch the level audio between the boombox track and the main game track, and show or
 * hide the character's boombox object.
 */
using UnityEngine;
using PrideLin;
using EndlessEngine;
using UndeadCityRun;

namespace UndeadCityRun
{
    public class UdBoombox : UdWeaponPowerUp
    {
		public override E_PowerUpType PowerUpType { get { return E_PowerUpType.Boombox; } }

		public override void Activate()
		{
			KoEvents.DispatchEvent("LOAD_LEVEL_AUDIO", "BoomBox");
			KoSingletonPrefab<UdGameManager>.Instance.Character.Boombox.gameObject.SetActive(true);
		}

		public override void Deactivate()
		{
			KoEvents.DispatchEvent("LOAD_LEVEL_AUDIO", "MainGame");
			KoSingletonPrefab<UdGameManager>.Instance.Character.Boombox.gameObject.SetActive(false);
		}

		protected override void ActivatePowerUp()
		{
			float baseDuration = KoSingletonComponent<UdPowerUpManager>.Instance.GetBaseDuration(PowerUpType) + KoSingletonComponent<UdPowerUpManager>.Instance.GetUpgradeDuration(PowerUpType);
			float bonusDuration = 0f;
			if (KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusType == UdCharacterSettings.CharacterBonusType.BOOMBOX_DURATION)
			{
				bonusDuration += KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusAmount;
			}

			// The character bonus is added before the run-bonus factor is applied, so the factor
			// scales it too. Example: base 10 + upgrade 2 + bonus 3 = 15, and a factor of 1.5
			// gives 22.5.
			KoSingletonComponent<UdPowerUpManager>.Instance.ActivatePowerUp(PowerUpType, this, (baseDuration + bonusDuration) * KoSingletonComponent<UdRunBonusManager>.Instance.GetBonusValueIfActive("boombox_duration"));
		}
    }
}
