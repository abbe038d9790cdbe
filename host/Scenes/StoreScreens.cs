// The "Main Menu" scene's store: the store page (tabs of the shop data's entries, the upgrade panels, the coin balance),
// the character and van screen it opens, and the landing page's coin balance and showcase offer button.
using System;
using System.Collections.Generic;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class StoreScreens
    {
        // The store's tab pages, in the order of UdStoreMenu's categories (Currency, Upgrades, Extra).
        private static readonly string[] Tabs = { "Currency", "Upgrades", "Extra" };

        public static void Build(GameObject menu, UdMainMenu mainMenu, LandingPage page, GameObject store, UdCharacterSelect select)
        {
            // The landing page's readouts (shown once the tutorial is done) hold the coin balance.
            CashReadout((GameObject)SceneKit.Get(page, "_readouts"), "Coins");
            // The showcase offer button opens the offer's popup; the page shows it only while an offer is active.
            GameObject showcase = ((Image)SceneKit.Get(page, "menuShowcaseButton")).gameObject;
            SceneKit.Add<Button>(showcase).onClick.AddListener(page.OnClickMenuShowcaseButton);

            UdStoreMenu storeMenu = SceneKit.Add<UdStoreMenu>(store);
            CashReadout(store, "StoreCoins");
            var tabs = new GameObject[Tabs.Length];
            var buttons = new Button[Tabs.Length];
            for (int i = 0; i < Tabs.Length; i++)
            {
                int index = i;
                buttons[i] = SceneKit.ButtonNamed(store, Tabs[i] + "Tab");
                buttons[i].onClick.AddListener(() => storeMenu.ChangeTab(index));
                // The menu switches the tab page three levels above its content.
                GameObject scroll = SceneKit.Child(SceneKit.Child(store, Tabs[i] + "Page"), "Scroll");
                tabs[i] = SceneKit.Child(SceneKit.Child(scroll, "Viewport"), "Content");
            }
            SceneKit.Set(storeMenu, "_tabs", tabs);
            SceneKit.Set(storeMenu, "_tabRing", new GameObject[0]);
            storeMenu.shopButtons = buttons;
            storeMenu.categoryPrefab = Resources.Load<GameObject>("UI/Store/ShopCategory");
            storeMenu.singleItemPrefab = storeMenu.promotionalItemPrefab = Resources.Load<GameObject>("UI/Store/ShopEntry");
            storeMenu.tierItemPrefab = Resources.Load<GameObject>("UI/Store/ShopEntryTier");
            // Opening the store clicks the menu's shop button: the upgrades tab, which the store opens on.
            mainMenu.shopButton = buttons[1];
            foreach (E_StoreItem item in Enum.GetValues(typeof(E_StoreItem)))
            {
                Upgrade(tabs[1], item);
            }

            CharacterScreen(menu, store, select, page.gameObject);
        }

        private static void CashReadout(GameObject parent, string name)
        {
            Text text = SceneKit.Label(parent, name);
            SceneKit.Set(SceneKit.Add<UdCashReadout>(text.gameObject), "text", text);
        }

        // A permanent upgrade of the main store: name, five level bars, the buy button with its cost, the max panel.
        private static void Upgrade(GameObject parent, E_StoreItem item)
        {
            GameObject go = SceneKit.Child(parent, item + "Upgrade");
            go.SetActive(false);
            UdUpgradePanel panel = SceneKit.Add<UdUpgradePanel>(go);
            SceneKit.Label(go, item + "Name", item.ToString());
            Button buy = SceneKit.ButtonNamed(go, item + "Buy");
            SceneKit.Set(panel, "_buyButton", buy);
            SceneKit.Set(panel, "_costText", SceneKit.Label(buy.gameObject, item + "Cost"));
            var bars = new Image[5];
            for (int i = 0; i < bars.Length; i++)
            {
                bars[i] = SceneKit.Add<Image>(SceneKit.Child(go, "Level" + (i + 1)));
            }
            SceneKit.Set(panel, "_upgradeBars", bars);
            GameObject max = SceneKit.Child(go, item + "Max", false);
            SceneKit.Label(max, "Label", "MAX");
            SceneKit.Set(panel, "_maxPanel", max);
            SceneKit.Set(panel, "_canvasGroup", SceneKit.Add<CanvasGroup>(go));
            SceneKit.Set(panel, "_isPermanentUpgrade", true);
            SceneKit.Set(panel, "_storeItem", item);
            SceneKit.Set(panel, "activeColor", Color.white);
            SceneKit.Set(panel, "inactiveColor", new Color(0.5f, 0.5f, 0.5f, 1f));
            go.SetActive(true);
        }

        // The character and van screen: the store's characters button opens it in place of the store and the menu's
        // carousel; its close button goes home, its back button to the store.
        private static void CharacterScreen(GameObject menu, GameObject store, UdCharacterSelect select, GameObject landing)
        {
            // The screen's render camera, found by name.
            SceneKit.Add<Camera>(SceneKit.Child(menu, "SelectCan")).enabled = false;
            GameObject go = SceneKit.Child(menu, "CharacterScreen", false);
            CharacterSelectScreen screen = SceneKit.Add<CharacterSelectScreen>(go);
            screen.selector = select;
            screen.store = store;
            screen.characterContainer = select.gameObject;
            screen.objectsToTurnOn = new List<GameObject> { landing, select.gameObject };
            screen.objectsToTurnOff = new List<GameObject> { go };
            SceneKit.ButtonNamed(store, "CharactersButton").onClick.AddListener(() =>
            {
                store.SetActive(false);
                select.gameObject.SetActive(false);
                go.SetActive(true);
            });
            SceneKit.ButtonNamed(go, "CharacterScreenClose").onClick.AddListener(screen.Close);
            SceneKit.ButtonNamed(go, "CharacterScreenBack").onClick.AddListener(screen.CloseToStore);
            screen.buttonPrefab = Resources.Load<GameObject>("UI/Store/CharacterButton");
            screen.vanButtonPrefab = Resources.Load<GameObject>("UI/Store/VanPartButton");
            screen.container = SceneKit.Child(go, "Carousel");
            screen.carouselScrollRect = SceneKit.Add<ScrollRect>(go);
            SceneKit.Set(screen.carouselScrollRect, "m_Content", screen.container.GetComponent<RectTransform>());
            screen.characterScreenFace = SceneKit.Add<Image>(SceneKit.Child(go, "Face"));

            // The two panels and their buttons: characters, then the van.
            string[] panels = { "Characters", "Van" };
            screen.panels = new GameObject[panels.Length];
            screen.panelButtons = new Image[panels.Length];
            for (int i = 0; i < panels.Length; i++)
            {
                int index = i;
                screen.panels[i] = SceneKit.Child(go, panels[i] + "Panel", i == 0);
                Button button = SceneKit.ButtonNamed(go, panels[i] + "PanelButton");
                button.onClick.AddListener(() => screen.ChangePanel(index));
                screen.panelButtons[i] = button.image;
            }

            // The characters panel: name, ability, gun, token count, and the select button whose label panels say
            // select, buy (coins or tokens), in-app pack or unavailable; the selected panel shows in its place.
            GameObject characters = screen.panels[0];
            screen.characterName = SceneKit.Label(characters, "CharacterScreenName");
            screen.ability1 = SceneKit.Label(characters, "Ability1");
            screen.ability2 = SceneKit.Label(characters, "Ability2");
            screen.weapon = SceneKit.Label(characters, "Weapon");
            screen.ability1Icon = SceneKit.Add<Image>(SceneKit.Child(characters, "Ability1Icon"));
            screen.ability2Icon = SceneKit.Add<Image>(SceneKit.Child(characters, "Ability2Icon"));
            screen.weaponIcon = SceneKit.Add<Image>(SceneKit.Child(characters, "WeaponIcon"));
            screen.tokenContainer = SceneKit.Child(characters, "Tokens");
            screen.tokenImage = SceneKit.Add<Image>(SceneKit.Child(screen.tokenContainer, "TokenIcon"));
            screen.tokenCount = SceneKit.Label(screen.tokenContainer, "TokenCount");
            screen.selectButton = SceneKit.ButtonNamed(characters, "SelectCharacterButton");
            screen.selectButton.onClick.AddListener(screen.SelectButton);
            GameObject selectButton = screen.selectButton.gameObject;
            screen.selectPanel = SceneKit.Label(selectButton, "SelectLabel", "SELECT").gameObject;
            screen.purchasePanel = SceneKit.Child(selectButton, "Purchase");
            screen.cost = Cost(screen.purchasePanel, "CharacterCost");
            screen.iapPanel = SceneKit.Child(selectButton, "Pack");
            screen.packCostText = SceneKit.Label(screen.iapPanel, "PackCost");
            screen.packText = SceneKit.Label(screen.iapPanel, "PackText");
            screen.packIcon = SceneKit.Add<Image>(SceneKit.Child(screen.iapPanel, "PackIcon"));
            screen.unavailablePanel = SceneKit.Label(selectButton, "UnavailableLabel", "UNAVAILABLE").gameObject;
            screen.selectedPanel = SceneKit.Label(characters, "SelectedLabel", "SELECTED").gameObject;

            // The van panel: the equipped part of each kind with its stat, the part categories, and the select button
            // (buy for coins or tokens, in-app pack, unavailable); the selected panel shows in its place.
            GameObject van = screen.panels[1];
            screen.armourImage = SceneKit.Add<Image>(SceneKit.Child(van, "ArmourImage"));
            screen.gunImage = SceneKit.Add<Image>(SceneKit.Child(van, "GunImage"));
            screen.tireImage = SceneKit.Add<Image>(SceneKit.Child(van, "TireImage"));
            screen.armourName = SceneKit.Label(van, "ArmourName");
            screen.gunName = SceneKit.Label(van, "GunName");
            screen.tireName = SceneKit.Label(van, "TireName");
            screen.armourReadout = SceneKit.Label(van, "ArmourStat");
            screen.damageReadout = SceneKit.Label(van, "GunStat");
            screen.speedReadout = SceneKit.Label(van, "TireStat");
            string[] categories = Enum.GetNames(typeof(E_MurderVanPartType));
            screen.categoryButtons = new Image[categories.Length];
            for (int i = 0; i < categories.Length; i++)
            {
                int index = i;
                Button button = SceneKit.ButtonNamed(van, categories[i] + "Parts");
                button.onClick.AddListener(() => screen.ChangeVanCategory(index));
                screen.categoryButtons[i] = button.image;
            }
            screen.vanSelectButton = SceneKit.ButtonNamed(van, "SelectPartButton");
            screen.vanSelectButton.onClick.AddListener(screen.SelectButton);
            GameObject vanSelect = screen.vanSelectButton.gameObject;
            screen.vanSelectPanel = SceneKit.Label(vanSelect, "EquipLabel", "EQUIP").gameObject;
            screen.vanPurchasePanel = SceneKit.Child(vanSelect, "PartPurchase");
            screen.vanCost = Cost(screen.vanPurchasePanel, "PartCost");
            screen.vanIapPanel = SceneKit.Child(vanSelect, "PartPack");
            screen.vanCostText = SceneKit.Label(screen.vanIapPanel, "PartPackCost");
            screen.vanPackImage = SceneKit.Add<Image>(SceneKit.Child(screen.vanIapPanel, "PartPackIcon"));
            screen.vanUnavailablePanel = SceneKit.Label(vanSelect, "PartUnavailableLabel", "UNAVAILABLE").gameObject;
            screen.vanSelected = SceneKit.Label(van, "EquippedLabel", "EQUIPPED").gameObject;
        }

        // A price with its currency icon; a token price shows the icon of its character's token.
        private static UdCostComponent Cost(GameObject parent, string name)
        {
            UdCostComponent cost = SceneKit.Add<UdCostComponent>(parent);
            SceneKit.Set(cost, "costLabel", SceneKit.Label(parent, name));
            SceneKit.Set(cost, "costIcon", SceneKit.Add<Image>(SceneKit.Child(parent, name + "Icon")));
            SceneKit.Set(cost, "tokenPairs", new List<UdCostComponent.TokenPair> { new UdCostComponent.TokenPair { characterName = "Hipster" } });
            return cost;
        }
    }
}
