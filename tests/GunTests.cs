// Guns other than the revolver (laser, bazooka's bombshell, crossbow's arrow) and melee weapons from item spawners.
using System.Linq;
using EndlessEngine;
using Host.Scenes;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class GunTests : GameTest
    {
        private static int Killed => CombatRig.Score.ZombieThisRunKilled;

        // A run whose character carries that gun (set on the character's settings before its art and gun load), drawn by an
        // ammo pick-up with the given ammo (the gun's pack). The straight tiles lay no item: a shot or blast that touches a
        // power-up picks it (a double kill would count its kills twice).
        private static UdGun Armed(string gun, int ammo)
        {
            CombatRig.Build(data =>
            {
                data.CharacterSettings["Sheriff"].Gun = gun;
                data.GunSettings[gun].AmmoPack = ammo;
            }, null, CombatRig.Lays(E_ItemType.None), CombatRig.Drops(E_ZombieItemType.Ammo));
            UdGun drawn = CombatRig.Gun;
            Assert.Equal(gun, CombatRig.Player.GunName);
            CombatRig.Drop<UdAmmoPickUp>();
            Assert.True(drawn.gameObject.activeInHierarchy);
            Assert.Equal(ammo, drawn.CurrentAmmo);
            return drawn;
        }

        // The beam is a trigger along the lane: it kills every zombie in it (a bullet stops at the first), lasts half the
        // cooldown, and then the laser gun is put away even with ammo left.
        [Fact]
        public void LaserBeamKillsEveryZombieInTheLaneThenIsPutAway()
        {
            UdGun gun = Armed("Laser Gun", 3);
            UdZombie near = CombatRig.Zombie(E_ZombieType.Regular, 1, 12f);
            UdZombie far = CombatRig.Zombie(E_ZombieType.Regular, 1, 20f);

            Engine.RunSeconds(1.5f);

            Assert.IsType<UdDeadState>(near.State);
            Assert.IsType<UdDeadState>(far.State);
            Assert.Equal(2, Killed);
            Assert.Equal(2, gun.CurrentAmmo);
            Assert.False(gun.gameObject.activeInHierarchy);
        }

        // The bazooka's shell explodes on the body of the zombie it was fired at (not on its trigger children), and the
        // blast (the settings' explosion radius, 10 by default) also kills the one in the next lane; one further on is out
        // of reach.
        [Fact]
        public void BombshellBlastKillsTheZombiesWithinItsRadius()
        {
            Armed("Bazooka", 1);
            UdZombie hit = CombatRig.Zombie(E_ZombieType.Regular, 3, 15f);
            UdZombie beside = CombatRig.Zombie(E_ZombieType.Regular, 3, 15f);
            beside.transform.position += Vector3.right * EsLevelManager.Instance.SplineMover.CurrentSpline.Width;
            UdZombie beyond = CombatRig.Zombie(E_ZombieType.Regular, 3, 45f);

            Engine.RunSeconds(1f);

            Assert.IsType<UdDeadState>(hit.State);
            Assert.IsType<UdDeadState>(beside.State);
            Assert.IsNotType<UdDeadState>(beyond.State);
            Assert.Equal(2, Killed);
        }

        // An arrow kills outright and sticks where it hit; the runner touching it takes it back as one shot.
        [Fact]
        public void StuckArrowGivesTheShotBack()
        {
            UdGun gun = Armed("Crossbow", 3);
            UdZombie zombie = CombatRig.Zombie(E_ZombieType.Regular, 3, 15f);
            Engine.RunSeconds(1f);
            Assert.IsType<UdDeadState>(zombie.State);
            UdArrow arrow = Object.FindObjectsOfType<UdArrow>().Single(a => a.gameObject.activeInHierarchy);
            Assert.Equal(2, gun.CurrentAmmo);
            Vector3 stuck = arrow.transform.position;
            Engine.Step();
            Assert.Equal(stuck, arrow.transform.position);

            CombatRig.Pick(arrow);

            Assert.False(arrow.gameObject.activeInHierarchy);
            Assert.Equal(3, gun.CurrentAmmo);
            Assert.True(gun.gameObject.activeInHierarchy);
        }

        // The crossbow's shots are counted apart from its ammo: the last shot puts it away, and that arrow's hit starts the count
        // again for the next crossbow.
        [Fact]
        public void LastCrossbowShotPutsItAwayWithAmmoLeft()
        {
            UdGun gun = Armed("Crossbow", 3);
            CombatRig.Game.Settings.GameplaySettings.CrossboxShots = 1;
            UdArrow.ResetShots();
            UdZombie zombie = CombatRig.Zombie(E_ZombieType.Regular, 1, 15f);

            Engine.RunSeconds(1.5f);

            Assert.IsType<UdDeadState>(zombie.State);
            Assert.Equal(2, gun.CurrentAmmo);
            Assert.False(gun.gameObject.activeInHierarchy);
            Assert.Equal(1, UdArrow.SCurrentShotNumber);
        }

        // A straight tile's item spawner lays a weapon from the tier spawner of the rolled hand type, with that type's "Tier 1"
        // damage; its hits come from its melee tier (no tier entry: bronze, one hit) and each zombie hit uses one until it breaks.
        [Theory]
        [InlineData(E_WeaponType.OneHanded, "Machete", 1, 1)]
        public void ItemSpawnerWeaponHitsByItsTierUntilItBreaks(E_WeaponType type, string name, int hits, int damages)
        {
            CombatRig.Build(null, null, CombatRig.Lays(E_ItemType.Weapon, (int)type), CombatRig.Drops(E_ZombieItemType.None));
            UdWeapon weapon = CombatRig.Laid<UdWeapon, UdItemSpawner>();
            Assert.Equal(name, weapon.name);
            Assert.Equal(damages, weapon.Damages);

            CombatRig.Pick(weapon);
            for (int i = 0; i < hits; i++)
            {
                Assert.Same(weapon, CombatRig.Player.Weapon);
                UdZombie zombie = CombatRig.Zombie(E_ZombieType.Regular, damages);
                CombatRig.Game.ResolveCombat(zombie, false, false);
                Engine.RunSeconds(1f);
                Assert.IsType<UdDeadState>(zombie.State);
            }
            Assert.Null(CombatRig.Player.Weapon);
        }
    }
}
