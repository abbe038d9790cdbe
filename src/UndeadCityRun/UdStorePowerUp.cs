/*
 * Checkpoint store item that buys a power-up: its price depends on whether the type is special,
 * and buying spawns the power-up at the character, hides part of it, logs the spend and resumes
 * the checkpoint.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UndeadCityRun
{
    using PrideLin;

    public class UdStorePowerUp : UdItemToBuyBase
    {
        [SerializeField]
        private E_PowerUpType _powerUpType;

        /// <summary>
        /// IncreasedGold and Shield count as special and use the special price.
        /// </summary>
        public bool IsSpecial
        {
            get
            {
                return _powerUpType == E_PowerUpType.IncreasedGold ||
                       _powerUpType == E_PowerUpType.Shield;
            }
        }

        protected override void BuyItem()
        {
            base.BuyItem();

            UdPowerUp powerUp = KoSingleton<UdPowerUpSpawnerManager>.Instance.Spawn(_powerUpType,
                                                                                    KoSingletonComponent<EndlessEngine.EsLevelManager>.Instance.WorldParent, null);

            UdPlayerCharacter character = KoSingletonPrefab<UdGameManager>.Instance.Character;

            powerUp.transform.position = character.transform.position;

            // A special power-up is cast to UdWeaponPowerUp to hide its PowerUpGO; a spawn of
            // another type would throw InvalidCastException here.
            if (IsSpecial)
            {
                ((UdWeaponPowerUp)powerUp).PowerUpGO.SetActive(false);
            }
            else
            {
                powerUp.PickUpObject.SetActive(false);
            }

            // The logged spend is negative and uses the price set by the last RefreshUI.
            KoEvents.DispatchEvent("In_Game_Economy", "Powerup Purchase", _powerUpType.ToString(), -1 * _price, 0, "Checkpoint Menu");

            KoSingletonPrefab<UdGameManager>.Instance.Character.EnterCheckpoint();
        }

        protected override int GetPrice()
        {
            return IsSpecial ? KoSingletonPrefab<UdGameManager>.Instance.Settings.GameplaySettings.SpecialPowerUpPrice :
                               KoSingletonPrefab<UdGameManager>.Instance.Settings.GameplaySettings.PowerUpPrice;
        }
    }
}
