// Power-ups (J21): picked through the pickup trigger, timed by UdPowerUpManager with character and run bonuses.
using EndlessEngine;
using UndeadCityRun;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class PowerUpTests : GameTest
    {
        [Fact]
        public void DoubleKillPickupLastsBaseDurationPlusCharacterBonus()
        {
            CombatRig.Build();
            CombatRig.Game.currentCharacterSettings.BonusType = UdCharacterSettings.CharacterBonusType.DOUBLE_KILL_DURATION;
            CombatRig.Game.currentCharacterSettings.BonusAmount = 5;

            CombatRig.PickUp<UdDoubleKill>();
            Assert.Equal(1, CombatRig.Score.Bonus);

            Engine.RunSeconds(14f);
            Assert.Equal(1, CombatRig.Score.Bonus);
            Engine.RunSeconds(2f);
            Assert.Equal(0, CombatRig.Score.Bonus);
        }

        [Fact]
        public void SecondPickupOfSameTypeRestartsTheTimer()
        {
            CombatRig.Build();
            CombatRig.PickUp<UdDoubleKill>();
            Engine.RunSeconds(8f);

            CombatRig.PickUp<UdDoubleKill>();
            Engine.RunSeconds(8f);
            Assert.Equal(1, CombatRig.Score.Bonus);
            Engine.RunSeconds(3f);
            Assert.Equal(0, CombatRig.Score.Bonus);
        }
        // A shield in hand kills even an armoured zombie outright (ResolveCombat's power-up branch).
        [Fact]
        public void ShieldKillsArmouredZombieOutright()
        {
            CombatRig.Build();
            CombatRig.Gun(1);
            CombatRig.PickUp<UdShield>();
            Assert.True(CombatRig.Player.HasShield);
            UdZombie zombie = CombatRig.Zombie(E_ZombieType.Armor, 4);

            CombatRig.Game.ResolveCombat(zombie, true, false);

            Assert.IsType<UdDeadState>(zombie.State);
            Assert.Equal(E_GameState.Run, CombatRig.Game.currentGameState);
        }
    }
}
