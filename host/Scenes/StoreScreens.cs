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

        public static void Build(GameObject menu, UdMainMenu mainMenu, LandingPage page, GameObject store, UdCharacterSelect select,
            UdCloserAssigner storeCloser)
        {
            // The landing page's readouts (shown once the tutorial is done) hold the coin balance.
            CashReadout((GameObject)SceneKit.Get(page, "_readouts"), "MenuCoins");
            // The showcase offer button opens the offer's popup; the page shows it only while an offer is active.
            GameObject showcase = ((Image)SceneKit.Get(page, "menuShowcaseButton")).gameObject;
            SceneKit.Add<Button>(showcase).onClick.AddListener(page.OnClickMenuShowcaseButton);
            SceneKit.TapSound(showcase);

            UdStoreMenu storeMenu = SceneKit.Add<UdStoreMenu>(store);
            CashReadout(store, "StoreCoins");
            storeMenu.shopButtons = IndexButtons(store, Tabs, "Tab", storeMenu.ChangeTab);
            // The menu switches the tab page three levels above its content.
            GameObject[] tabs = Array.ConvertAll(Tabs, tab => SceneKit.Child(SceneKit.Child(SceneKit.Child(SceneKit.Child(store, tab + "Page"), "Scroll"),
                "Viewport"), "Content"));
            SceneKit.Set(storeMenu, "_tabs", tabs);
            SceneKit.Set(storeMenu, "_tabRing", new GameObject[0]);
            storeMenu.categoryPrefab = Resources.Load<GameObject>("UI/Store/ShopCategory");
            storeMenu.singleItemPrefab = storeMenu.promotionalItemPrefab = Resources.Load<GameObject>("UI/Store/ShopEntry");
            storeMenu.tierItemPrefab = Resources.Load<GameObject>("UI/Store/ShopEntryTier");
            // Opening the store clicks the menu's shop button: the upgrades tab, which the store opens on; it registers the
            // store with the HUD's back-button stack.
            mainMenu.shopButton = storeMenu.shopButtons[1];
            mainMenu.shopButton.onClick.AddListener(storeCloser.AssignClose);
            foreach (E_StoreItem item in Enum.GetValues(typeof(E_StoreItem)))
            {
                Upgrade(tabs[1], item);
            }

            CharacterScreen(menu, store, select, page.gameObject, storeCloser);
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
        // carousel; its close button goes home, its back button (and the back key) to the store, each registering the
        // screen it shows with the HUD's back-button stack.
        private static void CharacterScreen(GameObject menu, GameObject store, UdCharacterSelect select, GameObject landing,
            UdCloserAssigner storeCloser)
        {
            // The screen's render camera, found by name.
            SceneKit.Add<Camera>(SceneKit.Child(menu, "SelectCan")).enabled = false;
            GameObject go = SceneKit.Child(menu, "CharacterScreen", false);
            CharacterSelectScreen screen = SceneKit.Add<CharacterSelectScreen>(go);
            CashReadout(go, "CharacterScreenCoins");
            screen.selector = select;
            screen.store = store;
            screen.characterContainer = select.gameObject;
            screen.objectsToTurnOn = new List<GameObject> { landing, select.gameObject };
            screen.objectsToTurnOff = new List<GameObject> { go };
            Button open = SceneKit.ButtonNamed(store, "CharactersButton");
            open.onClick.AddListener(() =>
            {
                store.SetActive(false);
                select.gameObject.SetActive(false);
                go.SetActive(true);
            });
            open.onClick.AddListener(SceneKit.Closer(go, (screen, "CloseToStore"), (storeCloser, "AssignClose")).AssignClose);
            Button close = SceneKit.ButtonNamed(go, "CharacterScreenClose");
            close.onClick.AddListener(screen.Close);
            close.onClick.AddListener(landing.GetComponent<UdCloserAssigner>().AssignClose);
            Button back = SceneKit.ButtonNamed(go, "CharacterScreenBack");
            back.onClick.AddListener(screen.CloseToStore);
            back.onClick.AddListener(storeCloser.AssignClose);
            screen.buttonPrefab = Resources.Load<GameObject>("UI/Store/CharacterButton");
            screen.vanButtonPrefab = Resources.Load<GameObject>("UI/Store/VanPartButton");
            screen.container = SceneKit.Child(go, "Carousel");
            screen.carouselScrollRect = SceneKit.Add<ScrollRect>(go);
            SceneKit.Set(screen.carouselScrollRect, "m_Content", screen.container.GetComponent<RectTransform>());
            screen.characterScreenFace = SceneKit.Add<Image>(SceneKit.Child(go, "Face"));

            // The two panels and their buttons: characters, then the van.
            string[] panels = { "Characters", "Van" };
            screen.panels = Array.ConvertAll(panels, panel => SceneKit.Child(go, panel + "Panel", panel == panels[0]));
            screen.panelButtons = Array.ConvertAll(IndexButtons(go, panels, "PanelButton", screen.ChangePanel), button => button.image);

            // The characters panel: name, ability, gun, token count, the select button; the selected panel shows in its place.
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
            GameObject pack = SelectButton(screen, characters, "SelectCharacterButton", "Character", "SELECT",
                "selectButton", "selectPanel", "purchasePanel", "cost", "iapPanel", "packCostText", "packIcon", "unavailablePanel");
            screen.packText = SceneKit.Label(pack, "PackText");
            screen.selectedPanel = SceneKit.Label(characters, "SelectedLabel", "SELECTED").gameObject;

            // The van panel: the equipped part of each kind with its stat, the part categories, the select button; the
            // selected panel shows in its place.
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
            screen.categoryButtons = Array.ConvertAll(IndexButtons(van, Enum.GetNames(typeof(E_MurderVanPartType)), "Parts", screen.ChangeVanCategory),
                button => button.image);
            SelectButton(screen, van, "SelectPartButton", "Part", "EQUIP",
                "vanSelectButton", "vanSelectPanel", "vanPurchasePanel", "vanCost", "vanIapPanel", "vanCostText", "vanPackImage", "vanUnavailablePanel");
            screen.vanSelected = SceneKit.Label(van, "EquippedLabel", "EQUIPPED").gameObject;
        }

        // One button per name (the name and the suffix), each handing its index to the click.
        private static Button[] IndexButtons(GameObject parent, string[] names, string suffix, Action<int> click)
        {
            var buttons = new Button[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                int index = i;
                buttons[i] = SceneKit.ButtonNamed(parent, names[i] + suffix);
                buttons[i].onClick.AddListener(() => click(index));
            }
            return buttons;
        }

        // The screen's select button with its label panels (select, buy for a price in coins or tokens, in-app pack,
        // unavailable), set into the screen's fields of those names in that order; returns the pack panel.
        private static GameObject SelectButton(CharacterSelectScreen screen, GameObject parent, string name, string prefix, string label, params string[] fields)
        {
            Button button = SceneKit.ButtonNamed(parent, name);
            button.onClick.AddListener(screen.SelectButton);
            GameObject go = button.gameObject;
            GameObject purchase = SceneKit.Child(go, prefix + "Purchase");
            GameObject pack = SceneKit.Child(go, prefix + "Pack");
            object[] values =
            {
                button, SceneKit.Label(go, prefix + "Label", label).gameObject, purchase, Cost(purchase, prefix + "Cost"), pack,
                SceneKit.Label(pack, prefix + "PackCost"), SceneKit.Add<Image>(SceneKit.Child(pack, prefix + "PackIcon")),
                SceneKit.Label(go, prefix + "Unavailable", "UNAVAILABLE").gameObject
            };
            for (int i = 0; i < fields.Length; i++)
            {
                SceneKit.Set(screen, fields[i], values[i]);
            }
            return pack;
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
