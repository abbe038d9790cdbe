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
            // The Curved World bend; the game points its pivot at the main camera when a level starts.
            SceneKit.Add<VacuumShaders.CurvedWorld.CurvedWorld_Controller>(scene.Root("CurvedWorld"));

            // The menu canvas; the HUD destroys it when a run starts, so its singletons live with this scene only.
            GameObject menu = scene.CanvasRoot("MainMenu");
            UdMainMenu mainMenu = SceneKit.Add<UdMainMenu>(menu);
            SceneKit.Set(mainMenu, "_isSingle", false);
            SceneKit.Place(Resources.Load<GameObject>("Prefabs/UI/PopupManager"), menu);

            // The landing page wakes when the level starts and the menu swaps to it.
            GameObject landing = SceneKit.Child(menu, "LandingPage", false);
            LandingPage page = SceneKit.Add<LandingPage>(landing);
            // The buttons back to the landing page register it with the HUD's back-button stack, where it stays (the back key
            // there asks to quit) over the screens closed by their buttons.
            UdCloserAssigner home = SceneKit.Closer(landing);
            GameObject highscore = SceneKit.Child(landing, "Highscore");
            SceneKit.Set(page, "highscore", highscore);
            // The label sits beside the highscore panel: the page looks it up again after hiding the panel for a zero score.
            GameObject highscoreText = SceneKit.Child(landing, "HighscoreText");
            SceneKit.Add<Text>(highscoreText);
            SceneKit.Set(page, "highscoreText", SceneKit.Add<KoLocalizedString>(highscoreText));
            SceneKit.Set(page, "wheelButton", SceneKit.ButtonNamed(landing, "WheelButton"));
            SceneKit.Set(page, "spinButton", SceneKit.ButtonNamed(landing, "SpinButton"));
            ProgressScreens.Menu(menu, landing, page);
            SceneKit.Wire(page);
            GameObject store = SceneKit.Child(menu, "Store", false);
            SceneKit.Set(mainMenu, "_menus", new[] { landing, store });
            SettingsScreens.Build(menu, landing);

            GameObject select = SceneKit.Child(menu, "CharacterSelect");
            UdCharacterSelect characterSelect = SceneKit.Add<UdCharacterSelect>(select);
            SceneKit.Set(characterSelect, "characterContainer", SceneKit.Child(select, "CharacterContainer").transform);
            SceneKit.Set(characterSelect, "menuBar", SceneKit.Child(select, "MenuBar"));

            GameObject closeGame = SceneKit.Child(menu, "CloseGame", false);
            CloseGameScreen closeScreen = SceneKit.Add<CloseGameScreen>(closeGame);
            SceneKit.ButtonNamed(closeGame, "QuitYes").onClick.AddListener(closeScreen.CloseGame);
            SceneKit.ButtonNamed(closeGame, "QuitNo").onClick.AddListener(closeScreen.Close);
            mainMenu.closeGame = closeGame;
            // The settings' clear-save screen: its button restarts the game through "Cobble" with the saves reset.
            GameObject clearSave = SceneKit.Child(menu, "ClearSave");
            SceneKit.ButtonNamed(clearSave, "ClearSaveButton").onClick.AddListener(SceneKit.Add<ClearSaveScreen>(clearSave).ClearSave);
            // The shop button opens the store and the store's back button returns to the landing page. SwapMenu(Store)
            // itself clicks the menu's shopButton, so that one is the store's own tab button (a swap there would recurse).
            SceneKit.ButtonNamed(menu, "ShopButton").onClick.AddListener(() => mainMenu.SwapMenu(E_MainMenuScreen.Store));
            // The back button's transition is also the store's close on the HUD's back-button stack.
            Button storeBack = SceneKit.ButtonNamed(store, "StoreBack");
            UdPanelTransitionButton toLanding = SettingsScreens.Transition(storeBack, landing, store);
            toLanding.autoAssignListener = false;
            storeBack.onClick.AddListener(toLanding.ShowSettings);
            storeBack.onClick.AddListener(home.AssignClose);
            StoreScreens.Build(menu, mainMenu, page, store, characterSelect, SceneKit.Closer(store, (toLanding, "ShowSettings"), (home, "AssignClose")));
            SceneKit.Wire(mainMenu);

            // The run HUD stays for the run and the end-run panels.
            GameObject hud = scene.CanvasRoot("Hud");
            UdHudManager hudManager = SceneKit.Add<UdHudManager>(hud);
            SceneKit.Set(hudManager, "_isSingle", false);
            SceneKit.Set(hudManager, "_popupManagerPrefab", Resources.Load<GameObject>("Prefabs/UI/PopupManager"));
            SceneKit.Set(hudManager, "_humanHudTutorialPrefab", Resources.Load<GameObject>("Prefabs/UI/HumanTutorial"));
            SceneKit.Set(hudManager, "_zombieHudTutorialPrefab", Resources.Load<GameObject>("Prefabs/UI/ZombieTutorial"));
            SceneKit.Set(hudManager, "_floatingTextPool", SceneKit.Pool(hud, "Prefabs/UI/FloatingText", 2));
            SceneKit.Set(hudManager, "_floatingVest", SceneKit.Pool(hud, "Prefabs/UI/FloatingVest", 1));
            GameObject checkpoint = SceneKit.Child(hud, "CheckpointPanel");
            UdCheckpointPanel checkpointPanel = SceneKit.Add<UdCheckpointPanel>(checkpoint);
            // Each checkpoint screen steps on with its continue button; the shop's close button ends shopping.
            UdMissionsPanel missions = Missions(checkpoint, "MissionsPanel", checkpointPanel);
            Button missionsContinue = SceneKit.ButtonNamed(missions.gameObject, "MissionsContinue");
            SceneKit.Set(missions, "_continueButton", missionsContinue);
            missions.continueButton = missionsContinue.gameObject;
            missionsContinue.onClick.AddListener(missions.Continue);
            ProgressScreens.Claim(missions);
            UdCheckpointRewardPanel reward = SceneKit.Add<UdCheckpointRewardPanel>(SceneKit.Child(checkpoint, "RewardPanel"));
            SceneKit.ButtonNamed(reward.gameObject, "RewardContinue").onClick.AddListener(checkpointPanel.ContinueCP);
            SceneKit.Set(checkpointPanel, "_panels", new UdPanelBase[] { missions, reward });
            UdCheckpointShopPanel shop = SceneKit.Add<UdCheckpointShopPanel>(SceneKit.Child(checkpoint, "ShopPanel"));
            SceneKit.ButtonNamed(shop.gameObject, "ShopClose").onClick.AddListener(checkpointPanel.Close);
            SetShopItems(shop);
            SceneKit.Set(checkpointPanel, "_shopPanel", shop);
            foreach (UdPanelBase panel in checkpoint.GetComponentsInChildren<UdPanelBase>(true))
            {
                SceneKit.Wire(panel);
            }
            SceneKit.Set(hudManager, "_checkpointPanel", checkpointPanel);
            // The pause button in the HUD and the resume button of the pause menu both toggle the pause.
            Button pause = SceneKit.ButtonNamed(hud, "PauseButton");
            SceneKit.Add<UdPauseButton>(pause.gameObject);
            SceneKit.Set(hudManager, "_pauseButton", SceneKit.Add<CanvasGroup>(pause.gameObject));
            SceneKit.Set(hudManager, "_pauseButtonGO", pause.gameObject);
            GameObject pauseMenu = SceneKit.Child(hud, "PauseMenu", false);
            SceneKit.Add<UdPauseButton>(SceneKit.ButtonNamed(pauseMenu, "ResumeButton").gameObject);
            SceneKit.Set(hudManager, "_pauseMenu", pauseMenu);
            // The pause menu's missions panel lists the missions with the same tab prefab.
            UdMissionsPanel pauseMissions = Missions(hud, "PauseMissionsPanel", checkpointPanel);
            SceneKit.Wire(pauseMissions);
            SceneKit.Set(hudManager, "_pauseMissionsPanel", pauseMissions);
            SceneKit.Wire(hudManager);
            RunHudNesting.Nest(hudManager);
            // The flash is a coloured screen overlay: the HUD tints its Image.
            SceneKit.Add<Image>(((Component)SceneKit.Get(hudManager, "_flash")).gameObject);
            // The zombie HUD's brain meter pulses through its container's Animator when a human is eaten.
            SceneKit.Add<Animator>((GameObject)SceneKit.Get(SceneKit.Get(hudManager, "_hudZombie"), "brainometerContainer"));
            // The end-run panel's buttons go back to the menu, the second straight into a new run.
            UdEndRunPanel endRun = (UdEndRunPanel)SceneKit.Get(hudManager, "_endRunPanel");
            ((Button)SceneKit.Get(endRun, "_homeButton")).onClick.AddListener(() => hudManager.ReturnToMainMenu(false));
            ((Button)SceneKit.Get(endRun, "_playAgainButton")).onClick.AddListener(() => hudManager.ReturnToMainMenu(true));
            // Its doubler button buys the coin doubler.
            GameObject doubler = (GameObject)SceneKit.Get(endRun, "_doubleCoinButton");
            SceneKit.Add<Image>(doubler);
            SceneKit.Add<Button>(doubler).onClick.AddListener(endRun.PurchaseCoinDoubler);
            SceneKit.TapSound(doubler);
            // The end-run and save-me panels show only when a run ends.
            foreach (string panel in new[] { "_endRunPanel", "_zombieEndRunPanel", "_saveMePanel" })
            {
                ((Component)SceneKit.Get(hudManager, panel)).gameObject.SetActive(false);
            }

            scene.Done();
        }

        // A missions panel listing the missions in tabs of the mission tab prefab.
        private static UdMissionsPanel Missions(GameObject parent, string name, UdCheckpointPanel checkpointPanel)
        {
            UdMissionsPanel missions = SceneKit.Add<UdMissionsPanel>(SceneKit.Child(parent, name));
            missions.cpPanel = checkpointPanel;
            SceneKit.Set(missions, "missionTab", Resources.Load<GameObject>("UI/MissionTab"));
            SceneKit.Set(missions, "_missionPanel", SceneKit.Child(missions.gameObject, "Tabs").transform);
            return missions;
        }

        // One store item per E_CheckpointPowerups, in its order, with a buy button named "<item>Buy".
        private static void SetShopItems(UdCheckpointShopPanel shop)
        {
            var items = new System.Collections.Generic.List<GameObject>();
            var buys = new System.Collections.Generic.List<UdItemToBuyBase>();
            foreach (string kind in System.Enum.GetNames(typeof(UdCheckpointShopPanel.E_CheckpointPowerups)))
            {
                GameObject item = SceneKit.Child(shop.gameObject, kind + "Item");
                Button buy = SceneKit.ButtonNamed(item, kind + "Buy");
                UdItemToBuyBase toBuy = kind == "Weapon" ? SceneKit.Add<UdStoreWeapon>(item) : kind == "Wheels" ? SceneKit.Add<UdStoreSpecialWeapon>(item)
                    : kind == "Ammo" || kind == "Random" ? null : (UdItemToBuyBase)SceneKit.Add<UdStorePowerUp>(item);
                if (toBuy is UdStorePowerUp)
                {
                    SceneKit.Set(toBuy, "_powerUpType", System.Enum.Parse(typeof(E_PowerUpType), kind));
                }
                if (toBuy != null)
                {
                    SceneKit.Set(toBuy, "_buyButton", buy);
                    SceneKit.Wire(toBuy);
                    buys.Add(toBuy);
                }
                else if (kind == "Ammo")
                {
                    SceneKit.Set(shop, "_ammoButton", buy);
                    UdBuyAmmoPackButton ammo = SceneKit.Add<UdBuyAmmoPackButton>(item);
                    SceneKit.Set(ammo, "_buyButton", buy);
                    SceneKit.Wire(ammo);
                }
                items.Add(item);
            }
            SceneKit.Set(shop, "_storeItems", items.ToArray());
            SceneKit.Set(shop, "_powerupButtons", buys.ToArray());
        }
    }
}
