/*
 * Checkpoint store item for the special weapon: buying drops whatever the character carries,
 * spawns roller blades at the character with the weapon object hidden, logs the spend and resumes
 * the checkpoint.
 */
using UnityEngine;

namespace UndeadCityRun
{
    using PrideLin;

    public class UdStoreSpecialWeapon : UdItemToBuyBase
    {
        protected override void BuyItem()
        {
            base.BuyItem();

            UdPlayerCharacter character = KoSingletonPrefab<UdGameManager>.Instance.Character;

            // drop old weapons
            character.DropGun(false);
            character.DropWeapon(false, false);
            character.DropWeaponPowerUp(true, false);

            // The type is fixed, and the spawner is asked for it by its enum name.
            E_SpecialWeaponType type = E_SpecialWeaponType.RollerBlades;

            // spawn it
            UdWeapon weapon =
                KoSingleton<UdWeaponSpawnerManager>.Instance.Spawn(type.ToString(),
                                                                   KoSingletonComponent<EndlessEngine.EsLevelManager>.Instance.WorldParent,
                                                                   null);

            weapon.transform.position = character.transform.position;

            weapon.WeaponGO.SetActive(false);

            // The logged spend is negative and uses the price set by the last RefreshUI.
            KoEvents.DispatchEvent("In_Game_Economy", "Pusher Purchase", type.ToString(), -1 * _price, 0, "Checkpoint Menu");

            character.EnterCheckpoint();
        }

        protected override int GetPrice()
        {
            // Priced from the gameplay settings' wheels price.
            return KoSingletonPrefab<UdGameManager>.Instance.Settings.GameplaySettings.WheelsPrice;
        }
    }
}
