// Zombies and combat, guns and specials, pickups, score and cash, the murder van.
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

        private static readonly HashSet<Component> Met = new HashSet<Component>();

        // The settings are changed as soon as they load, and with them what the tiles' spawners lay (`straight`: the plain
        // straight tiles', `zombies`: the zombies tiles'). The track runs the zombies tiles when `zombies` is given (else
        // the plain straight ones), or the named zone.
        public static void Build(Action<UdSettings> settings = null, Action<UdPlayerData> player = null, Action<GameObject> straight = null,
            Action<GameObject> zombies = null, string zone = null)
        {
            Met.Clear();
            Host = new HostRunner(TextWriter.Null);
            GameTest.OnTrack(zone ?? (zombies != null ? "Zombies" : "StraightLong"));
            GameTest.StartRun(Host, player, data =>
            {
                GameTest.Pattern("straight", straight ?? (p => { }));
                GameTest.Pattern("zombies", zombies ?? (p => { }));
                settings?.Invoke(data);
            });
            for (int i = 0; i < 40 && !Score.Enabled; i++)
            {
                Engine.RunSeconds(0.1f);
            }
            Assert.True(Score.Enabled);
        }

        private static int[] Only(int count, int index) => Enumerable.Range(0, count).Select(i => i == index ? 1 : 0).ToArray();

        // Item spawner odds that pick only that kind of item (and that entry of its list).
        public static Action<GameObject> Lays(E_ItemType kind, int entry = 0)
        {
            return pattern =>
            {
                UdItemSpawner spawner = pattern.GetComponentInChildren<UdItemSpawner>(true);
                SceneKit.Set(spawner, "_itemTypeOdds", Only(4, (int)kind));
                string odds = kind == E_ItemType.Weapon ? "_weaponsOdds" : kind == E_ItemType.SpecialWeapon ? "_specialWeaponsOdds" : "_powerUpsOdds";
                SceneKit.Set(spawner, odds, Only(((int[])SceneKit.Get(spawner, odds)).Length, entry));
            };
        }

        // Zombie drop odds that pick only that item, the tile's zombies in turn taking the next one given.
        public static Action<GameObject> Drops(params E_ZombieItemType[] items)
        {
            return pattern =>
            {
                UdZombieItemSpawner[] spawners = pattern.GetComponentsInChildren<UdZombieItemSpawner>(true);
                for (int i = 0; i < spawners.Length; i++)
                {
                    SceneKit.Set(spawners[i], "_itemTypeOdds", Only(4, (int)items[i % items.Length]));
                }
            };
        }

        // The nearest zombie of that type a tile's spawner laid (with health from the odds unless given) and the test has
        // not met yet, brought ahead of (or, with no distance, beside) the player.
        public static UdZombie Zombie(E_ZombieType type, int health = 0, float ahead = 0f)
        {
            UdZombie zombie = Meet(UnityEngine.Object.FindObjectsOfType<UdZombie>().Where(z => z.spawner != null && z.ZombieType == type && !Met.Contains(z)));
            zombie.transform.position = Player.transform.position + (ahead > 0f ? new Vector3(0f, 0f, ahead) : new Vector3(40f, 0f, 0f));
            if (health > 0)
            {
                zombie.Init(0, type, health);
            }
            return zombie;
        }

        // The nearest thing of that kind a tile's spawner of kind S laid and the test has not met yet.
        public static T Laid<T, S>(Func<T, bool> which = null) where T : Component where S : Component
        {
            return Meet(UnityEngine.Object.FindObjectsOfType<T>().Where(t => t.GetComponentInParent<S>() != null && !Met.Contains(t) && (which == null || which(t))));
        }

        private static T Meet<T>(IEnumerable<T> found) where T : Component
        {
            T nearest = found.OrderBy(t => t.transform.position.z).First();
            Met.Add(nearest);
            return nearest;
        }

        // Lays the pick-up on the player's body, so the next physics step picks it.
        public static T Pick<T>(T pickUp) where T : Component
        {
            pickUp.transform.position = Player.transform.position;
            Engine.Step();
            return pickUp;
        }

        // The melee weapon a tile's item spawner laid, picked by running into it.
        public static UdWeapon Weapon() => Pick(Laid<UdWeapon, UdItemSpawner>());

        // A killed zombie's drop of that kind, picked.
        public static T Drop<T>() where T : Component => Pick(Laid<T, UdZombieItemSpawner>());

        public static UdPowerUp PowerUp(E_PowerUpType type) => Pick(Laid<UdPowerUp, UdItemSpawner>(p => p.PowerUpType == type));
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
            CombatRig.Build(null, null, CombatRig.Lays(E_ItemType.Weapon), CombatRig.Lays(E_ItemType.PowerUp, (int)E_PowerUpType.DoubleKill));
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

        // The HUD shows the melee weapon's hits left until it breaks, then hides them with the weapon panel.
        [Fact]
        public void BrokenWeaponHidesItsDurabilityText()
        {
            CombatRig.Build(null, null, CombatRig.Lays(E_ItemType.Weapon));
            CombatRig.Weapon();
            var durability = (Component)SceneKit.Get(SceneKit.Get(UdHudManager.Instance, "_hudPlayer"), "_durabilityText");
            Assert.True(durability.gameObject.activeInHierarchy);
            for (int i = 0; i < 20 && !CombatRig.Player.Weapon.IsBroken; i++)
            {
                CombatRig.Player.UseWeapon();
            }
            CombatRig.Player.CheckWeapon();
            Assert.Null(CombatRig.Player.Weapon);
            Assert.False(durability.gameObject.activeInHierarchy);
        }

        [Fact]
        public void ArmouredZombieTakesAHitBeforeDying()
        {
            CombatRig.Build(null, null, CombatRig.Lays(E_ItemType.Weapon), CombatRig.Drops(E_ZombieItemType.None));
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
            }, null, null, CombatRig.Drops(E_ZombieItemType.None));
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
            CombatRig.Build(data => data.CharacterSettings["Sheriff"].Health = data.CharacterSettings["Sheriff"].StartHealth = 2, null, null,
                CombatRig.Drops(E_ZombieItemType.None));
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

            UdZombie late = CombatRig.Zombie(E_ZombieType.Tall, 1);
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

            CombatRig.Pick(CombatRig.Laid<UdCashPickUp, EsStraightSpawner>());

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

        // The run's gun finds a zombie ahead in its lane and shoots it (a ranged kill: no boombox is on); the last
        // bullet drops the gun.
        [Theory]
        [InlineData(6)]
        [InlineData(1)]
        public void GunShootsZombieAheadAndDropsWhenEmpty(int ammo)
        {
            CombatRig.Build(data => data.GunSettings["Revolver"].AmmoPack = ammo, null, null, CombatRig.Drops(E_ZombieItemType.Ammo));
            UdGun gun = CombatRig.Gun;
            CombatRig.Drop<UdAmmoPickUp>();
            Assert.True(gun.gameObject.activeInHierarchy);
            Assert.Equal(ammo, gun.CurrentAmmo);
            UdZombie zombie = CombatRig.Zombie(E_ZombieType.Regular, 1, 15f);

            Engine.RunSeconds(1.5f);

            Assert.IsType<UdDeadState>(zombie.State);
            Assert.Equal(1, Killed);
            Assert.Equal(1f, UdPlayerData.Instance.getStatVal("ZombiesKilledWithRanged"));
            Assert.Equal(ammo - 1, gun.CurrentAmmo);
            Assert.Equal(ammo > 1, gun.gameObject.activeInHierarchy);
        }

        // A shot bullet still in the world when the end panel's home clears the level goes back to its pool (it crashed once in
        // UdMovingBullet.ReturnToPool); the menu comes back.
        [Fact]
        public void ClearingTheLevelAfterShootingReturnsToTheMenu()
        {
            CombatRig.Build(null, null, null, CombatRig.Drops(E_ZombieItemType.Ammo));
            CombatRig.Drop<UdAmmoPickUp>();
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

        // Running on reaches the VAN_START zone; its van pick-up (built from the equipped armour, guns and wheels) turns the
        // run into the van: its gun shoots the van road's zombies (it threw on every non-zombie collider in its range),
        // tilt steers it, a pick-up met in the van is taken once (by the van's box; the runner's sphere is off), and when its
        // time ends the run goes on on the secondary path ("AfterVan"), the runner back on its feet.
        [Fact]
        public void VanPickupDrivesTiltsShootsAndEndsOnTheSecondaryPath()
        {
            CombatRig.Build(null, data => { data.EquippedVanArmor = "armour_1"; data.EquippedVanGuns = "gatlinggun"; },
                CombatRig.Lays(E_ItemType.PowerUp, (int)E_PowerUpType.DoubleKill));
            int fired = 0;
            KoEvents.RegisterEventListener("VAN_WEAPON_FIRES", CombatRig.Events, e => fired++);
            EsSplineMover mover = EsLevelManager.Instance.SplineMover;
            for (int i = 0; i < 240 && CombatRig.Game.currentGameState != E_GameState.MurderVan; i++)
            {
                Engine.RunSeconds(0.5f);
            }
            Assert.Equal(E_GameState.MurderVan, CombatRig.Game.currentGameState);
            Assert.NotNull(UdMurderVan._vanObject.GetComponentInChildren<UdMurderVanHeadlights>());
            EsPath path = EsLevelManager.Instance.Path;
            Engine.RunSeconds(3.5f);
            Assert.NotNull(EsLevelManager.Instance.SecondaryPath);
            int powerUps = CombatRig.Score.PowerupsCollected;
            // Laid a metre ahead of the van, which drives more than a pick-up's length in a frame.
            UdPowerUp doubleKill = CombatRig.Laid<UdPowerUp, UdItemSpawner>(p => p.PowerUpType == E_PowerUpType.DoubleKill);
            doubleKill.transform.position = CombatRig.Player.transform.position + CombatRig.Player.transform.forward;
            Engine.RunSeconds(0.1f);
            Assert.Equal(powerUps + 1, CombatRig.Score.PowerupsCollected);
            for (int i = 0; i < 40 && CombatRig.Score.ZombieThisRunKilled == 0; i++)
            {
                Engine.RunSeconds(0.25f);
            }
            Assert.NotEqual(0, CombatRig.Score.ZombieThisRunKilled);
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
            Engine.RunSeconds(1f);
            Assert.IsType<UdRunState>(EsLevelManager.Instance.PlayerPhysic.State);
        }

        // An ammo pack reloads the gun by its pack size (and draws it), up to the gun's ammo.
        [Fact]
        public void AmmoPickupReloadsThePackUpToTheMax()
        {
            CombatRig.Build(data => data.GunSettings["Revolver"].AmmoPack = 4, null, null, CombatRig.Drops(E_ZombieItemType.Ammo));
            UdGun gun = CombatRig.Gun;
            Assert.Equal(0, gun.CurrentAmmo);

            CombatRig.Drop<UdAmmoPickUp>();
            Assert.Equal(4, gun.CurrentAmmo);
            Assert.True(gun.gameObject.activeInHierarchy);

            CombatRig.Drop<UdAmmoPickUp>();
            // 4 + 4, capped at the revolver's 6.
            Assert.Equal(6, gun.CurrentAmmo);
        }

        // A first-aid kit goes to the stored items and the run's count; a token to "<character>_token".
        [Fact]
        public void FirstAidKitAndTokenPickupsAddTheirItems()
        {
            CombatRig.Build(null, null, null, CombatRig.Drops(E_ZombieItemType.FirstAidKit, E_ZombieItemType.CharacterToken));
            int kits = UdPlayerData.Instance.NumItem("first aid kit");

            CombatRig.Drop<UdFirstAidKitPickUp>();
            CombatRig.Drop<UdCharacterTokenPickUp>();

            Assert.Equal(kits + 1, UdPlayerData.Instance.NumItem("first aid kit"));
            Assert.Equal(1, CombatRig.Score.RunFirstAid);
            Assert.Equal(1, UdPlayerData.Instance.NumItem("Hipster_token"));
        }

        // With the character's tokens full, a zombie drop whose roll is a token draws again: each drop spot of the
        // zombies tiles holds its item under one highlight.
        [Fact]
        public void FullTokensLeaveNoDropSpotWithoutAnItem()
        {
            CombatRig.Build(null, data => data.AddItem("Hipster_token", 3), null, pattern => { });
            HashSet<UdZombieItemSpawner> spots = new HashSet<UdZombieItemSpawner>();
            for (int i = 0; i < 40; i++)
            {
                foreach (UdZombieItemSpawner spot in UnityEngine.Object.FindObjectsOfType<UdZombieItemSpawner>().Where(spots.Add))
                {
                    Assert.Single(spot.GetComponentsInChildren<KoPooledFx>(true));
                    Assert.Single(spot.GetComponentsInChildren<Component>().OfType<UdIZombiePickUp>());
                }
                Engine.RunSeconds(0.5f);
            }
            Assert.True(spots.Count >= 12);
        }

        // Every quota of humans killed raises the kill-score multiplier, and the next quota grows.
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
