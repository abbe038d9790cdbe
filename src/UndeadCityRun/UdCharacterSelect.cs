/*
 * Runs the character-select carousel of the main menu. Start first applies any unlock from the
 * gameplay settings: it grants the character and points LastPlayedCharacter at it. It then builds
 * one shared entry panel, wires its buttons and fills a sorted list of characters and progression
 * families, starting at the last played one. Each navigation method updates the local
 * currentCharacterSettings, the game manager's copy and the player data, then respawns the model.
 * Clicks do nothing until IsReadyToRun sees the character idling. A coroutine keeps triggering
 * random idle animations while the game stays in the menu state.
 */
using PrideLin;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UndeadCityRun
{
	public class UdCharacterSelect : MonoBehaviour
	{
        /// <summary>
        /// Animator state and trigger name shared by the random idle loop and the readiness check.
        /// </summary>
        const string LOOK_AROUND = "LookAround";

        private Transform _parent;

        /// <summary>
        /// Overwritten in Start from the character-select settings, so the Inspector value only
        /// matters before Start runs.
        /// </summary>
        [SerializeField, Header("Carousel Settings")]
        private bool loopCarousel = false;

        [SerializeField]
        private GameObject templateGO;

        [SerializeField]
        private Transform characterContainer;

        [SerializeField]
        private UdCharacterSelectEntryTemplate entry;

        [SerializeField]
        private GameObject menuBar;

        private UdCharacterSettings currentCharacterSettings;

        /// <summary>
        /// Built from every character plus every progression family, then sorted; navigation treats
        /// each entry's Index as its position in this list.
        /// </summary>
        private List<UdCharacterSettings> characterSettings = new List<UdCharacterSettings>();

        [SerializeField, Header("Character Animation Settings")]
        private float minTimeForAnimation = 2f;

        [SerializeField]
        private float maxTimeForAnimation = 5f;

        /// <summary>
        /// Two values, so PlayCharacterAnimationLoop draws 0 or 1 and picks between the character's
        /// own animation and LookAround.
        /// </summary>
        enum CharacterSelectAnim { CHARACTER_SPECIFIC, LOOK_AROUND }

        void Start()
        {
            //set the main menu object
            KoSingletonComponent<UdHudManager>.Instance.MainMenu = transform.parent.gameObject; 

            // The menu bar appears only once the tutorial flag equals 1.
            if(menuBar != null)
            {
                menuBar.SetActive(KoSingletonPrefab<UdPlayerData>.Instance.HasDoneTutorial == 1);
            }

            UdGameplaySettings gpSettings = KoSingletonPrefab<UdGameManager>.Instance.Settings.GameplaySettings;
            // The unlocked id is first resolved to a family name: a direct character entry gives
            // its Name, otherwise the first progression family that has settings for the id gives
            // its Name.
            if (gpSettings.UnlockedCharacter != null)
            {
                string unlockCharacter = gpSettings.UnlockedCharacter;
                string progressionFamilyName = string.Empty;
                var characterSettings = KoSingletonPrefab<UdGameManager>.Instance.Settings.CharacterSettings;
                if (characterSettings.ContainsKey(unlockCharacter))
                {
                    progressionFamilyName = characterSettings[unlockCharacter].Name;
                }
                else
                {
                    for (int i = 0; i < KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings.Count; i++)
                    {
                        if (KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings[i].HasSettingsForCharacterID(unlockCharacter))
                        {
                            progressionFamilyName = KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings[i].Name;
                            break;
                        }
                    }
                }

                // The grant happens only when the player owns none of that family item, so
                // reopening the menu neither grants it again nor re-jumps the carousel to it.
                if (!string.IsNullOrEmpty(progressionFamilyName) && KoSingletonPrefab<UdPlayerData>.Instance.NumItem(progressionFamilyName) < 1)
                {
                    KoSingletonPrefab<UdPlayerData>.Instance.AddItem(progressionFamilyName, 1, false);
					// The zombie-mode playtime is reset to DateTime.MinValue for the newly granted
					// character, as a purchase in the entry template also does.
					KoSingletonPrefab<UdPlayerData>.Instance.setLastZombieModePlaytime (gpSettings.UnlockedCharacter, System.DateTime.MinValue);
                    KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId = gpSettings.UnlockedCharacter;
                    int startIndex = 0;

                    UdCharacterSettings unlockedCharacter = null;
                    if (characterSettings.ContainsKey(unlockCharacter))
                    {
                        unlockedCharacter = characterSettings[unlockCharacter];
                    }
                    else
                    {
                        // Same lookup as above, this time for the settings object; each family
                        // checked before the match logs an error.
                        for (int i = 0; i < KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings.Count; i++)
                        {
                            if (KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings[i].HasSettingsForCharacterID(unlockCharacter))
                            {
                                unlockedCharacter = KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings[i].currentUnlockedCharacter;
                                break;
                            }
                            else
                            {
                                UnityEngine.Debug.LogError(KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings[i].ProgressionFamilyName + " DOES NOT HAVE SETTINGS FOR " + unlockCharacter);
                                continue;
                            }
                        }
                    }

                    startIndex = unlockedCharacter.Index;
                    // InitWithCharacters reads LastPlayedCharacter below, so setting it here makes
                    // the carousel open on the unlocked character.
                    KoSingletonPrefab<UdPlayerData>.Instance.LastPlayedCharacter = startIndex;
                    KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings = unlockedCharacter;
                }


            }

            // Read from the game manager's settings, replacing the serialized loopCarousel and
            // templateGO values.
            loopCarousel = KoSingletonPrefab<UdGameManager>.Instance.Settings.characterSelectSettings.loopCarousel;
            string entryPath = KoSingletonPrefab<UdGameManager>.Instance.Settings.characterSelectSettings.entryTemplate;
            templateGO = Resources.Load(entryPath) as GameObject;
            UdCharacterSelectEntryTemplate _entryTemplate = templateGO.GetComponent<UdCharacterSelectEntryTemplate>();
            // A single entry is instantiated and reused; moving through the carousel only refills
            // it through SetInfo.
            entry = GameObject.Instantiate(_entryTemplate);

            // SetParent keeps the world transform by default, so local position, rotation and
            // scale are reset to sit the entry at the container origin.
            entry.transform.SetParent(characterContainer);
            entry.transform.localPosition = Vector3.zero;
            entry.transform.localRotation = Quaternion.identity;
            entry.transform.localScale = Vector3.one;
            // Both launch buttons run the same OnSelect.
            entry.PreviousButton.onClick.AddListener(PreviousEntry);
            entry.NextButton.onClick.AddListener(NextEntry);
            entry.LaunchButton.onClick.AddListener(OnSelect);
            entry.LaunchButton2.onClick.AddListener(OnSelect);

            // Needs entry to exist already, since it ends by calling SetEntryToCharacter.
            InitWithCharacters();

            // Started on the game manager rather than on this component, so the loop keeps running
            // if this object is deactivated just below; Unity stops coroutines owned by an
            // inactive object.
            KoSingletonPrefab<UdGameManager>.Instance.StartCoroutine(PlayCharacterAnimationLoop());

            KoSingletonPrefab<UdGameManager>.Instance.CreateLevel();

            // With AutoStartRun the level is still created, but the select screen hides itself.
            if (KoSingletonPrefab<UdGameManager>.Instance.AutoStartRun)
                gameObject.SetActive(false);

            GameObject selectCan = GameObject.Find("SelectCan");
            if (selectCan != null)
                selectCan.SetActive(true);
        }

        /// <summary>
        /// True only when the game manager exists, a character model with an animator is spawned,
        /// and animator layer 0 is in the character's select animation, LookAround or HoldGun.
        /// Navigation and launching check this, so clicks during a respawn or another animation do
        /// nothing.
        /// </summary>
        private bool IsReadyToRun()
        {
            return KoSingletonPrefab<UdGameManager>.Exists &&
                KoSingletonPrefab<UdGameManager>.Instance.Character != null &&
                KoSingletonPrefab<UdGameManager>.Instance.Character.CharacterGO != null &&
                KoSingletonPrefab<UdGameManager>.Instance.PlayerAnimator != null &&
                (KoSingletonPrefab<UdGameManager>.Instance.PlayerAnimator.GetCurrentAnimatorStateInfo(0).IsName(currentCharacterSettings.characterSelectAnimation) ||
                KoSingletonPrefab<UdGameManager>.Instance.PlayerAnimator.GetCurrentAnimatorStateInfo(0).IsName(LOOK_AROUND) ||
                KoSingletonPrefab<UdGameManager>.Instance.PlayerAnimator.GetCurrentAnimatorStateInfo(0).IsName("HoldGun"));
        }

        /// <summary>
        /// With the default range 2 to 5, each pass waits a random 2 to 5 seconds, fires one
        /// trigger, waits 2 more seconds, then draws a new delay. The menu state is checked only at
        /// the top of each pass.
        /// </summary>
        IEnumerator PlayCharacterAnimationLoop()
        {
            float t = Random.Range(minTimeForAnimation, maxTimeForAnimation);
            while(KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.Menu)
            {
                // Polls every frame until a player animator exists, for example while the
                // character is respawning.
                while(KoSingletonPrefab<UdGameManager>.Instance.PlayerAnimator == null)
                {
                    yield return new WaitForEndOfFrame();
                }

                yield return new WaitForSeconds(t);
                string animName = string.Empty;
                // Random.Range with ints excludes the maximum, so with two enum values choice is 0
                // or 1.
                int choice = Random.Range(0, System.Enum.GetValues(typeof(CharacterSelectAnim)).Length);

                if (choice == (int)CharacterSelectAnim.CHARACTER_SPECIFIC)
                {
                    animName = currentCharacterSettings.characterSelectAnimation;
                }
                else if(choice == (int)CharacterSelectAnim.LOOK_AROUND)
                {
                    animName = LOOK_AROUND;
                }

                // Checked again after the wait, since the animator may have been replaced or
                // removed meanwhile.
                if (KoSingletonPrefab<UdGameManager>.Instance.PlayerAnimator != null)
                {
                    KoSingletonPrefab<UdGameManager>.Instance.PlayerAnimator.SetTrigger(animName);

                    yield return new WaitForSeconds(2f);
                }

                t = Random.Range(minTimeForAnimation, maxTimeForAnimation);
            }

        }

        //this is what's called when we want to see all available character
        void InitWithCharacters()
        {
            // Dictionary characters and progression families go into one list, and the comparer
            // sets the order that indexes refer to.
            characterSettings = new List<UdCharacterSettings>();

            //add all the characters + the families
            foreach(var v in KoSingletonPrefab<UdGameManager>.Instance.Settings.CharacterSettings)
            {
                characterSettings.Add(v.Value);
            }

            foreach(var v in KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings)
            {
                characterSettings.Add(v);
            }

            characterSettings.Sort(new UdCharacterSettingsComparer());

            //check to see which character the player had last played so we can default them to that character
            int startIndex = 0;
            // A negative LastPlayedCharacter means none is recorded, so the first entry is used.
            if (KoSingletonPrefab<UdPlayerData>.Instance.LastPlayedCharacter >= 0 )
            {
                startIndex = KoSingletonPrefab<UdPlayerData>.Instance.LastPlayedCharacter;
            }

            // The game manager and player data get the same entry, so respawning and launching use
            // it.
            currentCharacterSettings = characterSettings[startIndex];
            KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings = currentCharacterSettings;

            SetEntryToCharacter();
            KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId = currentCharacterSettings.IdName;
            KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacter = startIndex;
        }

        private void SetEntryToCharacter()
        {
            entry.SetInfo(currentCharacterSettings);
        }

        /// <summary>
        /// LastPlayedCharacter is updated even when the run doesn't start, so the next menu opens
        /// on the current choice.
        /// </summary>
        public void OnSelect()
        {
            if (IsReadyToRun()) {
                    KoSingletonPrefab<UdGameManager>.Instance.StartRun();
            }
            KoSingletonPrefab<UdPlayerData>.Instance.LastPlayedCharacter = KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacter;
        }

         public void NextEntry()
         {
            if (IsReadyToRun())
            {

                // With five entries and looping on, Index 4 wraps to 0 and Index 2 steps to 3.
                int tempIndex = currentCharacterSettings.Index;
                if (tempIndex == characterSettings.Count - 1 && loopCarousel)
                {
                    tempIndex = 0;
                }
                else
                {
                    tempIndex += 1;
                }

                // The chained assignment gives the local field and the game manager's copy the
                // same entry.
                KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings = currentCharacterSettings = characterSettings[tempIndex];

                SetEntryToCharacter();

                KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId = currentCharacterSettings.IdName;
                KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacter = tempIndex;

                // Respawns the model by IdName; IsReadyToRun stays false until the new model
                // reaches a select animation.
                KoSingletonPrefab<UdGameManager>.Instance.RespawnCharacter(currentCharacterSettings.IdName);

            }
         }

        public void PreviousEntry()
        {
            if (IsReadyToRun())
            {
                int tempIndex = currentCharacterSettings.Index;
                // With five entries and looping on, Index 0 wraps to 4 and Index 3 steps to 2.
                if (tempIndex == 0 && loopCarousel)
                {
                    tempIndex = characterSettings.Count - 1;
                }
                else
                {
                    tempIndex -= 1;
                }

                KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings = currentCharacterSettings = characterSettings[tempIndex];

                SetEntryToCharacter();

                KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId = currentCharacterSettings.IdName;
                KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacter = tempIndex;

                KoSingletonPrefab<UdGameManager>.Instance.RespawnCharacter(currentCharacterSettings.IdName);
            }
        }

        
        //this is what's called when we've clicked on a particular character
        public void SelectCharacter(int index)
        {
            // A layer index from NameToLayer is passed on as an int; the LayerMask overload below
            // converts its single set bit to a layer index.
            SelectCharacter(index, LayerMask.NameToLayer("Player"));
        }

        /// <summary>
        /// Takes log base 2 of the mask value to turn a single-bit mask into its layer; a value of
        /// 256 gives layer 8. NameToLayer returns an int, so the one-argument overload binds
        /// straight to the int overload.
        /// </summary>
        public void SelectCharacter(int index, LayerMask overrideLayerMask)
        {
            SelectCharacter(index, Mathf.RoundToInt(Mathf.Log((uint)overrideLayerMask.value, 2)));
        }

        /// <summary>
        /// Unlike NextEntry and PreviousEntry, this takes the list position directly and passes
        /// overrideLayer on to RespawnCharacter.
        /// </summary>
        public void SelectCharacter(int index, int overrideLayer)
        {
            if (IsReadyToRun())
            {
                // The index must be in range and matches CurrentCharacter.
                currentCharacterSettings = characterSettings[index];

                //set this charcter as the current character
                KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings = currentCharacterSettings;

                SetEntryToCharacter();

                KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId = currentCharacterSettings.IdName;
                KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacter = index;

                KoSingletonPrefab<UdGameManager>.Instance.RespawnCharacter(currentCharacterSettings.IdName, overrideLayer);
            }
        }

        /// <summary>
        /// When read before Start, builds the same sorted list as InitWithCharacters, but sets only
        /// the local field, not the game manager or player data.
        /// </summary>
        public UdCharacterSettings CurrentCharacter
        {
            get
            {
                if(currentCharacterSettings == null)
                {
                    characterSettings = new List<UdCharacterSettings>();

                    //add all the characters + the families
                    foreach (var v in KoSingletonPrefab<UdGameManager>.Instance.Settings.CharacterSettings)
                    {
                        characterSettings.Add(v.Value);
                    }

                    foreach (var v in KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings)
                    {
                        characterSettings.Add(v);
                    }

                    characterSettings.Sort(new UdCharacterSettingsComparer());

                    //check to see which character the player had last played so we can default them to that character
                    int startIndex = 0;
                    if (KoSingletonPrefab<UdPlayerData>.Instance.LastPlayedCharacter >= 0)
                    {
                        startIndex = KoSingletonPrefab<UdPlayerData>.Instance.LastPlayedCharacter;
                    }

                    currentCharacterSettings = characterSettings[startIndex];

                }



                return currentCharacterSettings;
            }

        }

        /// <summary>
        /// Hides the SelectCan object that Start shows, found by name in the scene.
        /// </summary>
        void OnDestroy()
        {


            //get rid of the CAN from the select screen
            GameObject selectCan = GameObject.Find("SelectCan");
            if (selectCan != null)
                selectCan.SetActive(false);
        }
    }

}
