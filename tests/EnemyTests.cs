// Enemies on the track: the army shooter on its tile and its bazooka shot; the zombie van.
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
    public class EnemyTests : GameTest
    {
        private static UdPlayerCharacter Player => CombatRig.Player;

        private static UdBulletBase ArmyBullet => Object.FindObjectsOfType<UdBulletBase>().FirstOrDefault(b => b.CompareTag("Army Bullet"));

        // The turret on the shooter tile fires a bazooka at the player in its sight (with the default gun sound: only
        // bazooka and RPG shooters sound as a bazooka): it kills, a shield lets it through (the shield stays), ducking lets
        // it pass overhead.
        [Theory]
        [InlineData("none", true)]
        [InlineData("shield", false)]
        [InlineData("duck", false)]
        public void ShooterOnItsTileFiresAtThePlayer(string defence, bool dies)
        {
            // The level's shooter zone comes after the first checkpoint; here it is the only zone the run can take.
            CombatRig.Build(null, null, CombatRig.Lays(E_ItemType.PowerUp, (int)E_PowerUpType.Shield), null, "Shooter");
            CombatRig.Game.ObstacleInvunrability = 0;
            int shots = 0;
            UdShooter shooter = null;
            KoEvents.RegisterEventListener(UdShooter.SHOOTER_SHOT, CombatRig.Events, e =>
            {
                shots++;
                shooter = e.GetObjectAtIndex<UdShooter>(0);
            });
            for (int i = 0; i < 2000 && shots == 0; i++)
            {
                Engine.Step();
            }
            Assert.Equal(1, shots);
            if (defence == "shield")
            {
                CombatRig.PowerUp(E_PowerUpType.Shield);
            }
            UdBulletBase bullet = ArmyBullet;
            for (int i = 0; i < 200 && bullet.gameObject.activeInHierarchy && !Player.IsDead; i++)
            {
                if (defence == "duck" && Vector3.Distance(bullet.transform.position, Player.transform.position) < 8f)
                {
                    CombatRig.Host.Command("down");
                    defence = "ducked";
                }
                Engine.Step();
            }

            Assert.Equal("sfx_gun_fired", shooter.GetComponent<AudioSource>().clip.name);
            Assert.Equal("Ranged", shooter.GetComponent<AudioSource>().outputAudioMixerGroup.name);
            Assert.Equal(dies, Player.IsDead);
            Assert.Equal(dies, CombatRig.Game.currentGameState != E_GameState.Run);
            Assert.Equal(defence == "shield", Player.HasShield);
        }

        // The zombie van its tile lays (after the first checkpoint; here the only zone) wakes when the player comes near,
        // drives off ahead, and is run down:
        // an armed player kills it (a kill paid, the van slides back); an unarmed one is beaten by it.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ZombieVanDrivesAheadUntilThePlayerReachesIt(bool armed)
        {
            CombatRig.Build(null, null, CombatRig.Lays(E_ItemType.Weapon), null, "ZombieVan");
            // No murder van comes (its zone would end the run's Run state).
            SceneKit.Set(CombatRig.Game, "_zonesBeforeMurderVan", 0);
            if (armed)
            {
                CombatRig.Weapon();
            }
            UdZombie van = CombatRig.Zombie(E_ZombieType.Van, 1, 40f);
            Assert.IsType<UdZombieVan>(van);
            float start = van.transform.position.z;
            int cash = CombatRig.Score.RunCash;
            for (int i = 0; i < 1200 && !(van.State is UdDeadState) && !Player.IsDead && CombatRig.Game.currentGameState == E_GameState.Run; i++)
            {
                Engine.Step();
            }

            Assert.True(van.transform.position.z - start > 50f);
            Assert.Equal(armed, van.State is UdDeadState);
            Assert.Equal(!armed, Player.IsDead);
            Assert.Equal(armed ? 1 : 0, CombatRig.Score.ZombieThisRunKilled);
            Assert.Equal(armed ? CombatRig.KillCash : 0, CombatRig.Score.RunCash - cash);
        }

        // A pick-up the zombie van drives through stays for the player (the layer matrix: pick-ups meet only the
        // player's body).
        [Fact]
        public void ZombieVanLeavesPickUpsForThePlayer()
        {
            CombatRig.Build(null, null, CombatRig.Lays(E_ItemType.Weapon), null, "ZombieVan");
            SceneKit.Set(CombatRig.Game, "_zonesBeforeMurderVan", 0);
            UdZombie van = CombatRig.Zombie(E_ZombieType.Van, 1, 40f);
            UdWeapon weapon = CombatRig.Laid<UdWeapon, UdItemSpawner>();
            weapon.transform.position = van.transform.position;
            Engine.Step();

            Assert.Null(Player.Weapon);
            Assert.True(weapon.PickUpObject.activeSelf);
        }
    }
}
