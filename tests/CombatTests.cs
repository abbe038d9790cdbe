// Zombies and combat, guns and specials, pickups, score and cash, the murder van (J18-J20, J22, J23).
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using EndlessEngine;
using Host.Scenes;
using PrideLin;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using VacuumShaders.CurvedWorld;
using Xunit;

namespace Tests
{
    // The run's managers as the scenes hold them, with the Player prefab, in a run (Human mode, state Run).
    internal static class CombatRig
    {
        public static UdGameManager Game => UdGameManager.Instance;
        public static UdScoreManager Score => UdScoreManager.Instance;
        public static UdPlayerCharacter Player => UdGameManager.Instance.Character;

        public static string Assets([CallerFilePath] string file = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", "assets"));
        }

        public static void Build(Action<UdSettings> settings = null)
        {
            Environment.SetEnvironmentVariable("UNITY_ASSETS_PATH", Assets());
            var fx = Resources.Load<GameObject>("Prefabs/Fx/Fx");
            var camera = new GameObject("Main Camera");
            camera.tag = "MainCamera";
            camera.AddComponent<Camera>();
            var root = new GameObject("Managers");
            root.SetActive(false);
            var data = ScriptableObject.CreateInstance<UdSettings>();
            for (int i = 0; i < 6; i++)
            {
                var odds = new UdZombieHealthOdds();
                odds.HealthOdds.AddRange(new[] { 1, 0, 0, 0 });
                data.ZombieSettings.ZombieHealthOdds.Add(odds);
            }
            SceneKit.Set(data.GameplaySettings, "_durationToAddPerPowerUpUpgrade", new float[8]);
            settings?.Invoke(data);
            UdGameManager game = root.AddComponent<UdGameManager>();
            SceneKit.Set(game, "_settings", data);
            SceneKit.Set(game, "_playerSpeedIncreaser", root.AddComponent<EsCurveIncreaser>());
            game.currentCharacterSettings = new UdCharacterSettings();
            root.AddComponent<UdPlayerData>();
            root.AddComponent<EsLevelManager>();
            root.AddComponent<UdRunBonusManager>();
            root.AddComponent<UdScoreManager>();
            root.AddComponent<UdPowerUpManager>();
            var hudGo = new GameObject("Hud");
            hudGo.SetActive(false);
            hudGo.AddComponent<RectTransform>();
            SceneKit.Wire(hudGo.AddComponent<UdHudManager>());
            root.AddComponent<UdFxManager>();
            root.AddComponent<CurvedWorld_Controller>();
            var zombiePools = new List<KoPool>();
            foreach (E_ZombieType type in Enum.GetValues(typeof(E_ZombieType)))
            {
                zombiePools.Add(Pool(root, type.ToString(), Resources.Load<GameObject>("Prefabs/Zombies/" + type)));
            }
            SceneKit.Set(root.AddComponent<UdZombiePoolManager>(), "_zombiePools", zombiePools.ToArray());
            foreach (MonoBehaviour behaviour in root.GetComponents<MonoBehaviour>())
            {
                SceneKit.Wire(behaviour);
            }
            UdFxManager fxs = root.GetComponent<UdFxManager>();
            SceneKit.Set(fxs, "_zombieSmashFxs", new[] { Pool(root, "Splash", fx) });
            SceneKit.Set(fxs, "_meleeImpact", Pool(root, "Impact", fx));
            UdHudManager hud = hudGo.GetComponent<UdHudManager>();
            SceneKit.Set(hud, "_floatingTextPool", Pool(root, "FloatingText", Template<KoFloatingText>(root)));
            SceneKit.Set(hud, "_floatingVest", Pool(root, "FloatingVest", Template<KoFloatingText>(root)));
            hudGo.SetActive(true);
            root.SetActive(true);
            Engine.Step();
            var types = (Dictionary<string, string>)SceneKit.Get(UdRunBonusManager.Instance, "valueTypes");
            var table = Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(Assets(), "StreamingAssets/stats/assets/data/stats/powerupsdb.asset.json")));
            foreach (var bonus in table["powerupList"])
            {
                types[(string)bonus["powerupType"]] = (string)bonus["valueType"];
            }
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/ChasingZombies"));
            EsLevelManager.Instance.SpawnPlayerPrefab(Resources.Load<GameObject>("Prefabs/Player"));
            EsLevelManager.Instance.SplineMover.gameObject.SetActive(true);
            Engine.Step();
            ((UdScoreUI)SceneKit.Get(hud, "_score")).StartRun();
            Score.StartRun();
            Score.Enabled = true;
            UdPlayerData.Instance.BaseCreditMultiplier = 1;
            SceneKit.Set(game, "_currentGameState", E_GameState.Run);
        }

        // The character's art and gun as OnCharacterLoaded/OnGunLoaded leave them: a gun of the given settings, holstered.
        public static UdGun Gun(int ammo, int ammoPack = 1, bool autoDrop = true)
        {
            UdCharacterInfo info = Template<UdCharacterInfo>(Player.gameObject).GetComponent<UdCharacterInfo>();
            info.gameObject.SetActive(true);
            SceneKit.Set(Player, "_characterInfo", info);
            Player.GetComponent<UdPlayerAnimatorController>().SetRunCycle(new List<int> { 0 });
            Player.GetComponent<UdPlayerAnimatorController>().Init(info.gameObject.AddComponent<Animator>());
            var go = new GameObject("Gun");
            go.SetActive(false);
            UdGun gun = go.AddComponent<UdGun>();
            SceneKit.Wire(gun);
            GameObject bullet = Template<UdBullet>(go);
            bullet.AddComponent<SphereCollider>().isTrigger = true;
            SceneKit.Set(gun.GetComponentInChildren<KoPool>(true), "_objectToPool", bullet);
            var settings = new UdGunSettings();
            SceneKit.Set(settings, "_ammo", ammo);
            SceneKit.Set(settings, "_ammoPack", ammoPack);
            SceneKit.Set(settings, "_autoDrop", autoDrop);
            go.SetActive(true);
            go.SetActive(false);
            gun.Init(settings);
            gun.Reload(false);
            SceneKit.Set(Player, "_gun", gun);
            return gun;
        }

        public static KoPool Pool(GameObject parent, string name, GameObject prefab)
        {
            KoPool pool = SceneKit.Add<KoPool>(SceneKit.Child(parent, name));
            SceneKit.Set(pool, "_objectToPool", prefab);
            SceneKit.Set(pool, "_grow", true);
            return pool;
        }

        public static GameObject Template<T>(GameObject parent) where T : MonoBehaviour
        {
            GameObject go = SceneKit.Child(parent, typeof(T).Name + "Template", false);
            SceneKit.Wire(go.AddComponent<T>());
            return go;
        }

        // A zombie as its prefab holds it: body collider and rigidbody, triggers, animator controller, head.
        public static UdZombie Zombie(E_ZombieType type, int health)
        {
            var go = new GameObject("Zombie" + type);
            go.SetActive(false);
            go.AddComponent<BoxCollider>();
            go.AddComponent<Rigidbody>();
            UdZombie zombie = go.AddComponent<UdZombie>();
            SceneKit.Wire(zombie);
            zombie.spawner = new GameObject("Spawner").AddComponent<UdZombieSpawner>();
            go.SetActive(true);
            Engine.Step();
            zombie.Init(0, type, health);
            return zombie;
        }

        // A pickup as its prefab holds it (trigger box), moved onto the player's body so the physics step picks it.
        public static T PickUp<T>() where T : EsPickUp
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            go.AddComponent<BoxCollider>().isTrigger = true;
            T pickUp = go.AddComponent<T>();
            SceneKit.Wire(pickUp);
            go.transform.position = Player.transform.position;
            go.SetActive(true);
            Engine.Step();
            return pickUp;
        }
    }

    public class CombatTests : GameTest
    {
        [Fact]
        public void MeleeHitKillsZombieAndPaysCash()
        {
            CombatRig.Build();
            UdZombie zombie = CombatRig.Zombie(E_ZombieType.Regular, 1);

            CombatRig.Game.AttackZombie(zombie, 1, false, null, E_DamageType.Weapon);

            Assert.IsType<UdDeadState>(zombie.State);
            Assert.Equal(1, CombatRig.Score.ZombieThisRunKilled);
            Assert.Equal(1, CombatRig.Score.RunCash);
        }

        [Fact]
        public void ArmouredZombieTakesAHitBeforeDying()
        {
            CombatRig.Build();
            UdZombie zombie = CombatRig.Zombie(E_ZombieType.Armor, 2);

            CombatRig.Game.AttackZombie(zombie, 1, false, null, E_DamageType.Weapon);
            Assert.IsType<UdSmashedState>(zombie.State);
            Assert.Equal(0, CombatRig.Score.ZombieThisRunKilled);

            CombatRig.Game.AttackZombie(zombie, 1, false, null, E_DamageType.Weapon);
            Assert.IsType<UdDeadState>(zombie.State);
            Assert.Equal(1, CombatRig.Score.ZombieThisRunKilled);
        }

        [Fact]
        public void DoubleKillCountsTwiceAndPaysDouble()
        {
            CombatRig.Build();
            CombatRig.Score.BeginDoubleKill();

            CombatRig.Game.AttackZombie(CombatRig.Zombie(E_ZombieType.Regular, 1), 1, false, null, E_DamageType.Weapon);

            Assert.Equal(2, CombatRig.Score.ZombieThisRunKilled);
            Assert.Equal(2, CombatRig.Score.RunCash);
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
            var go = new GameObject("Spawner");
            go.SetActive(false);
            UdZombieSpawner spawner = go.AddComponent<UdZombieSpawner>();
            SceneKit.Set(spawner, "_zombieType", type);
            go.SetActive(true);
            Engine.Step();

            UdZombie zombie = UnityEngine.Object.FindObjectsOfType<UdZombie>()[0];
            Assert.Same(spawner, zombie.spawner);
            Assert.Equal(type, zombie.ZombieType);
            Assert.Equal(health, zombie.Health);
            Assert.Same(EsLevelManager.Instance.WorldParent, zombie.transform.parent);
        }

        // A survived bite starts the beaten cooldown: a second zombie at once is switched off unfought;
        // after it, a bite at 1 health kills the player, and later zombies are switched off too.
        [Fact]
        public void BiteHurtsThenCooldownSparesThenLastBiteKills()
        {
            CombatRig.Build();
            CombatRig.Gun(1);
            SceneKit.Set(CombatRig.Player, "_currentHealth", 2);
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
            Assert.Equal(0, CombatRig.Score.ZombieThisRunKilled);
        }

        [Fact]
        public void CashPickupPaysCashToAddTimesCharacterBonus()
        {
            CombatRig.Build(data => SceneKit.Set(data.GameplaySettings, "_cashToAdd", 10));
            CombatRig.Game.currentCharacterSettings.BonusType = UdCharacterSettings.CharacterBonusType.COIN_COLLECTED_MULTIPLIER;
            CombatRig.Game.currentCharacterSettings.BonusAmount = 1.5f;

            CombatRig.PickUp<UdCashPickUp>();

            Assert.Equal(15, CombatRig.Score.RunCash);
        }

        // PLAYER_MOVED (sent by the player physics each step) scores metres at the player's multiplier.
        [Fact]
        public void DistanceScoresPerMeterAtTheMultiplier()
        {
            CombatRig.Build(data => SceneKit.Set(data.GameplaySettings, "_scorePerMeter", 2f));
            UdPlayerData.Instance.ScoreMultiplier = 150;

            KoEvents.DispatchEvent("PLAYER_MOVED", CombatRig.Player.gameObject, 100f, 1f);

            Assert.Equal(100f, CombatRig.Score.TotalDistanceTraveled);
            Assert.Equal(300, CombatRig.Score.FinalScore());
        }
    }
}
