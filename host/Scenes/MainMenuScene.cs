// The "Main Menu" scene: the menu canvas (landing page, store, character select, popups) and the run HUD.
using PrideLin;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class MainMenuScene
    {
        public const string Name = "Main Menu";

        public static void Build()
        {
            var scene = new SceneKit();

            SceneKit.Add<EventSystem>(scene.Root("EventSystem"));

            // The zombies chasing the player, with their camera (the scene's instance of the prefab).
            SceneKit.Place(Resources.Load<GameObject>("Prefabs/ChasingZombies"), scene.Root("ChasingZombies"));

            // The menu canvas; the HUD destroys it when a run starts, so its singletons live with this scene only.
            GameObject menu = scene.Root("MainMenu");
            SceneKit.Add<RectTransform>(menu);
            SceneKit.Add<Canvas>(menu);
            UdMainMenu mainMenu = SceneKit.Add<UdMainMenu>(menu);
            SceneKit.Set(mainMenu, "_isSingle", false);
            UdPopupManager popups = SceneKit.Add<UdPopupManager>(menu);
            SceneKit.Set(popups, "_isSingle", false);
            SetPopupPrefabs(popups);

            // The landing page wakes when the level starts and the menu swaps to it.
            GameObject landing = SceneKit.Child(menu, "LandingPage", false);
            LandingPage page = SceneKit.Add<LandingPage>(landing);
            GameObject highscore = SceneKit.Child(landing, "Highscore");
            SceneKit.Set(page, "highscore", highscore);
            GameObject highscoreText = SceneKit.Child(highscore, "HighscoreText");
            SceneKit.Add<Text>(highscoreText);
            SceneKit.Set(page, "highscoreText", SceneKit.Add<KoLocalizedString>(highscoreText));
            SceneKit.Set(page, "wheelButton", SceneKit.ButtonNamed(landing, "WheelButton"));
            SceneKit.Set(page, "spinButton", SceneKit.ButtonNamed(landing, "SpinButton"));
            SceneKit.Wire(page);
            GameObject store = SceneKit.Child(menu, "Store", false);
            SceneKit.Set(mainMenu, "_menus", new[] { landing, store });

            GameObject select = SceneKit.Child(menu, "CharacterSelect");
            UdCharacterSelect characterSelect = SceneKit.Add<UdCharacterSelect>(select);
            SceneKit.Set(characterSelect, "characterContainer", SceneKit.Child(select, "CharacterContainer").transform);
            SceneKit.Set(characterSelect, "menuBar", SceneKit.Child(select, "MenuBar"));

            GameObject closeGame = SceneKit.Child(menu, "CloseGame", false);
            CloseGameScreen closeScreen = SceneKit.Add<CloseGameScreen>(closeGame);
            SceneKit.ButtonNamed(closeGame, "QuitYes").onClick.AddListener(closeScreen.CloseGame);
            SceneKit.ButtonNamed(closeGame, "QuitNo").onClick.AddListener(closeScreen.Close);
            mainMenu.closeGame = closeGame;
            mainMenu.shopButton = SceneKit.ButtonNamed(menu, "ShopButton");
            mainMenu.shopButton.onClick.AddListener(() => mainMenu.SwapMenu(E_MainMenuScreen.Store));
            SceneKit.Wire(mainMenu);

            // The run HUD stays for the run and the end-run panels.
            GameObject hud = scene.Root("Hud");
            SceneKit.Add<RectTransform>(hud);
            SceneKit.Add<Canvas>(hud);
            UdHudManager hudManager = SceneKit.Add<UdHudManager>(hud);
            SceneKit.Set(hudManager, "_isSingle", false);
            SceneKit.Set(hudManager, "_popupManagerPrefab", Resources.Load<GameObject>("Prefabs/UI/PopupManager"));
            SceneKit.Set(hudManager, "_humanHudTutorialPrefab", Resources.Load<GameObject>("Prefabs/UI/HumanTutorial"));
            SceneKit.Set(hudManager, "_zombieHudTutorialPrefab", Resources.Load<GameObject>("Prefabs/UI/ZombieTutorial"));
            SceneKit.Set(hudManager, "_floatingTextPool", BootstrapScene.Pool(hud, "Prefabs/UI/FloatingText", 2));
            SceneKit.Set(hudManager, "_floatingVest", BootstrapScene.Pool(hud, "Prefabs/UI/FloatingVest", 1));
            GameObject checkpoint = SceneKit.Child(hud, "CheckpointPanel");
            UdCheckpointPanel checkpointPanel = SceneKit.Add<UdCheckpointPanel>(checkpoint);
            SceneKit.Set(checkpointPanel, "_panels", new UdPanelBase[]
            {
                SceneKit.Add<UdMissionsPanel>(SceneKit.Child(checkpoint, "MissionsPanel")),
                SceneKit.Add<UdCheckpointRewardPanel>(SceneKit.Child(checkpoint, "RewardPanel"))
            });
            SceneKit.Set(checkpointPanel, "_shopPanel", SceneKit.Add<UdCheckpointShopPanel>(SceneKit.Child(checkpoint, "ShopPanel")));
            foreach (UdPanelBase panel in checkpoint.GetComponentsInChildren<UdPanelBase>(true))
            {
                SceneKit.Wire(panel);
            }
            SceneKit.Set(hudManager, "_checkpointPanel", checkpointPanel);
            SceneKit.Wire(hudManager);
            // The end-run and save-me panels show only when a run ends.
            foreach (string panel in new[] { "_endRunPanel", "_zombieEndRunPanel", "_saveMePanel" })
            {
                ((Component)SceneKit.Get(hudManager, panel)).gameObject.SetActive(false);
            }

            scene.Done();
        }

        // The popup prefabs, from Resources/Prefabs/Popups/<field name>.
        public static void SetPopupPrefabs(UdPopupManager popups)
        {
            foreach (string field in new[] { "redeemScreenPrefab", "conflictScreenPrefab", "purchaseInProgressPrefab", "purchaseFailedPrefab",
                "purchaseSucceededPrefab", "ratePrefab", "simpleWaitPopup", "purchaseCoinPack" })
            {
                SceneKit.Set(popups, field, Resources.Load<GameObject>("Prefabs/Popups/" + field));
            }
        }
    }
}
