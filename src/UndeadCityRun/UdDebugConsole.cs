/*
 * Provides an in-game debug panel on top of the base console, with cheat buttons and a picker for
 * equipped van parts. Each time the console opens, OnConsoleBecameActive groups the indices of the
 * configured van parts by part type into partsLists. OnGUI reads those lists every frame. Its
 * layout has three columns: action buttons that edit player data or restart the game, a part-type
 * selector that sets selectedPartType, and the parts of that type, which write the equipped slot
 * in player data.
 */
using EndlessEngine;
using Quavarel;
using PrideLin;
using System;
using System.Collections.Generic;

using UnityEngine;

namespace UndeadCityRun {
    public class UdDebugConsole : EsDebugConsole {
        protected const float BUTTON_WIDTH = 300f;
        protected const float BUTTON_HIEGHT = 70f;

        protected const float SUB_BUTTON_WIDTH = 150f;
        protected const float SUB_BUTTON_HIEGHT = 35f;

        /// <summary>
        /// Starts at the enum's default value, so a part-type column is shown before the user picks
        /// one.
        /// </summary>
        private E_MurderVanPartType selectedPartType;
        /// <summary>
        /// Maps each part type to indices into MurderVanSettings.MurderVanParts. A type with no
        /// configured parts gets no key.
        /// </summary>
        private Dictionary<E_MurderVanPartType, List<int>> partsLists = new Dictionary<E_MurderVanPartType, List<int>>();

        private string enteredCharacterToken = string.Empty;

        /// <summary>
        /// Kept between frames because BeginScrollView returns the updated position and must get it
        /// back on the next call.
        /// </summary>
        private Vector2 scrollPos = Vector2.zero;       
     
        protected override void OnConsoleBecameActive() {
            base.OnConsoleBecameActive();

            // build the parts list dictionary
            this.partsLists.Clear();
            var murderVanSettings = KoSingletonPrefab<UdGameManager>.Instance.Settings.MurderVanSettings;
            for (int i = 0; i < murderVanSettings.MurderVanParts.Count; i++) {
                E_MurderVanPartType type = murderVanSettings.MurderVanParts[i].PartType;
                if (!this.partsLists.ContainsKey(type)) {
                    this.partsLists.Add(type, new List<int>());
                }
                this.partsLists[type].Add(i);
            }
        }

        protected override void OnConsoleBecameInActive() {
            base.OnConsoleBecameInActive();
        }

        protected override void OnGUI() {
            // The scroll view is opened before base.OnGUI, so the base console's controls scroll
            // together with the buttons below.
            this.scrollPos = GUILayout.BeginScrollView(this.scrollPos);

            base.OnGUI();

            // When the console is inactive, only the scroll view is closed and nothing else is
            // drawn.
            if (consoleActive == false) {
                GUILayout.EndScrollView();
                return;
            }

            GUILayout.BeginHorizontal();
            GUILayout.BeginVertical();

            if (this.QuickButton("Add 1000 Coins")) {
                KoSingletonPrefab<UdPlayerData>.Instance.AddItem("coins", 1000, false);
            }

            if (this.QuickButton("Clear Funds")) {
                // Passes the current coin count as the amount, so the whole balance is subtracted
                // in one call.
                KoSingletonPrefab<UdPlayerData>.Instance.SubtactItem("coins", KoSingletonPrefab<UdPlayerData>.Instance.NumItem("coins"));
            }

            this.enteredCharacterToken = GUILayout.TextField(this.enteredCharacterToken, GUILayout.Width(200), GUILayout.Height(50));

            if (this.QuickButton("Give 10 Tokens")) {
                KoSingletonPrefab<UdPlayerData>.Instance.AddItem(string.Format(string.Format("{0}_token", this.enteredCharacterToken), this.enteredCharacterToken), 10, false);
            }

            if (this.QuickButton("Reset Zombie Mode Timers")) {
                foreach (KeyValuePair<string, UdCharacterSettings> character in KoSingletonPrefab<UdGameManager>.Instance.Settings.CharacterSettings) {
                    // Each character's last zombie-mode playtime, keyed by IdName, is set to
                    // DateTime.MinValue.
                    KoSingletonPrefab<UdPlayerData>.Instance.setLastZombieModePlaytime(character.Value.IdName, DateTime.MinValue);
                }
            }

            if (this.QuickButton("Decrease Multiplier")) {
                KoSingletonComponent<UdScoreManager>.Instance.ChangeScoreMultiplier(-1);
            }

            if (this.QuickButton("Increase Multiplier")) {
                KoSingletonComponent<UdScoreManager>.Instance.ChangeScoreMultiplier(+1);
            }

            if (this.QuickButton("Add Currencies")) {
                KoSingletonPrefab<UdPlayerData>.Instance.AddItem("coins", 100000, false);
                KoSingletonPrefab<UdPlayerData>.Instance.AddItem("first aid kit", 10, false);
            }

            if (this.QuickButton("Next Mission Set")) {
                // Active mission slots are set to null rather than removed, so the list keeps its
                // length. Only non-null completed entries are removed. RefillMissions is called
                // afterwards.
                for (int i = KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions.Count - 1; i >= 0; i--) {
                    KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions[i] = null;
                }

                for (int i = KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions.Count - 1; i >= 0; i--) {
                    if (KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions[i] != null) {
                        KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions.RemoveAt(i);
                    }
                }

                UdChallengeManager.Instance.RefillMissions();
            }

            if (this.QuickButton("Cobble")) {
                // Restarts with false. Clearing the console and returning ends this frame's
                // drawing before the remaining buttons.
                KoSingletonPrefab<UdGameManager>.Instance.RestartGame(false);
                consoleActive = false;
                return;
            }

            if (this.QuickButton("All Characters")) {
                KoSingletonPrefab<UdPlayerData>.Instance.AddItem("all characters", 1, false);
            }

            if (this.QuickButton("Clear Save")) {
                // Same as the button above, but passes true to RestartGame.
                KoSingletonPrefab<UdGameManager>.Instance.RestartGame(true);
                consoleActive = false;
                return;
            }

            if (this.QuickButton("Save")) {
                // Sets the last cloud save time to the default DateTime, which equals
                // DateTime.MinValue, before saving with argument 0.
                UdSerializationManager.Get.lastSavedCloudTime = new DateTime();
                UdSerializationManager.Get.Save(0);
            }

            if (this.QuickButton("Cloud Conflict")) {
                // Builds a change context from empty strings, an empty loading dictionary and
                // null. Its callback restarts the game without passing true. The context is shown
                // through the "conflict" popup.
                UdPlayFabChangeContext conflictContext = new UdPlayFabChangeContext(
                    string.Empty, 
                    string.Empty, 
                    string.Empty, 
                    string.Empty,
                    new KoLoadingContext(new Dictionary<string, string>()),
                    null,
                    () => {
                        KoSingletonPrefab<UdGameManager>.Instance.RestartGame(false);
                    });

                KoSingletonComponent<UdPopupManager>.Get.ShowPopup("conflict", new EventParamsInfo(conflictContext));
            }

            GUILayout.EndVertical();

            GUILayout.BeginVertical();

            Array values = Enum.GetValues(typeof(E_MurderVanPartType));
            for (int i = 0; i < values.Length; i++) {
                E_MurderVanPartType type = (E_MurderVanPartType)values.GetValue(i);

                // Disables the button of the part type already selected. GUI.enabled is reset
                // right after, so later controls are not greyed out.
                GUI.enabled = this.selectedPartType != type;
                if (GUILayout.Button(type.ToString(), GUILayout.Width(SUB_BUTTON_WIDTH), GUILayout.Height(SUB_BUTTON_HIEGHT))) {
                    this.selectedPartType = type;
                }
                GUI.enabled = true;
            }

            GUILayout.EndVertical();

            GUILayout.BeginVertical();

            // The parts of the selected type are looked up through the indices built when the
            // console opened.
            List<int> currentListToPickFrom = this.partsLists[this.selectedPartType];
            Action<string> changeAction = null;
            for (int i = 0; i < currentListToPickFrom.Count; i++) {
                int index = currentListToPickFrom[i];
                UdMurderVanPart part = KoSingletonPrefab<UdGameManager>.Instance.Settings.MurderVanSettings.MurderVanParts[index];

                // The selected type decides two things: which equipped slot is compared with this
                // part's ID, and which setter changeAction writes. A part that is already equipped
                // gets a disabled button.
                switch (this.selectedPartType) {
                    case E_MurderVanPartType.Armour:
                        GUI.enabled = KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor != part.PartID;
                        changeAction = (s) => { KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor = s; };
                        break;
                    case E_MurderVanPartType.Guns:
                        GUI.enabled = KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanGuns != part.PartID;
                        changeAction = (s) => { KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanGuns = s; };
                        break;
                    case E_MurderVanPartType.Wheels:
                        GUI.enabled = KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanWheels != part.PartID;
                        changeAction = (s) => { KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanWheels = s; };
                        break;
                }

                if (GUILayout.Button(part.PartID, GUILayout.Width(SUB_BUTTON_WIDTH), GUILayout.Height(SUB_BUTTON_HIEGHT))) {
                    changeAction(part.PartID);
                }
            }

            if (GUILayout.Button("None", GUILayout.Width(SUB_BUTTON_WIDTH), GUILayout.Height(SUB_BUTTON_HIEGHT))) {
                // Calls the setter captured on the last loop pass with an empty string, which
                // empties the equipped slot of the selected type.
                changeAction(string.Empty);
            }

            GUILayout.EndVertical();
            GUILayout.EndHorizontal();

            GUILayout.EndScrollView();
        }
    }
}
