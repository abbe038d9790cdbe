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
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Player"));
            Engine.Step();
            ((UdScoreUI)SceneKit.Get(hud, "_score")).StartRun();
            Score.StartRun();
            Score.Enabled = true;
            UdPlayerData.Instance.BaseCreditMultiplier = 1;
            SceneKit.Set(game, "_currentGameState", E_GameState.Run);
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
    }
}
