// Power-ups: picked through the pickup trigger, timed by UdPowerUpManager with character and run bonuses.
using System;
using System.Linq;
using EndlessEngine;
using Host.Scenes;
using PrideLin;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class PowerUpTests : GameTest
    {
        [Fact]
        public void DoubleKillPickupLastsBaseDurationPlusCharacterBonus()
        {
            // Only one DoubleKill power-up is laid. The character bonus below is set after Build
            // and before the pickup.
            CombatRig.Build(null, null, CombatRig.Lays(E_ItemType.PowerUp, (int)E_PowerUpType.DoubleKill));
            CombatRig.Game.currentCharacterSettings.BonusType = UdCharacterSettings.CharacterBonusType.DOUBLE_KILL_DURATION;
            CombatRig.Game.currentCharacterSettings.BonusAmount = 5;
            // The expected duration is the base plus the bonus amount. With a base of 10, for
            // example, it is 15.
            float duration = UdPowerUpManager.Instance.GetBaseDuration(E_PowerUpType.DoubleKill) + 5;

            CombatRig.PowerUp(E_PowerUpType.DoubleKill);
            // A Bonus of 1 means the double kill is active.
            Assert.Equal(1, CombatRig.Score.Bonus);
            // The HUD shows its timer bar while it lasts.
            GameObject timer = ((Component)SceneKit.Get(UdHudManager.Instance, "_powerUpDoubleKill")).gameObject;
            Assert.True(timer.activeSelf);

            // The checks fall one second either side of the end. With 15 s, the bonus is still on
            // at 14 s and off at 16 s, so frame timing cannot tip the result.
            Engine.RunSeconds(duration - 1f);
            Assert.Equal(1, CombatRig.Score.Bonus);
            Engine.RunSeconds(2f);
            Assert.Equal(0, CombatRig.Score.Bonus);
            Assert.False(timer.activeSelf);
        }

        [Fact]
        public void SecondPickupOfSameTypeRestartsTheTimer()
        {
            CombatRig.Build(null, null, CombatRig.Lays(E_ItemType.PowerUp, (int)E_PowerUpType.DoubleKill), CombatRig.Lays(E_ItemType.PowerUp, (int)E_PowerUpType.DoubleKill));
            // No character bonus is set here, so the plain base duration applies.
            float duration = UdPowerUpManager.Instance.GetBaseDuration(E_PowerUpType.DoubleKill);
            CombatRig.PowerUp(E_PowerUpType.DoubleKill);
            Engine.RunSeconds(duration - 2f);

            // The second pickup comes 2 s before the first would end.
            CombatRig.PowerUp(E_PowerUpType.DoubleKill);
            // Total elapsed time is now 2·duration − 3. With a base of 10, that is 17 s, past the
            // first timer's 10 s end, so the bonus can only still be on if the timer restarted at
            // 8 s. It ends at 18, which the check at 19 confirms.
            Engine.RunSeconds(duration - 1f);
            Assert.Equal(1, CombatRig.Score.Bonus);
            Engine.RunSeconds(2f);
            Assert.Equal(0, CombatRig.Score.Bonus);
        }

        // A shield in hand kills even an armoured zombie outright (ResolveCombat's power-up branch).
        [Fact]
        public void ShieldKillsArmouredZombieOutright()
        {
            // The zombie is set to drop nothing, so no item it drops affects the result.
            CombatRig.Build(null, null, CombatRig.Lays(E_ItemType.PowerUp, (int)E_PowerUpType.Shield), CombatRig.Drops(E_ZombieItemType.None));
            CombatRig.PowerUp(E_PowerUpType.Shield);
            Assert.True(CombatRig.Player.HasShield);
            UdZombie zombie = CombatRig.Zombie(E_ZombieType.Armor, 4);

            CombatRig.Game.ResolveCombat(zombie, true, false);

            // The armoured zombie ends up dead from one resolution while the shield is held.
            Assert.IsType<UdDeadState>(zombie.State);
            // The run goes on: the collision neither ends the game nor changes its state.
            Assert.Equal(E_GameState.Run, CombatRig.Game.currentGameState);
        }

        // Two power-ups overlap: a boombox picked during a double kill runs its own timer, and each ends on its own.
        [Fact]
        public void TwoDifferentPowerUpsRunSideBySide()
        {
            CombatRig.Build(null, null, CombatRig.Lays(E_ItemType.PowerUp, (int)E_PowerUpType.Boombox), CombatRig.Lays(E_ItemType.PowerUp, (int)E_PowerUpType.DoubleKill));
            float doubleKill = UdPowerUpManager.Instance.GetBaseDuration(E_PowerUpType.DoubleKill);
            float boombox = UdPowerUpManager.Instance.GetBaseDuration(E_PowerUpType.Boombox);
            // The double kill starts 0.5 s before the boombox, so each timer is measured from its
            // own pickup.
            CombatRig.PowerUp(E_PowerUpType.DoubleKill);
            Engine.RunSeconds(0.5f);
            CombatRig.PowerUp(E_PowerUpType.Boombox);
            Assert.Equal(1, CombatRig.Score.Bonus);
            Assert.True(CombatRig.Player.Boombox.gameObject.activeSelf);

            // Take double kill at 10 and boombox at 8. After 8.25 s more, the boombox (8.25 > 8)
            // has ended and the double kill (8.75 < 10) is still on. Each assertion compares which
            // duration is longer.
            Engine.RunSeconds(Math.Min(doubleKill, boombox) + 0.25f);
            Assert.Equal(doubleKill > boombox, CombatRig.Score.Bonus == 1);
            Assert.Equal(boombox > doubleKill, CombatRig.Player.Boombox.gameObject.activeSelf);
            // Running the difference plus 0.5 s passes the longer timer's end: in the example, the
            // double kill reaches 11.25 > 10.
            Engine.RunSeconds(Math.Abs(doubleKill - boombox) + 0.5f);
            Assert.Equal(0, CombatRig.Score.Bonus);
            Assert.False(CombatRig.Player.Boombox.gameObject.activeSelf);
        }

        // A tile's item spawner's special weapon (the RollerBlades tier pools roller blades and pushers): the blades speed the
        // run up until their timer runs out; the pusher blocks jumping while held.
        [Fact]
        public void SpecialWeaponsFromItemSpawnersSpeedUpTimeOutAndBlockJumps()
        {
            // Two special weapons are laid: the roller blades are picked first and the pusher
            // afterwards.
            CombatRig.Build(null, null, CombatRig.Lays(E_ItemType.SpecialWeapon), CombatRig.Lays(E_ItemType.SpecialWeapon));
            EsSplineMover mover = EsLevelManager.Instance.SplineMover;
            float speed = mover.Speed;
            // Expected hold time is the RollerBlades base duration plus the upgrade duration.
            float duration = UdPowerUpManager.Instance.GetSpecialBaseDuration(E_SpecialWeaponType.RollerBlades) + UdPowerUpManager.Instance.GetSpecialUpgradeDuration();

            UdSpecialWeapon blades = CombatRig.Pick(CombatRig.Laid<UdRollerBlades, UdItemSpawner>());
            Assert.Same(blades, CombatRig.Player.Weapon);
            // The speed is compared to one decimal place: the blades add 5 to the mover's speed.
            Assert.Equal(speed + 5f, mover.Speed, 1);
            Engine.RunSeconds(duration - 1f);
            Assert.Same(blades, CombatRig.Player.Weapon);
            // Up to 20 half-second steps (10 s) are allowed for the blades to drop, so the test
            // does not depend on the exact end time.
            for (int i = 0; i < 20 && CombatRig.Player.Weapon != null; i++)
            {
                Engine.RunSeconds(0.5f);
            }
            Assert.Null(CombatRig.Player.Weapon);
            // After the blades drop, the speed must be back within 1 of its starting value.
            Assert.True(mover.Speed < speed + 1f);

            UdSpecialWeapon pusher = CombatRig.Pick(CombatRig.Laid<UdPusher, UdItemSpawner>());
            Assert.Same(pusher, CombatRig.Player.Weapon);
            // While the pusher is held, the swipe_jump input is off.
            Assert.False(KoSingleton<EsInputManager>.Instance.IsInputEnabled("swipe_jump"));
        }
    }
}
