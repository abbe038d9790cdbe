/*
 * Decides once, on Start, which item appears at this object's position. A weighted roll on
 * _itemTypeOdds picks None, Weapon, SpecialWeapon or PowerUp, and a second weighted roll on the
 * matching odds array picks the exact type. Each non-None case spawns a highlight effect from the
 * FX manager at this transform, loads its shaders, and hands it with the chosen type to the weapon
 * or power-up spawner manager. The power-up roll is retried to skip MurderVan and the power-up
 * chosen last by any spawner, which is kept in the static prevPowerup.
 */
using UnityEngine;
using System;
using PrideLin;
using System.Collections.Generic;

namespace UndeadCityRun
{
   /// <summary>
   /// The values 0 to 3 match the indices of _itemTypeOdds, because Start casts the index returned
   /// by Pick straight to this enum.
   /// </summary>
   public enum E_ItemType
   {
      None = 0, Weapon, SpecialWeapon, PowerUp
   }

   public class UdItemSpawner : MonoBehaviour, KoINestedComponent
   {
      /// <summary>
      /// Each element is a weight for the enum value at the same index, from 0 to 100. The weights
      /// need not add up to 100.
      /// </summary>
      [SerializeField, Range(0, 100), HideInInspector]
      private int[] _itemTypeOdds;
      [SerializeField, Range(0, 100), HideInInspector]
      private int[] _weaponsOdds;
      [SerializeField, Range(0, 100), HideInInspector]
      private int[] _specialWeaponsOdds;
      [SerializeField, Range(0, 100), HideInInspector]
      private int[] _powerUpsOdds;

      private static KoPlaylistedRandomEnum<E_PowerUpType> _randomPowerUp = new KoPlaylistedRandomEnum<E_PowerUpType>();
      /// <summary>
      /// Static, so it is shared by every spawner. -1 means no power-up has been chosen yet.
      /// </summary>
      private static int prevPowerup = -1;
      private void Start()
      {
         // Integer division shrinks the None weight in place, so the other item types become more
         // likely. For example, a None weight of 45 divided by 2 becomes 22.
         _itemTypeOdds[0] = _itemTypeOdds[0] / Convert.ToInt32(KoSingletonComponent<UdRunBonusManager>.Instance.GetBonusValueIfActive("extra_powerups"));

         int value = Pick(_itemTypeOdds);
         E_ItemType itemType = (E_ItemType)value;

         switch ((E_ItemType)value)
         {
            case E_ItemType.None:
               return;
            case E_ItemType.Weapon:

               value = Pick(_weaponsOdds);
               E_WeaponType weaponType = (E_WeaponType)value;
                    KoPooledObject weaponHandedHighlight = null;
                    
                        weaponHandedHighlight = KoSingletonComponent<UdFxManager>.Instance.OneHandedHighlight.Spawn<KoPooledObject>(transform, true);

                    

               ApplySettings(weaponHandedHighlight);

               // The weapon is identified by its enum name as a string.
               KoSingleton<UdWeaponSpawnerManager>.Instance.Spawn(weaponType.ToString(), transform, weaponHandedHighlight);
               
               break;
            case E_ItemType.SpecialWeapon:
                KoPooledObject specialWeaponHandedHighlight = null;

                // Unlike the Weapon case, the highlight here is spawned and prepared before the
                // special weapon is rolled. The result is the same either way.
                specialWeaponHandedHighlight = KoSingletonComponent<UdFxManager>.Instance.SpecialHandedHighlight.Spawn<KoPooledObject>(transform, true);
                ApplySettings(specialWeaponHandedHighlight);
                value = Pick(_specialWeaponsOdds);
               E_SpecialWeaponType specialWeaponType = (E_SpecialWeaponType)value;
               KoSingleton<UdWeaponSpawnerManager>.Instance.Spawn(specialWeaponType.ToString(), transform, specialWeaponHandedHighlight);
               break;
            case E_ItemType.PowerUp:
                KoPooledObject powerupHandedHighlight = null;

                powerupHandedHighlight = KoSingletonComponent<UdFxManager>.Instance.PowerUpHandedHighlight.Spawn<KoPooledObject>(transform, true);
                ApplySettings(powerupHandedHighlight);
                E_PowerUpType powerUpType = E_PowerUpType.MurderVan;
               var i = 0;
               // Rolls up to 100 times until the pick is neither MurderVan nor the previous
               // power-up. If all 100 rolls fail, the last pick stands.
               do
               {
                  powerUpType = (E_PowerUpType)Pick(_powerUpsOdds);
                  i++;

                  if (powerUpType != E_PowerUpType.MurderVan && prevPowerup != (int)powerUpType)
                     break;
               }
               while (i < 100);
               
               // This is stored even when the final pick is MurderVan.
               prevPowerup = (int)powerUpType;

               // A MurderVan result spawns no power-up.
               if (powerUpType != E_PowerUpType.MurderVan)
                  KoSingleton<UdPowerUpSpawnerManager>.Instance.Spawn(powerUpType, transform, powerupHandedHighlight);              
               break;
         }

      }

        /// <summary>
        /// Loads the shaders for the pooled object's GameObject before it is passed on to a spawner
        /// manager.
        /// </summary>
        void ApplySettings(KoPooledObject pPooledObject)
        {
            KoAssetBundleLoader.LoadShaders(pPooledObject.gameObject);
        }
        
    /// <summary>
    /// Adds each index to a list as many times as its weight, then picks a uniformly random list
    /// entry. For example, odds {50, 30, 20} build 100 entries, so index 0 is returned with a
    /// chance of 50/100.
    /// </summary>
    int Pick(int[] pOdds)
    {
        List<int> winningNumber = new List<int>();

        for (int i = 0; i < pOdds.Length; i++)
        {
            for (int j = 0; j < pOdds[i]; j++)
            {
                winningNumber.Add(i);
            }
        }

        int rnd = UnityEngine.Random.Range(0, winningNumber.Count);
        return winningNumber[rnd];
    }
      #region KoINestedComponent Members

      /// <summary>
      /// Each odds array is copied into a new array, so Start's in-place change to _itemTypeOdds[0]
      /// on a copy leaves the original's array untouched.
      /// </summary>
      public void CopyValues(KoINestedComponent pOriginal)
      {
         UdItemSpawner original = pOriginal as UdItemSpawner;

         _itemTypeOdds = new int[original._itemTypeOdds.Length];
         original._itemTypeOdds.CopyTo(_itemTypeOdds, 0);

         _weaponsOdds = new int[original._weaponsOdds.Length];
         original._weaponsOdds.CopyTo(_weaponsOdds, 0);

         _specialWeaponsOdds = new int[original._specialWeaponsOdds.Length];
         original._specialWeaponsOdds.CopyTo(_specialWeaponsOdds, 0);

         _powerUpsOdds = new int[original._powerUpsOdds.Length];
         original._powerUpsOdds.CopyTo(_powerUpsOdds, 0);
      }

      #endregion
   }
}
