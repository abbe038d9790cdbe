/*
 * Checkpoint store item for a melee weapon: buying picks one- or two-handed at random, drops the
 * current weapons, spawns the pick at the character with its weapon object hidden, logs the spend
 * and resumes the checkpoint.
 */
using System;
using UnityEngine;

namespace UndeadCityRun
{
    using PrideLin;

    public class UdStoreWeapon : UdItemToBuyBase
    {
        protected override void BuyItem()
        {

            E_WeaponType type;
            // The integer upper bound is exclusive, so model is 0 or 1 with even odds.
            int model = UnityEngine.Random.Range(0,2);

            if(model == 0)
            {
                type = E_WeaponType.OneHanded;
            }
            else
            {
                type = E_WeaponType.TwoHanded;
            }

            base.BuyItem();

            UdPlayerCharacter character = KoSingletonPrefab<UdGameManager>.Instance.Character;

            // drop old weapons
            character.DropGun(false);
            character.DropWeapon(false, false);
            character.DropWeaponPowerUp(true, false);

            // spawn it
            UdWeapon weapon =
                KoSingleton<UdWeaponSpawnerManager>.Instance.Spawn(type.ToString(),
                                                                   KoSingletonComponent<EndlessEngine.EsLevelManager>.Instance.WorldParent,
                                                                   null);

            weapon.transform.position = character.transform.position;

            weapon.WeaponGO.SetActive(false);

            // Records the drawn type and the negative price set by the last RefreshUI.
            KoEvents.DispatchEvent("In_Game_Economy", "Weapon Purchase", type.ToString(), -1 * _price, 0, "Checkpoint Menu");

            character.EnterCheckpoint();
        }

        protected override int GetPrice()
        {
            // Both weapon types share one price.
            return KoSingletonPrefab<UdGameManager>.Instance.Settings.GameplaySettings.HandedWeaponPrice;
        }
    }
}
