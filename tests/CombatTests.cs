// Zombies and combat, guns and specials, pickups, score and cash, the murder van (J18-J20, J22, J23).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EndlessEngine;
using Host;
using Host.Scenes;
using PrideLin;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using VacuumShaders.CurvedWorld;
using Xunit;

namespace Tests
{
    // A returning player's run, booted through the host and started with the play button, past the missions intro.
    internal static class CombatRig
    {
        private sealed class Listener : KoEventListener
        {
        }

        public static readonly KoEventListener Events = new Listener();
        public static HostRunner Host;
        public static UdGameManager Game => UdGameManager.Instance;
        public static UdScoreManager Score => UdScoreManager.Instance;
        public static UdPlayerCharacter Player => UdGameManager.Instance.Character;
        public static UdGun Gun => (UdGun)SceneKit.Get(Player, "_gun");
        public static int KillCash => Game.CoinsValue * UdPlayerData.Instance.BaseCreditMultiplier;

        // The settings are changed as soon as they load; the track has none of the level's obstacle tiles (they would end
        // longer runs).
        public static void Build(Action<UdSettings> settings = null, Action<UdPlayerData> player = null)
        {
            Host = new HostRunner(TextWriter.Null);
            GameTest.OffTrack("Data/Level", "Obstacles");
            GameTest.StartRun(Host, player, settings);
            for (int i = 0; i < 40 && !Score.Enabled; i++)
            {
                Engine.RunSeconds(0.1f);
            }
            Assert.True(Score.Enabled);
        }

        // A zombie from its pool as a tile's spawner gives it (with health from the odds unless given), placed ahead of (or,
        // off the track, beside) the player.
        public static UdZombie Zombie(E_ZombieType type, int health = 0, float ahead = 0f)
        {
            var go = new GameObject("Spawner");
            go.SetActive(false);
            go.transform.position = Player.transform.position + (ahead > 0f ? new Vector3(0f, 0f, ahead) : new Vector3(40f, 0f, 0f));
            SceneKit.Set(go.AddComponent<UdZombieSpawner>(), "_zombieType", type);
            go.SetActive(true);
            Engine.Step();
            UdZombie zombie = UnityEngine.Object.FindObjectsOfType<UdZombie>().First(z => z.spawner != null && z.spawner.gameObject == go);
            if (health > 0)
            {
                zombie.Init(0, type, health);
            }
            return zombie;
        }

        // Lays the pick-up on the player's body, so the next physics step picks it.
        public static T Pick<T>(T pickUp) where T : Component
        {
            pickUp.transform.position = Player.transform.position;
            Engine.Step();
            return pickUp;
        }

        // A melee weapon as an item spawner lays it, picked by running into it.
        public static UdWeapon Weapon()
        {
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Weapons/Bat"));
            go.transform.SetParent(EsLevelManager.Instance.WorldParent);
            return Pick(go.GetComponent<UdWeapon>());
        }

        public static T FromPool<T>(object owner, string pool) where T : Component
        {
            return ((KoPool)SceneKit.Get(owner, pool)).Spawn<T>(EsLevelManager.Instance.WorldParent, true);
        }

        // What a tile's item spawner lays when its odds pick only that kind of item.
        public static T Item<T>(E_ItemType kind) where T : Component
        {
            var go = new GameObject("ItemSpawner");
            go.SetActive(false);
            go.transform.SetParent(EsLevelManager.Instance.WorldParent);
            go.transform.position = Player.transform.position + new Vector3(40f, 0f, 0f);
            UdItemSpawner spawner = go.AddComponent<UdItemSpawner>();
            SceneKit.Set(spawner, "_itemTypeOdds", Enumerable.Range(0, 4).Select(i => i == (int)kind ? 1 : 0).ToArray());
            foreach (string odds in new[] { "_weaponsOdds", "_specialWeaponsOdds", "_powerUpsOdds" })
            {
                SceneKit.Set(spawner, odds, new[] { 1 });
            }
            go.SetActive(true);
            Engine.Step();
            return go.GetComponentInChildren<T>();
        }

        public static UdPowerUp PowerUp(E_PowerUpType type)
        {
            return Pick(KoSingleton<UdPowerUpSpawnerManager>.Instance.Spawn(type, EsLevelManager.Instance.WorldParent, null));
        }
    }

    public class CombatTests : GameTest
    {
        private static int Killed => CombatRig.Score.ZombieThisRunKilled;

        // A melee hit kills and pays the kill cash; during a double kill it counts and pays twice.
        [Theory]
        [InlineData(false, 1)]
        [InlineData(true, 2)]
        public void MeleeHitKillsZombieAndPaysCash(bool doubleKill, int times)
        {
            CombatRig.Build();
            if (doubleKill)
            {
                CombatRig.PowerUp(E_PowerUpType.DoubleKill);
            }
            Assert.NotNull(CombatRig.Weapon());
            Assert.NotNull(CombatRig.Player.Weapon);
            UdZombie zombie = CombatRig.Zombie(E_ZombieType.Regular, 1);
            int cash = CombatRig.Score.RunCash;

            CombatRig.Game.AttackZombie(zombie, 1, false, null, E_DamageType.Weapon);

            Assert.IsType<UdDeadState>(zombie.State);
            Assert.Equal(times, Killed);
            Assert.Equal(times * CombatRig.KillCash, CombatRig.Score.RunCash - cash);
        }

        [Fact]
        public void ArmouredZombieTakesAHitBeforeDying()
        {
            CombatRig.Build();
            CombatRig.Weapon();
            UdZombie zombie = CombatRig.Zombie(E_ZombieType.Armor, 2);

            CombatRig.Game.AttackZombie(zombie, 1, false, null, E_DamageType.Weapon);
            Assert.IsType<UdSmashedState>(zombie.State);
            Assert.Equal(0, Killed);

            CombatRig.Game.AttackZombie(zombie, 1, false, null, E_DamageType.Weapon);
            Assert.IsType<UdDeadState>(zombie.State);
            Assert.Equal(1, Killed);
        }

        [Theory]
        [InlineData(E_ZombieType.Regular, 4, 4)]
        [InlineData(E_ZombieType.Armor, 1, 2)]
        [InlineData(E_ZombieType.Armor, 4, 4)]
        [InlineData(E_ZombieType.Runner, 4, 1)]
        public void SpawnerTakesZombieFromItsPoolWithHealthFromTheOdds(E_ZombieType type, int picked, int health)
        {
            CombatRig.Build(data =>
            {
                foreach (UdZombieHealthOdds odds in data.ZombieSettings.ZombieHealthOdds)
                {
                    odds.HealthOdds.Clear();
                    odds.HealthOdds.AddRange(new[] { 0, 0, 0, 0 });
                    odds.HealthOdds[picked - 1] = 1;
                }
            });
            UdZombie zombie = CombatRig.Zombie(type);

            Assert.Equal(type, zombie.ZombieType);
            Assert.Equal(health, zombie.Health);
            Assert.Same(EsLevelManager.Instance.WorldParent, zombie.transform.parent);
        }

        // A survived bite starts the beaten cooldown: a second zombie at once is switched off unfought;
        // after it, a bite at 1 health kills the player, and later zombies are switched off too.
        [Fact]
        public void BiteHurtsThenCooldownSparesThenLastBiteKills()
        {
            CombatRig.Build(data => data.CharacterSettings["Sheriff"].Health = data.CharacterSettings["Sheriff"].StartHealth = 2);
            UdZombie first = CombatRig.Zombie(E_ZombieType.Regular, 1);

            CombatRig.Game.ResolveCombat(first, false, false);
            Assert.Equal(1, (int)SceneKit.Get(CombatRig.Player, "_currentHealth"));
            Assert.False(first.BodyCollider.enabled);

            CombatRig.Game.ResolveCombat(CombatRig.Zombie(E_ZombieType.Regular, 1), false, false);
            Assert.Equal(1, (int)SceneKit.Get(CombatRig.Player, "_currentHealth"));

            Engine.RunSeconds(1.2f);
            UdZombie killer = CombatRig.Zombie(E_ZombieType.Regular, 1);
            CombatRig.Game.ResolveCombat(killer, false, false);
            Assert.Equal(E_GameState.Dead, CombatRig.Game.currentGameState);
            Assert.Equal(E_DeathType.Zombie, CombatRig.Game.LastDeathType);

            UdZombie late = CombatRig.Zombie(E_ZombieType.Regular, 1);
            CombatRig.Game.ResolveCombat(late, false, false);
            Assert.False(late.BodyCollider.enabled);
            Assert.Equal(0, Killed);
        }

        [Fact]
        public void CashPickupPaysCashToAddTimesCharacterBonus()
        {
            CombatRig.Build(data => data.GameplaySettings.CashToAdd = 10);
            CombatRig.Game.currentCharacterSettings.BonusType = UdCharacterSettings.CharacterBonusType.COIN_COLLECTED_MULTIPLIER;
            CombatRig.Game.currentCharacterSettings.BonusAmount = 1.5f;
            int cash = CombatRig.Score.RunCash;

            CombatRig.Pick(CombatRig.FromPool<UdCashPickUp>(UdZombieItemSpawnerManager.Instance, "_cashPool"));

            Assert.Equal(15, CombatRig.Score.RunCash - cash);
        }

        // PLAYER_MOVED (sent by the player physics each step) scores metres at the player's multiplier.
        [Fact]
        public void DistanceScoresPerMeterAtTheMultiplier()
        {
            CombatRig.Build(data => data.GameplaySettings.ScorePerMeter = 2f);
            UdPlayerData.Instance.ScoreMultiplier = 150;
            float distance = CombatRig.Score.TotalDistanceTraveled;
            int score = CombatRig.Score.FinalScore();

            KoEvents.DispatchEvent("PLAYER_MOVED", CombatRig.Player.gameObject, 100f, 1f);

            Assert.Equal(100f, CombatRig.Score.TotalDistanceTraveled - distance, 3);
            Assert.InRange(CombatRig.Score.FinalScore() - score, 299, 301);
        }

        // J19: the run's gun finds a zombie ahead in its lane and shoots it; the last bullet drops the gun.
        [Theory]
        [InlineData(6)]
        [InlineData(1)]
        public void GunShootsZombieAheadAndDropsWhenEmpty(int ammo)
        {
            CombatRig.Build(data => data.GunSettings["Revolver"].AmmoPack = ammo);
            UdGun gun = CombatRig.Gun;
            CombatRig.Pick(CombatRig.FromPool<UdAmmoPickUp>(UdZombieItemSpawnerManager.Instance, "_ammoPool"));
            Assert.True(gun.gameObject.activeInHierarchy);
            Assert.Equal(ammo, gun.CurrentAmmo);
            UdZombie zombie = CombatRig.Zombie(E_ZombieType.Regular, 1, 15f);

            Engine.RunSeconds(1.5f);

            Assert.IsType<UdDeadState>(zombie.State);
            Assert.Equal(1, Killed);
            Assert.Equal(ammo - 1, gun.CurrentAmmo);
            Assert.Equal(ammo > 1, gun.gameObject.activeInHierarchy);
        }

        // A shot bullet still in the world when the end panel's home clears the level goes back to its pool (it crashed once in
        // UdMovingBullet.ReturnToPool); the menu comes back.
        [Fact]
        public void ClearingTheLevelAfterShootingReturnsToTheMenu()
        {
            CombatRig.Build();
            CombatRig.Pick(CombatRig.FromPool<UdAmmoPickUp>(UdZombieItemSpawnerManager.Instance, "_ammoPool"));
            int ammo = CombatRig.Gun.CurrentAmmo;
            CombatRig.Zombie(E_ZombieType.Regular, 1, 15f);
            for (int i = 0; i < 90 && CombatRig.Gun.CurrentAmmo == ammo; i++)
            {
                Engine.Step();
            }
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<UdBullet>());

            UdHudManager.Instance.ReturnToMainMenu(false);
            for (int i = 0; i < 30 && CombatRig.Game.currentGameState != E_GameState.Menu; i++)
            {
                Engine.RunSeconds(0.5f);
            }

            Assert.Equal(E_GameState.Menu, CombatRig.Game.currentGameState);
        }

        // J23: running on reaches the VAN_START zone; its van pick-up (built from the equipped armour, guns and wheels) turns the
        // run into the van: its gun shoots a zombie ahead in the next lane (it threw on every non-zombie collider in its range),
        // tilt steers it, and when its time ends the run goes on on the secondary path ("AfterVan").
        [Fact]
        public void VanPickupDrivesTiltsShootsAndEndsOnTheSecondaryPath()
        {
            CombatRig.Build(null, data => { data.EquippedVanArmor = "armour_1"; data.EquippedVanGuns = "gatlinggun"; });
            int fired = 0;
            KoEvents.RegisterEventListener("VAN_WEAPON_FIRES", CombatRig.Events, e => fired++);
            EsSplineMover mover = EsLevelManager.Instance.SplineMover;
            for (int i = 0; i < 120 && CombatRig.Game.currentGameState != E_GameState.MurderVan; i++)
            {
                Engine.RunSeconds(0.5f);
            }
            Assert.Equal(E_GameState.MurderVan, CombatRig.Game.currentGameState);
            Assert.NotNull(UdMurderVan._vanObject.GetComponentInChildren<UdMurderVanHeadlights>());
            EsPath path = EsLevelManager.Instance.Path;
            Engine.RunSeconds(3.5f);
            Assert.NotNull(EsLevelManager.Instance.SecondaryPath);
            UdZombie zombie = CombatRig.Zombie(E_ZombieType.Regular, 1, 30f);
            zombie.transform.position += new Vector3(2.5f, 0f, 0f);
            Engine.RunSeconds(0.6f);
            Assert.IsType<UdDeadState>(zombie.State);
            Assert.NotEqual(0, fired);

            Input.StandInSetAcceleration(new Vector3(0.4f, 0f, 0f));
            Engine.RunSeconds(0.3f);
            Input.StandInSetAcceleration(Vector3.zero);
            Assert.True(mover.FreeLaneOffset > 0.5f);

            for (int i = 0; i < 60 && CombatRig.Game.currentGameState != E_GameState.Run; i++)
            {
                Engine.RunSeconds(0.5f);
            }
            Assert.Equal(E_GameState.Run, CombatRig.Game.currentGameState);
            Assert.NotSame(path, EsLevelManager.Instance.Path);
            Assert.Null(EsLevelManager.Instance.SecondaryPath);
            Assert.False(UdMurderVan._vanObject.activeSelf);
        }

        // J20: an ammo pack reloads the gun by its pack size (and draws it), up to the gun's ammo.
        [Fact]
        public void AmmoPickupReloadsThePackUpToTheMax()
        {
            CombatRig.Build(data => data.GunSettings["Revolver"].AmmoPack = 4);
            UdGun gun = CombatRig.Gun;
            Assert.Equal(0, gun.CurrentAmmo);

            CombatRig.Pick(CombatRig.FromPool<UdAmmoPickUp>(UdZombieItemSpawnerManager.Instance, "_ammoPool"));
            Assert.Equal(4, gun.CurrentAmmo);
            Assert.True(gun.gameObject.activeInHierarchy);

            CombatRig.Pick(CombatRig.FromPool<UdAmmoPickUp>(UdZombieItemSpawnerManager.Instance, "_ammoPool"));
            // 4 + 4, capped at the revolver's 6.
            Assert.Equal(6, gun.CurrentAmmo);
        }

        // J20: a first-aid kit goes to the stored items and the run's count; a token to "<character>_token".
        [Fact]
        public void FirstAidKitAndTokenPickupsAddTheirItems()
        {
            CombatRig.Build();
            int kits = UdPlayerData.Instance.NumItem("first aid kit");

            // Dropped as a killed zombie drops its item.
            Transform drop = new GameObject("Drop").transform;
            drop.SetParent(EsLevelManager.Instance.WorldParent);
            Assert.True(UdZombieItemSpawnerManager.Instance.Spawn(drop, E_ZombieItemType.FirstAidKit, null));
            Assert.True(UdZombieItemSpawnerManager.Instance.Spawn(drop, E_ZombieItemType.CharacterToken, null));
            foreach (UdIZombiePickUp pickUp in drop.GetComponentsInChildren<UdIZombiePickUp>())
            {
                CombatRig.Pick((Component)pickUp);
            }

            Assert.Equal(kits + 1, UdPlayerData.Instance.NumItem("first aid kit"));
            Assert.Equal(1, CombatRig.Score.RunFirstAid);
            Assert.Equal(1, UdPlayerData.Instance.NumItem("Hipster_token"));
        }

        // J22: every quota of humans killed raises the kill-score multiplier, and the next quota grows.
        [Fact]
        public void HumanQuotaRaisesTheKillScoreMultiplier()
        {
            CombatRig.Build();
            UdPlayerSettings settings = CombatRig.Game.Settings.PlayerSettings;
            int quota = CombatRig.Score.HumansToKill;
            for (int i = 0; i < quota - 1; i++)
            {
                CombatRig.Score.KillHuman();
            }
            Assert.Equal(0, CombatRig.Score.ZombieScoreMultiplier);
            KoEvents.DispatchEvent("PLAYER_MOVED", CombatRig.Player.gameObject, 100f, 1f);
            int score = CombatRig.Score.FinalScore();

            CombatRig.Score.KillHuman();

            Assert.Equal((int)settings.ScoreMultiplierBoost, CombatRig.Score.ZombieScoreMultiplier);
            Assert.Equal(settings.HumansPerScoreMultiplierBoost + settings.NeedHumansIncrease, CombatRig.Score.HumansToKill);
            Assert.True(CombatRig.Score.FinalScore() > score);
        }
    }
}
