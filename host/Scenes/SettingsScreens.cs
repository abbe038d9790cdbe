// The main menu's settings, profile and leaderboard screens: settings (audio toggles, language buttons, player id and
// build, the redeem popup's button), the display-name screen and the global and friends leaderboard. Each opens from
// a menu button and closes with its back button, through the game's panel transition buttons.
using PrideLin;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.UI;

namespace Host.Scenes
{
    public static class SettingsScreens
    {
        // The languages of the data's "languages" list, each shown by its own name.
        private static readonly string[,] Languages = { { "en", "English" }, { "fr", "Français" } };

        public static void Build(GameObject menu, GameObject landing)
        {
            GameObject settings = Screen(menu, landing, "Settings", "SettingsButton", "SettingsBack");
            Localized(settings, "SettingsTitle", "ui_settings");
            UdSettingsMenu settingsMenu = SceneKit.Add<UdSettingsMenu>(settings);
            settingsMenu.playerID = SceneKit.Label(settings, "PlayerID");
            settingsMenu.buildNumber = SceneKit.Label(settings, "BuildNumber");
            Button restore = SceneKit.ButtonNamed(settings, "RestorePurchasesButton");
            restore.onClick.AddListener(settingsMenu.ClickRestorePurchases);
            settingsMenu.restorePurchasesButton = restore.gameObject;
            AudioToggle<KoMusicToggle>(settings, "MusicToggle", "ui_music");
            AudioToggle<KoSFXToggle>(settings, "SFXToggle", "ui_sfx");
            Localized(settings, "LanguageTitle", "ui_language");
            for (int i = 0; i < Languages.GetLength(0); i++)
            {
                Button language = SceneKit.ButtonNamed(settings, "Language_" + Languages[i, 0]);
                SceneKit.Label(language.gameObject, "Label", Languages[i, 1]);
                UdLanguageButton languageButton = SceneKit.Add<UdLanguageButton>(language.gameObject);
                SceneKit.Set(languageButton, "languageCode", Languages[i, 0]);
                SceneKit.Set(languageButton, "button", language.GetComponent<Image>());
            }
            // The redeem screen is a popup of the popup manager.
            Button redeem = SceneKit.ButtonNamed(settings, "RedeemButton");
            Localized(redeem.gameObject, "Label", "ui_redeem");
            redeem.onClick.AddListener(() => KoSingletonComponent<UdPopupManager>.Instance.ShowPopup(UdPopupManager.REDEEM));

            GameObject displayName = Screen(menu, settings, "SetDisplayName", "DisplayNameButton", "DisplayNameBack");
            SetDisplayNameScreen nameScreen = SceneKit.Add<SetDisplayNameScreen>(displayName);
            SceneKit.Set(nameScreen, "titleLabel", SceneKit.Label(displayName, "Title", "Display name"));
            SceneKit.Set(nameScreen, "descLabel", SceneKit.Label(displayName, "Description"));
            SceneKit.Set(nameScreen, "displayNameInput", SceneKit.Add<InputField>(SceneKit.Child(displayName, "displayNameInput")));
            SceneKit.ButtonNamed(displayName, "SetNameButton").onClick.AddListener(nameScreen.SetDisplayName);

            GameObject board = Screen(menu, landing, "Leaderboard", "LeaderboardButton", "LeaderboardBack");
            Localized(board, "LeaderboardTitle", "ui_leaderboard");
            UdLeaderboard leaderboard = SceneKit.Add<UdLeaderboard>(board);
            SceneKit.Set(leaderboard, "entryTemplate", Resources.Load<GameObject>("UI/LeaderboardEntry").GetComponent<UdLeaderboardEntry>());
            GameObject area = SceneKit.Child(board, "LeaderboardArea");
            SceneKit.Set(leaderboard, "leaderboardArea", area);
            SceneKit.Set(leaderboard, "layoutGroup", SceneKit.Add<VerticalLayoutGroup>(SceneKit.Child(area, "Rows")));
            // Signed out, the board offers the Kongregate sign-in instead.
            Button kong = SceneKit.ButtonNamed(board, "KongButton");
            kong.onClick.AddListener(SceneKit.Add<KoKongregateButton>(kong.gameObject).DoKongLoginAction);
            SceneKit.Set(leaderboard, "KongButton", kong);
            SceneKit.Set(leaderboard, "globalTab", Tab(board, "GlobalTab", "Global", leaderboard.showGlobalScores));
            SceneKit.Set(leaderboard, "friendTab", Tab(board, "FriendsTab", "Friends", leaderboard.showFriendScores));
        }

        // An inactive screen under the menu, opened by a button on `from`, which it replaces until its back button. Each
        // of the two buttons registers the screen it shows with the HUD's back-button stack; there the back key does
        // what the back button does.
        private static GameObject Screen(GameObject menu, GameObject from, string name, string open, string close)
        {
            GameObject screen = SceneKit.Child(menu, name, false);
            Button openButton = SceneKit.ButtonNamed(from, open);
            Transition(openButton, screen, from);
            Button backButton = SceneKit.ButtonNamed(screen, close);
            Localized(backButton.gameObject, "Label", "ui_back");
            UdPanelTransitionButton back = Transition(backButton, from, screen);
            UdCloserAssigner fromCloser = from.GetComponent<UdCloserAssigner>();
            backButton.onClick.AddListener(fromCloser.AssignClose);
            openButton.onClick.AddListener(SceneKit.Closer(screen, (back, "ShowSettings"), (fromCloser, "AssignClose")).AssignClose);
            return screen;
        }

        public static UdPanelTransitionButton Transition(Button button, GameObject to, GameObject from)
        {
            UdPanelTransitionButton transition = SceneKit.Add<UdPanelTransitionButton>(button.gameObject);
            SceneKit.Set(transition, "NewMenu", to);
            SceneKit.Set(transition, "OldMenus", new System.Collections.Generic.List<GameObject> { from });
            return transition;
        }

        private static GameObject Localized(GameObject parent, string name, string key)
        {
            Text label = SceneKit.Label(parent, name);
            SceneKit.Set(SceneKit.Add<KoLocalizedString>(label.gameObject), "key", key);
            return label.gameObject;
        }

        // A settings toggle: the audio manager's state (shown inverted by the game's toggle scripts) and a button sound.
        private static void AudioToggle<T>(GameObject settings, string name, string key) where T : Component
        {
            GameObject go = SceneKit.Child(settings, name);
            SceneKit.Add<Toggle>(go);
            SceneKit.Add<T>(go);
            UdToggleAudio sound = SceneKit.Add<UdToggleAudio>(go);
            sound.OnSound = UdAudioManager.ButtonSound.Select;
            sound.OffSound = UdAudioManager.ButtonSound.GoBack;
            Localized(go, "Label", key);
        }

        private static UdLeaderboard.Tab Tab(GameObject board, string name, string text, UnityEngine.Events.UnityAction show)
        {
            Button tab = SceneKit.ButtonNamed(board, name);
            tab.onClick.AddListener(show);
            return new UdLeaderboard.Tab { label = SceneKit.Label(tab.gameObject, "Label", text), background = tab.GetComponent<Image>() };
        }
    }
}
