/*
 * Double-kill power-up. Begin moves the pickup under the level's world parent and tells the score
 * manager to start double kills. End tells it to stop, then runs the shared power-up cleanup. The
 * duration is computed the same way as the other timed power-ups and handed to the power-up
 * manager.
 */
using UnityEngine;
using PrideLin;
using EndlessEngine;
using UndeadCityRun;

namespace UndeadCityRun
{
    public class UdDoubleKill : UdPowerUp
    {
        public override E_PowerUpType PowerUpType { get { return E_PowerUpType.DoubleKill; } }

        public override void Begin()
        {
            transform.SetParent(KoSingletonComponent<EsLevelManager>.Instance.WorldParent);
            KoSingletonComponent<UdScoreManager>.Instance.BeginDoubleKill();
        }

        public override void End()
        {
            KoSingletonComponent<UdScoreManager>.Instance.EndDoubleKill();
            // The score manager is told first, because the inherited End returns this pickup to
            // its pool.
            base.End();
        }

        protected override void ActivatePowerUp()
        {
            float baseDuration = KoSingletonComponent<UdPowerUpManager>.Instance.GetBaseDuration(PowerUpType) + KoSingletonComponent<UdPowerUpManager>.Instance.GetUpgradeDuration(PowerUpType);
            float bonusDuration = 0f;
            if (KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusType == UdCharacterSettings.CharacterBonusType.DOUBLE_KILL_DURATION)
            {
                bonusDuration += KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusAmount;
            }
     
            // Example: base 8 + upgrade 2 + character bonus 0 = 10, and a run-bonus factor of 2
            // gives 20.
            KoSingletonComponent<UdPowerUpManager>.Instance.ActivatePowerUp(PowerUpType, this, (baseDuration  + bonusDuration)*KoSingletonComponent<UdRunBonusManager>.Instance.GetBonusValueIfActive("double_kill_duration"));
        }
    }
}
