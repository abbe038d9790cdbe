/*
 * Runs the menu screen where the player browses characters and van parts (armour, guns, wheels) in
 * one horizontal carousel, previews them, buys them with coins, tokens or an in-app purchase, and
 * confirms a choice. OnEnable rebuilds the character and part lists, and then ChangePanel and
 * InitCarousel create one button per entry for the visible panel. SelectCharacter and SelectPart
 * preview an entry, SelectButton buys or confirms it, and UpdateCharacter or UpdateVan redraw the
 * price and selection panels. The previewed van part lives in player data's EquippedVan* fields,
 * while the confirmed part is the vanXToUse index. Close and CloseToStore write the confirmed
 * parts back and rebuild the van, which drops any unbought preview.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quavarel;
using Quavarel.Economy;
using Quavarel.Extensions;
using Quavarel.Managers;
using PrideLin;
using PrideLin.StoreKit;
using UnityEngine;
using UnityEngine.UI;

using Quavarel.Saving;

using EndlessEngine;

namespace UndeadCityRun
{
	/// <summary>
	/// Expects all inspector references to be assigned, with panels[0] as the character panel and
	/// panelButtons the same length as panels; several methods test panels[0].activeSelf to decide
	/// whether they act on characters or on van parts.
	/// </summary>
	public class CharacterSelectScreen : MonoBehaviour
	{
		#region Constants
		private const string WEAPON_NAME_FORMAT = "Art/Sprites/Weapons/{0}";
		public const string ATLAS_PATH = "Art/Atlas/CharacterRenderAtlas";
		public const string MAIN_ATLAS_PATH = "Art/Atlas/MainAtlas";
		public const string VAN_ATLAS_PATH = "Art/Atlas/BackgroundAtlas";
		/// <summary>
		/// Prefixes are joined to a lowercased name to form atlas sprite names and localization
		/// keys, for example FACE_PREFIX plus the lowercased character name gives the face sprite,
		/// and VAN_PREFIX plus a lowercased part ID gives the part's display-name key.
		/// </summary>
		public const string FACE_PREFIX = "character_face_";
		public const string CHARACTER_PREFIX = "character_";
		public const string VAN_PREFIX = "van_";
		public const string WEAPON_PREFIX = "weapon_";
		#endregion

		#region Private Variables
		/// <summary>
		/// Rebuilt on every enable by InitWithCharacters; a carousel button's index is a position
		/// in this sorted list and is passed straight to SelectCharacter.
		/// </summary>
		private List<UdCharacterSettings> characterSettings = new List<UdCharacterSettings>();
		
		/// <summary>
		/// Unlike characterSettings, the part lists are never cleared, so they keep their entries
		/// across enables; InitVan avoids duplicates with Contains checks, and armour and guns also
		/// hold one stock entry whose PartID is null.
		/// </summary>
		private List<UdMurderVanPart> vanGuns = new List<UdMurderVanPart>();
		private List<UdMurderVanPart> vanTires = new List<UdMurderVanPart>();
		private List<UdMurderVanPart> vanArmour = new List<UdMurderVanPart>();
		/// <summary>
		/// Indices of the confirmed part in each list. They change only in InitVan and
		/// ChangePartEquiped, while SelectPart changes only the previewed part stored in player
		/// data.
		/// </summary>
		private int vanGunToUse;
		private int vanTiresToUse;
		private int vanArmourToUse;
		public Image gunImage;
		public Image tireImage;
		public Image armourImage;
		/// <summary>
		/// The part category the van carousel shows; it starts at Wheels, and ChangeVanCategory
		/// sets it by casting a category button index to this enum.
		/// </summary>
		private E_MurderVanPartType carouselVanType = E_MurderVanPartType.Wheels;

		/// <summary>
		/// Buttons in the carousel, in the same order as the list they were built from, so
		/// buttons[i] matches characterSettings[i] or the i-th part of the current category.
		/// </summary>
		private List<CharacterSelectButton> buttons = new List<CharacterSelectButton>();
		#endregion

		#region Public Inspector Variables
		public GameObject buttonPrefab;
		public GameObject vanButtonPrefab;
		public ScrollRect carouselScrollRect;
		public GameObject container;
		#endregion

		#region Public Properties
		public UdCharacterSelect selector;
		/// <summary>
		/// Index of the confirmed character, as opposed to the previewed selector.CurrentCharacter;
		/// UpdateCharacter places the check mark here, and Close and OnDestroy reselect it.
		/// </summary>
		private int currentIndex = 0;


		public Image characterScreenFace;
		public GameObject store;
		public GameObject characterContainer;
		public Text gunName;
		public Text armourName;
		public Text tireName;
		public Text damageReadout;
		public Text speedReadout;
		public Text armourReadout;
		public Sprite activeCategory;
		public Sprite inactiveCategory;
		public Image[] categoryButtons;

		public Sprite activeButton;
		public Sprite inactiveButton;
		public Image[] panelButtons;

		public GameObject[] panels;
		/// <summary>
		/// 0 means the character panel and any other value means the van panel; because it starts
		/// at 0, ChangePanel(0) on the first enable returns early without doing anything.
		/// </summary>
		private int currentPanelIndex;

		public Text ability1;
		public Text ability2;
		public Text weapon;

		public Image ability1Icon;
		public Image ability2Icon;
		public Image weaponIcon;

		public Text characterName;
		public Text packCostText;

		public Button selectButton;
		public GameObject selectPanel;
		public GameObject purchasePanel;
		public GameObject iapPanel;
		public GameObject unavailablePanel;
		public GameObject selectedPanel;
		public Text packText;
		public Image packIcon;
		/// <summary>
		/// Store product found by the last UpdateCharacter or UpdateVan for an IAP-priced entry; it
		/// stays null when no store entry matches.
		/// </summary>
		private StoreProduct purchasePack;

		/// <summary>
		/// Character preview camera: UpdateCharacter turns it on, while UpdateVan and OnDisable
		/// turn it off.
		/// </summary>
		private Camera camera;
		private GameObject vanObject;
		public Image tokenImage;
		public Text tokenCount;
		public GameObject tokenContainer;
		public Camera vamera;

		public Button vanSelectButton;
		public GameObject vanSelected;
		public UdCostComponent cost;
		public UdCostComponent vanCost;

		public GameObject vanSelectPanel;
		public GameObject vanPurchasePanel;
		public GameObject vanIapPanel;
		public GameObject vanUnavailablePanel;
		public Text vanCostText;
		public Image vanPackImage;

		#endregion

		#region Private Inspector Variables
		/// <summary>
		/// When left empty, SelectCharacter(int, bool) renders the chosen character on the layer
		/// named "Player".
		/// </summary>
		[SerializeField]
		private string overrideLayerName = string.Empty;

		public List<GameObject> objectsToTurnOff = new List<GameObject>();
		public List<GameObject> objectsToTurnOn = new List<GameObject>();
		/// <summary>
		/// Flags read by LateUpdate: initing asks for a one-time scroll reset after a carousel
		/// rebuild, and center asks it to center on currentSelectedIndex, which stays -1 until some
		/// entry is chosen for centering.
		/// </summary>
		bool initing = false;
		bool center = false;
		int currentSelectedIndex = -1;
		#endregion
		
		#region Start OnEnable OnDisable
		private void Start()
		{
			// Puts the carousel at its start position and moves the content back to its local
			// origin.
			carouselScrollRect.normalizedPosition = new Vector2(0, 0);
			container.gameObject.transform.localPosition = new Vector3(0, 0, 0);
		}

		private void OnEnable()
		{
			if(camera == null)
			{
				// Found once by object name and then kept across enables; OnDisable only turns it
				// off.
				camera = GameObject.Find("SelectCan").GetComponent<Camera>();
			}

			if(vanObject == null)
			{		
				// Takes the van object already built by UdMurderVan and moves it to the x = 52
				// position that every display placement in this class uses; OnDisable moves it
				// back to the origin.
				vanObject = UdMurderVan._vanObject;

				if(vanObject != null)
				{
					vanObject.transform.position = new Vector3(52,0,0);
				}
				else
				{
					UnityEngine.Debug.LogError("_vanObject is null");
				}
			}

			// The lists must be built before anything reads them: InitVan sets vanXToUse, which
			// InitCarousel and SelectPart use as list indices, and the character face reads
			// selector.CurrentCharacter.
			InitWithCharacters();
			InitVan();
			
			// Takes the confirmed character from the selector's current entry, before
			// SelectCharacter below changes the preview.
			currentIndex = selector.CurrentCharacter.Index;
			characterScreenFace.sprite = KoAssetLoader.LoadSpriteFromAtlas(ATLAS_PATH, FACE_PREFIX+selector.CurrentCharacter.Name.ToLower());

			// After the first enable, a return from the van panel switches back to characters
			// here. InitCarousel is still called directly because ChangePanel(0) returns early
			// when the character panel is already current.
			ChangePanel(0);
			InitCarousel();

			// Previews the last played character and sets the center flag, so LateUpdate scrolls
			// the carousel to that character's button.
			SelectCharacter(KoSingletonPrefab<UdPlayerData>.Instance.LastPlayedCharacter, true);

			if(camera != null)
			{
				camera.enabled = true;
			}

			carouselScrollRect.normalizedPosition = new Vector2(0, 0);
		}

		private void InitCarousel()
		{
			// Releases the buttons from the previous build before creating new ones, so switching
			// panel or category never leaves stale buttons in the container.
			for(int i = 0; i < buttons.Count; i++)
			{
				buttons[i].CleanUp();
			}

			buttons.Clear();

			// The character panel builds one button per characterSettings entry. The van panel
			// builds one button per part of carouselVanType and checks the confirmed part.
			if(currentPanelIndex == 0)
			{
				for(int i = 0; i < characterSettings.Count; i++)
				{
					GameObject g = Instantiate(buttonPrefab, container.transform.position, Quaternion.identity) as GameObject;
					g.transform.SetParent(container.transform, false);
					g.transform.localPosition = Vector3.zero;
					g.transform.localScale = Vector3.one;

					CharacterSelectButton button = g.GetComponent<CharacterSelectButton>();
					// The button calls back with its own index i, which is a position in
					// characterSettings.
					button.Init(SelectCharacter, i);
					button.character.sprite = KoAssetLoader.LoadSpriteFromAtlas(ATLAS_PATH, CHARACTER_PREFIX+characterSettings[i].IdName.ToLower());
					buttons.Add(button);
				}
			}
			else
			{
				List<UdMurderVanPart> partsToView = new List<UdMurderVanPart>();
				string nameToCheck = string.Empty;

				string backupName = string.Empty;

				// nameToCheck is the PartID of the confirmed part, which is null for the stock
				// armour or gun; backupName is the sprite used for entries whose PartID is null.
				switch(carouselVanType)
				{					
					case E_MurderVanPartType.Armour:
						partsToView = vanArmour;
						nameToCheck = vanArmour[vanArmourToUse].PartID;
						backupName = "armour_stock";

						break;
					case E_MurderVanPartType.Guns:
						partsToView = vanGuns;
						nameToCheck = vanGuns[vanGunToUse].PartID;
						backupName = "no_gun";

						break;
					case E_MurderVanPartType.Wheels:
						partsToView = vanTires;
						// No stock wheel entry is ever added, so every wheel is expected to have a
						// non-null PartID, and backupName stays empty here.
						nameToCheck = vanTires[vanTiresToUse].PartID;

						break;
					default:
						Debug.LogError("invalid part of type" + carouselVanType.ToString() + "was there a mistake or a new type added?");
						break;
				}

				for(int i = 0; i < partsToView.Count; i++)
				{
					GameObject g = Instantiate(vanButtonPrefab, container.transform.position, Quaternion.identity) as GameObject;
					g.transform.SetParent(container.transform, false);
					g.transform.localPosition = Vector3.zero;
					g.transform.localScale = Vector3.one;

					CharacterSelectButton button = g.GetComponent<CharacterSelectButton>();
					button.Init(SelectPart, i);
					// Entries with a null PartID, which are the stock parts, fall back to
					// backupName, so for example the stock armour shows the "armour_stock" sprite.
					button.character.sprite = KoAssetLoader.LoadSpriteFromAtlas(VAN_ATLAS_PATH, partsToView[i].PartID != null ? partsToView[i].PartID.ToLower() : backupName);
					button.ChangeCheckMark(partsToView[i].PartID == nameToCheck);

					// The confirmed part is previewed right away through SelectPart, which also
					// writes it into player data. It is then centered twice: once by the coroutine
					// and once by LateUpdate through the center flag.
					if(partsToView[i].PartID == nameToCheck)
					{
						SelectPart(i);
						currentSelectedIndex = i;
						center = true;
						StartCoroutine(SetToCenter(i));
					}
					buttons.Add(button);
				}
			}

			// Makes the next LateUpdate reset the scroll position once after this rebuild.
			initing = true;
		}

		IEnumerator SetToCenter(int index)
		{
			// Waits for the end of the current frame instead of centering right after the buttons
			// are instantiated.
			yield return new WaitForEndOfFrame();
			carouselScrollRect.HorizontalCenterOnObjectAtIndex(index, ScrollRectJustification.CENTER);
		}

		private void LateUpdate()
		{
			// Pins the carousel content to y = 0 every frame, so scrolling can only ever move it
			// horizontally.
			Vector3 pos = container.transform.localPosition;
			pos.y = 0;
			container.transform.localPosition = pos;

			if(initing)
			{
				carouselScrollRect.normalizedPosition = new Vector2(0, 0);
				initing = false;
			}

			if(center)
			{
				carouselScrollRect.HorizontalCenterOnObjectAtIndex(currentSelectedIndex, ScrollRectJustification.CENTER);
				center = false;
			}
		}
		#endregion

		#region Initialisers
		private void InitWithCharacters()
		{
			// A fresh list on every enable, so characters are never duplicated. It holds the plain
			// character settings first and then the progression settings, which are added as
			// UdCharacterSettings.
			characterSettings = new List<UdCharacterSettings>();

			foreach(KeyValuePair<string, UdCharacterSettings> kvp in KoSingletonPrefab<UdGameManager>.Instance.Settings.CharacterSettings)
			{
				characterSettings.Add(kvp.Value);
			}

			foreach(UdCharacterProgressionSettings setting in KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings)
			{
				characterSettings.Add(setting);
			}

			// The comparer sets the final order and therefore which index each character button
			// reports.
			characterSettings.Sort(new UdCharacterSettingsComparer());
		}

		private void InitVan()
		{
			// Part definitions come from game settings in their own order; the position of each
			// part inside vanArmour, vanGuns and vanTires follows that order after the stock
			// entries.
			List<UdMurderVanPart> parts = KoSingletonPrefab<UdGameManager>.Instance.Settings.MurderVanSettings.MurderVanParts;

			// Stock part with no ID, no bonus and price type NONE. It is added only when the list
			// has no null-ID entry yet, so it sits at index 0 on the first build.
			UdMurderVanPart stock = new UdMurderVanPart();
			stock.BonusAmount = 0;
			stock.PartID = null;
			stock.PriceType = UdCharacterSettings.CharacterPriceType.NONE;

			// stockInPlace receives the index of the stock entry, whether an earlier enable added
			// it or it is added now. The variable is reused for the gun list below.
			bool allreadyIn = false;
			int stockInPlace = 0;

			//	make stock part for armour
			for(int i = 0; i < vanArmour.Count; i++)
			{
				if(vanArmour[i].PartID == null)
				{
					allreadyIn = true;
					stockInPlace = i;
				}
			}

			if(!allreadyIn)
			{
				vanArmour.Add(stock);
				stockInPlace = vanArmour.Count - 1;
			}

			//	equip stock part if no part is equiped
			if(stock.PartID == KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor || String.IsNullOrEmpty(KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor))
			{
				// An empty or null EquippedVanArmor means the stock armour: the readout shows its
				// zero bonus, and the confirmed index points at the stock entry.
				string armorToUse = "armour_stock";
				armourImage.sprite = KoAssetLoader.LoadSpriteFromAtlas(VAN_ATLAS_PATH, armorToUse);
				armourName.text = KoLocalizationManager.Instance.Translate(VAN_PREFIX + armorToUse).ToUpper();
				armourReadout.text = KoLocalizationManager.Instance.TranslateWithReplacements("van_stat_armour", "amount", KoLocalizationManager.Instance.Format(stock.BonusAmount));

				// Example: with no armour equipped and settings holding one armour part, vanArmour
				// becomes [stock, part] after the loop below, and vanArmourToUse is 0.
				vanArmourToUse = stockInPlace;
			}

			//	make stock part for gun
			allreadyIn = false;

			// Same stock handling for guns, using "no_gun" as the sprite and name key.
			for(int i = 0; i < vanGuns.Count; i++)
			{
				if(vanGuns[i].PartID == null)
				{
					allreadyIn = true;
					stockInPlace = i;
				}
			}

			if(!allreadyIn)
			{
				vanGuns.Add(stock);
				stockInPlace = vanGuns.Count - 1;
			}
			
			//	equip stock part if no part is equiped
			if(stock.PartID == KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanGuns || String.IsNullOrEmpty(KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanGuns))
			{
				string gunToUse = "no_gun";
				gunImage.sprite = KoAssetLoader.LoadSpriteFromAtlas(VAN_ATLAS_PATH, gunToUse);
				gunName.text = KoLocalizationManager.Instance.Translate(VAN_PREFIX + gunToUse).ToUpper();
				damageReadout.text = KoLocalizationManager.Instance.TranslateWithReplacements("van_stat_damage", "amount", KoLocalizationManager.Instance.Format(stock.BonusAmount));

				vanGunToUse = stockInPlace;
			}

			// Sorts each settings part into its category list, skipping parts already present from
			// an earlier enable, and refreshes the readout and confirmed index for the part that
			// player data says is equipped.
			for(int i = 0; i < parts.Count; i++)
			{
				switch(parts[i].PartType)
				{
					case E_MurderVanPartType.Armour:
						if(!vanArmour.Contains(parts[i]))
						{
							vanArmour.Add(parts[i]);
						}

						// Only a non-null stored ID can match here, because the stored value is
						// compared with real part IDs; the stock case was already handled above.
						if(parts[i].PartID == KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor)
						{
							armourImage.sprite = KoAssetLoader.LoadSpriteFromAtlas(VAN_ATLAS_PATH, parts[i].PartID.ToLower());
							armourName.text = KoLocalizationManager.Instance.Translate(VAN_PREFIX + parts[i].PartID.ToLower()).ToUpper();
							armourReadout.text = KoLocalizationManager.Instance.TranslateWithReplacements("van_stat_armour", "amount", KoLocalizationManager.Instance.Format(parts[i].BonusAmount));
							vanArmourToUse = vanArmour.IndexOf(parts[i]);
						}
						break;
					case E_MurderVanPartType.Guns:
						if(!vanGuns.Contains(parts[i]))
						{
							vanGuns.Add(parts[i]);
						}

						if(parts[i].PartID == KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanGuns)
						{
							gunImage.sprite = KoAssetLoader.LoadSpriteFromAtlas(VAN_ATLAS_PATH, parts[i].PartID.ToLower());
							gunName.text = KoLocalizationManager.Instance.Translate(VAN_PREFIX + parts[i].PartID.ToLower()).ToUpper();
							damageReadout.text = KoLocalizationManager.Instance.TranslateWithReplacements("van_stat_damage", "amount", KoLocalizationManager.Instance.Format(parts[i].BonusAmount));
							vanGunToUse = vanGuns.IndexOf(parts[i]);
						}
						break;
					case E_MurderVanPartType.Wheels:
						if(!vanTires.Contains(parts[i]))
						{
							vanTires.Add(parts[i]);
						}

						if(parts[i].PartID == KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanWheels)
						{
							tireImage.sprite = KoAssetLoader.LoadSpriteFromAtlas(VAN_ATLAS_PATH, parts[i].PartID.ToLower());
							tireName.text = KoLocalizationManager.Instance.Translate(VAN_PREFIX + parts[i].PartID.ToLower()).ToUpper();
							speedReadout.text = KoLocalizationManager.Instance.TranslateWithReplacements("van_stat_speed", "amount", KoLocalizationManager.Instance.FormatWithDecimalPlaces(parts[i].BonusAmount, 1));
							vanTiresToUse = vanTires.IndexOf(parts[i]);
						}
						break;

					default:
						Debug.LogError("invalid part of type" + parts[i].PartType.ToString() + "was there a mistake or a new type added?");
						break;
				}
			}

			//	EquipTires if non is equiped
			if(String.IsNullOrEmpty(KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanWheels))
			{
				// With no wheels equipped, the first wheel from settings becomes the confirmed
				// wheel. This needs at least one wheel part in settings, because vanTires has no
				// stock entry.
				tireImage.sprite = KoAssetLoader.LoadSpriteFromAtlas(VAN_ATLAS_PATH, vanTires[0].PartID.ToLower());
				tireName.text = KoLocalizationManager.Instance.Translate(VAN_PREFIX + vanTires[0].PartID.ToLower()).ToUpper();
				speedReadout.text = KoLocalizationManager.Instance.TranslateWithReplacements("van_stat_speed", "amount", KoLocalizationManager.Instance.FormatWithDecimalPlaces(vanTires[0].BonusAmount, 1));
				vanTiresToUse = vanTires.IndexOf(vanTires[0]);
			}
		}
		#endregion

		#region Cleanup
		private void OnDisable()
		{
			// Tears down the carousel buttons, returns the van to the origin and turns off the
			// preview camera. The lists and confirmed indices are kept for the next enable.
			for(int i = 0; i < buttons.Count; i++)
			{
				buttons[i].CleanUp();
			}

			buttons.Clear();

			if(vanObject != null)
			{
				// Moves the van from the x = 52 display position back to the origin.
				vanObject.transform.position = new Vector3(0,0,0);
			}
			
			if(camera != null)
			{
				camera.enabled = false;
			}
		}
		#endregion

		#region Interactions
		public void SelectCharacter(int index)
		{
			SelectCharacter(index, false);
		}

		public void SelectCharacter(int index, bool centerCarouselOnCharacter)
		{
			// The layer name is turned into a layer number with LayerMask.NameToLayer, which
			// returns -1 for a layer name that does not exist.
			string layerName = string.IsNullOrEmpty(overrideLayerName) ? "Player" : overrideLayerName;
			selector.SelectCharacter(index, LayerMask.NameToLayer(layerName));
			
			
			UpdateCharacter(centerCarouselOnCharacter);
		}
		
		public void SelectCharacter(int index, string layerName)
		{
			SelectCharacter(index, layerName, false);
		}
		
		public void SelectCharacter(int index, string layerName, bool centerCarouselOnCharacter)
		{
			selector.SelectCharacter(index, LayerMask.NameToLayer(layerName));

			UpdateCharacter(centerCarouselOnCharacter);
		}

		/// <summary>
		/// Previews the part at this index in the current category. It writes that part into player
		/// data as the equipped part without checking ownership, so UpdateVan and the rebuilt van
		/// show it. Close, CloseToStore and ChangeVanCategory later restore the confirmed part.
		/// </summary>
		public void SelectPart(int index)
		{
			string nameToCheck = string.Empty;

			switch(carouselVanType)
			{
				case E_MurderVanPartType.Armour:
					nameToCheck = vanArmour[index].PartID != null ? vanArmour[index].PartID.ToLower() : "armour_stock";
					armourImage.sprite = KoAssetLoader.LoadSpriteFromAtlas(VAN_ATLAS_PATH, nameToCheck);
					armourName.text = KoLocalizationManager.Instance.Translate(VAN_PREFIX + nameToCheck).ToUpper();
					armourReadout.text = KoLocalizationManager.Instance.TranslateWithReplacements("van_stat_armour", "amount", KoLocalizationManager.Instance.Format(vanArmour[index].BonusAmount));

					// A null ID is stored for the stock armour, which InitVan and UpdateVan read
					// as "stock equipped".
					KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor = vanArmour[index].PartID;
					// The selected marker shows only when the previewed index is the confirmed
					// one; the select button shows in every other case.
					vanSelected.SetActive(index == vanArmourToUse);
					vanSelectButton.gameObject.SetActive(!vanSelected.activeSelf);
					break;
				case E_MurderVanPartType.Guns:
					nameToCheck = vanGuns[index].PartID != null ? vanGuns[index].PartID.ToLower() : "no_gun";
					gunImage.sprite = KoAssetLoader.LoadSpriteFromAtlas(VAN_ATLAS_PATH, nameToCheck);
					gunName.text = KoLocalizationManager.Instance.Translate(VAN_PREFIX + nameToCheck).ToUpper();
					damageReadout.text = KoLocalizationManager.Instance.TranslateWithReplacements("van_stat_damage", "amount", KoLocalizationManager.Instance.Format(vanGuns[index].BonusAmount));

					KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanGuns = vanGuns[index].PartID;
					vanSelected.SetActive(index == vanGunToUse);
					vanSelectButton.gameObject.SetActive(!vanSelected.activeSelf);
					break;
				case E_MurderVanPartType.Wheels:
					// Wheels have no null fallback because every wheel has an ID.
					tireImage.sprite = KoAssetLoader.LoadSpriteFromAtlas(VAN_ATLAS_PATH, vanTires[index].PartID.ToLower());
					tireName.text = KoLocalizationManager.Instance.Translate(VAN_PREFIX + vanTires[index].PartID.ToLower()).ToUpper();
					speedReadout.text = KoLocalizationManager.Instance.TranslateWithReplacements("van_stat_speed", "amount", KoLocalizationManager.Instance.FormatWithDecimalPlaces(vanTires[index].BonusAmount, 1));
					
					KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanWheels = vanTires[index].PartID;
					vanSelected.SetActive(index == vanTiresToUse);
					vanSelectButton.gameObject.SetActive(!vanSelected.activeSelf);	
					break;
				default:
					Debug.LogError("invalid part of type" + carouselVanType.ToString() + "was there a mistake or a new type added?");
					break;
			}

			// Redraws price panels and rebuilds the van for the part just previewed.
			UpdateVan();
		}

		public void SelectButton() 
		{
			// Acts on whichever panel is visible. For the previewed character or part it either
			// confirms it when owned, or tries to buy it according to its price type.
			UdPlayerData prefs = KoSingletonPrefab<UdPlayerData>.Instance;
			if(panels[0].activeSelf)
			{
				// A character counts as owned if the player has that character's item or the "all
				// characters" item.
				bool itemIsOwned = (prefs.NumItem(selector.CurrentCharacter.Name) > 0)  || prefs.NumItem("all characters") > 0;
				
				if(itemIsOwned)
				{
					KoEvents.DispatchEvent("BUTTON_AUDIO", gameObject, UdAudioManager.ButtonSound.Select);
					currentIndex = selector.CurrentCharacter.Index;
					characterScreenFace.sprite = KoAssetLoader.LoadSpriteFromAtlas(ATLAS_PATH, FACE_PREFIX+selector.CurrentCharacter.Name.ToLower());
					// Confirming copies player data's CurrentCharacter into LastPlayedCharacter,
					// which the next OnEnable reselects.
					KoSingletonPrefab<UdPlayerData>.Instance.LastPlayedCharacter = KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacter;
				}
				else
				{
					bool purchased = false;

					switch(selector.CurrentCharacter.PriceType)
					{
						case UdCharacterSettings.CharacterPriceType.COINS:
							// SubtactItem returns whether the coins could be taken. When they
							// could not, purchased stays false and the coin pack popup opens with
							// the price.
							purchased = KoSingletonPrefab<UdPlayerData>.Instance.SubtactItem("coins", selector.CurrentCharacter.Price);
							
							if(!purchased)
							{
								EventParamsInfo eventParams = new EventParamsInfo(selector.CurrentCharacter.Price);
								KoSingletonComponent<UdPopupManager>.Instance.ShowPopup("purchaseCoinPack", eventParams);
							}
								
							break;

						case UdCharacterSettings.CharacterPriceType.TOKENS:
							// Tokens are stored per character under "<Name>_token"; for example, a
							// price of 10 needs 10 of that item.
							string key = string.Format("{0}_token", selector.CurrentCharacter.Name);
							purchased = KoSingletonPrefab<UdPlayerData>.Instance.SubtactItem(key, selector.CurrentCharacter.Price);						
							break;
						case UdCharacterSettings.CharacterPriceType.IAP:
							// An in-app purchase completes later through OnIAPPurchase, so
							// purchased stays false here and the ChangeCharacter sound plays
							// instead of the purchase sound.
							if(purchasePack != null)
							{
								KoSingletonManager<UdShopManager>.Get.PurchaseProduct(purchasePack.iapId, OnIAPPurchase);
							}
							break;
						case UdCharacterSettings.CharacterPriceType.UNAVAILABLE:
							break;
						case UdCharacterSettings.CharacterPriceType.NONE:
							// A NONE price makes the character free: it is granted and confirmed
							// as a purchase.
							purchased = true;
							break;
						default:
							break;
					}

					// On success the character item is added, an economy event records the spend
					// as a negative amount, the last zombie-mode play time is reset to
					// DateTime.MinValue, the character is confirmed, and player data is saved.
					if(purchased)
					{
						KoEvents.DispatchEvent("BUTTON_AUDIO", gameObject, UdAudioManager.ButtonSound.Purchase);
						KoSingletonPrefab<UdPlayerData>.Instance.AddItem(selector.CurrentCharacter.Name, 1);
						currentIndex = selector.CurrentCharacter.Index;

						KoEvents.DispatchEvent("In_Game_Economy", "Character Purchase", selector.CurrentCharacter.Name,  (-1 * selector.CurrentCharacter.Price), 0, "Main Menu");
						KoSingletonPrefab<UdPlayerData>.Instance.setLastZombieModePlaytime(selector.CurrentCharacter.IdName, DateTime.MinValue);
						
						currentIndex = selector.CurrentCharacter.Index;
						characterScreenFace.sprite = KoAssetLoader.LoadSpriteFromAtlas(ATLAS_PATH, FACE_PREFIX+selector.CurrentCharacter.Name.ToLower());
						
						KoSingletonPrefab<UdPlayerData>.Instance.LastPlayedCharacter = KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacter;
						UdSerializationManager.Get.Save();
					}
					else
					{
						KoEvents.DispatchEvent("BUTTON_AUDIO", gameObject, UdAudioManager.ButtonSound.ChangeCharacter);
					}
				}

				UpdateCharacter();
			}
			else
			{
				// Looks up the previewed part of the current category by matching player data's
				// equipped ID. Stock parts have a null ID and stay owned, so they are never
				// bought.
				bool itemIsOwned = true;

				UdMurderVanPart partToBeEquiped = null;

				//would have made a method for this but c# out param works a bit differently than java so this needs to be done :( 
				int index = 0;

				switch(carouselVanType)
				{
					case E_MurderVanPartType.Armour:
						// Takes the first entry whose PartID equals the stored equipped armour ID;
						// for a null stored ID that is the stock entry.
						for(int i = 0; i < vanArmour.Count; i++)
						{
							if(vanArmour[i].PartID == KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor)
							{
								partToBeEquiped = vanArmour[i];
								index = i;
								break;
							}
						}

						break;
					case E_MurderVanPartType.Guns:
						for(int i = 0; i < vanGuns.Count; i++)
						{
							if(vanGuns[i].PartID == KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanGuns)
							{
								partToBeEquiped = vanGuns[i];
								index = i;
								break;
							}
						}

						break;
					case E_MurderVanPartType.Wheels:
						for(int i = 0; i < vanTires.Count; i++)
						{
							if(vanTires[i].PartID == KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanWheels)
							{
								partToBeEquiped = vanTires[i];
								index = i;
								break;
							}
						}
						break;
					default:
						Debug.LogError("invalid part of type" + carouselVanType + "was there a mistake or a new type added?");
						break;
				}

				// Owned parts are counted under their PartID item key.
				if(partToBeEquiped.PartID != null)
				{
					itemIsOwned = prefs.NumItem(partToBeEquiped.PartID) > 0;
				}

				if(itemIsOwned)
				{
					ChangePartEquiped();
					UpdateVan();
				}
				else
				{
					bool purchased = false;
					// The same price rules as characters, except that the token key is
					// "<PartID>_token" and the price comes from PriceAmount.
					switch(partToBeEquiped.PriceType)
					{
						case UdCharacterSettings.CharacterPriceType.COINS:
							purchased = KoSingletonPrefab<UdPlayerData>.Instance.SubtactItem("coins", partToBeEquiped.PriceAmount);
							
							if(!purchased)
							{
								EventParamsInfo eventParams = new EventParamsInfo(partToBeEquiped.PriceAmount);
								KoSingletonComponent<UdPopupManager>.Instance.ShowPopup("purchaseCoinPack", eventParams);
							}
								
							break;

						case UdCharacterSettings.CharacterPriceType.TOKENS:
							string key = string.Format("{0}_token", partToBeEquiped.PartID);
							purchased = KoSingletonPrefab<UdPlayerData>.Instance.SubtactItem(key, partToBeEquiped.PriceAmount);						
							break;
						case UdCharacterSettings.CharacterPriceType.IAP:
							if(purchasePack != null)
							{
								KoSingletonManager<UdShopManager>.Get.PurchaseProduct(purchasePack.iapId, OnIAPPurchase);
							}
							break;
						case UdCharacterSettings.CharacterPriceType.UNAVAILABLE:
							break;
						case UdCharacterSettings.CharacterPriceType.NONE:
							purchased = true;
							break;
						default:
							break;
					}

					// A purchase commits only for a part with an ID. It grants the part item,
					// records the spend, confirms the part and saves.
					if(purchased && partToBeEquiped.PartID != null)
					{
						KoEvents.DispatchEvent("BUTTON_AUDIO", gameObject, UdAudioManager.ButtonSound.Purchase);
						KoSingletonPrefab<UdPlayerData>.Instance.AddItem(partToBeEquiped.PartID, 1);

						KoEvents.DispatchEvent("In_Game_Economy", "Van Part Purchase", partToBeEquiped.PartID,  (-1 * partToBeEquiped.PriceAmount), 0, "Main Menu");
						
						ChangePartEquiped();
						UpdateVan();

						UdSerializationManager.Get.Save();
					}
					else
					{
						KoEvents.DispatchEvent("BUTTON_AUDIO", gameObject, UdAudioManager.ButtonSound.ChangeCharacter);
					}
				}
			}
		}

		/// <summary>
		/// Makes the previewed part of the current category the confirmed one. This relies on
		/// buttons[i] matching the i-th entry of that category's list, as built by InitCarousel.
		/// </summary>
		private void ChangePartEquiped()
		{
			switch(carouselVanType)
			{
				case E_MurderVanPartType.Armour:
					for(int i = 0; i < vanArmour.Count; i++)
					{
						// Clears every check mark, then checks the entry whose ID matches the
						// stored equipped value and records its index as confirmed.
						buttons[i].ChangeCheckMark(false);

						if(vanArmour[i].PartID == KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor)
						{
							vanArmourToUse = i;
							buttons[i].ChangeCheckMark(true);
						}
					}
					break;
				case E_MurderVanPartType.Guns:
					for(int i = 0; i < vanGuns.Count; i++)
					{
						buttons[i].ChangeCheckMark(false);

						if(vanGuns[i].PartID == KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanGuns)
						{
							vanGunToUse = i;
							buttons[i].ChangeCheckMark(true);
						}
					}

					break;
				case E_MurderVanPartType.Wheels:
					for(int i = 0; i < vanTires.Count; i++)
					{
						buttons[i].ChangeCheckMark(false);

						if(vanTires[i].PartID == KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanWheels)
						{
							vanTiresToUse = i;
							buttons[i].ChangeCheckMark(true);
						}
					}
					break;
				default:
					Debug.LogError("invalid part of type" + carouselVanType + "was there a mistake or a new type added?");
					break;
			}

			// After a commit, the previewed part is the confirmed part, so the selected marker
			// always shows and the select button is hidden.
			vanSelected.SetActive(true);
			vanSelectButton.gameObject.SetActive(false);
		}
		#endregion

		#region Settings
		public void ChangePanel(int index)
		{
			// Does nothing if the requested panel is already showing, which avoids rebuilding the
			// carousel and the van for no reason.
			if(currentPanelIndex != index)
			{
				currentPanelIndex = index;

				for(int i = 0; i < panels.Length; i++)
				{
					panels[i].SetActive(i == index);
					// The chosen tab gets inactiveButton and the other tabs get activeButton.
					panelButtons[i].sprite = i == index ? inactiveButton : activeButton;
				}

				InitCarousel();

				// The character panel hides the van and redraws the character details; any other
				// panel shows the van and redraws the part details.
				if(index == 0)
				{
					if(vanObject != null)
					{
						vanObject.SetActive(false);
					}
					UpdateCharacter();
				}
				else
				{
					if(vanObject != null)
					{
						vanObject.SetActive(true);
					}
					UpdateVan();
				}
			}
		}

		/// <summary>
		/// Redraws whichever panel currentPanelIndex says is showing; OnIAPPurchase calls this
		/// after a purchase succeeds or fails.
		/// </summary>
		public void UpdateUI()
		{
			if(currentPanelIndex == 0)
			{
				UpdateCharacter();
			}
			else
			{
				UpdateVan();
			}
		}

		public void ChangeVanCategory(int index)
		{
			// The button index maps straight onto E_MurderVanPartType, so the category buttons
			// must be ordered like the enum values.
			E_MurderVanPartType newType = (E_MurderVanPartType)index;

			// Before switching, the old category's preview goes back to its confirmed part, so an
			// unbought preview does not stay in player data after leaving the category.
			switch(carouselVanType)
			{
				case E_MurderVanPartType.Armour:
					SelectPart(vanArmourToUse);
					break;
				case E_MurderVanPartType.Guns:
					SelectPart(vanGunToUse);
					break;
				case E_MurderVanPartType.Wheels:
					SelectPart(vanTiresToUse);
					break;
				default:
					Debug.LogError("invalid part of type" + newType + "was there a mistake or a new type added?");
					break;
			}

			// The carousel is rebuilt for the new category, and InitCarousel previews and centers
			// its confirmed part.
			carouselVanType = newType;
			InitCarousel();

			UpdateVan();

			// Preload the van so we don't see popping around.
			KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor = vanArmour[vanArmourToUse].PartID;
			KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanGuns = vanGuns[vanGunToUse].PartID;
			KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanWheels = vanTires[vanTiresToUse].PartID;
			
			// Cleared so that the RecacheVan callback can set the new van object, place it at the
			// display position and show it.
			vanObject = null;
			
			UdMurderVan.RecacheVan(() =>
			{
				vanObject = UdMurderVan._vanObject;
				vanObject.transform.position = new Vector3(52,0,0);
				vanObject.SetActive(true);
			});

			// The chosen category gets inactiveCategory and the others get activeCategory, which
			// matches the tab sprites in ChangePanel.
			for(int i = 0; i < categoryButtons.Length; i++)
			{
				categoryButtons[i].sprite = i == index ? inactiveCategory : activeCategory;
			}

			// Previews the new category's confirmed part again after the rebuild, so the readouts
			// and select/selected state match it.
			switch(newType)
			{
				case E_MurderVanPartType.Armour:
					SelectPart(vanArmourToUse);
					break;
				case E_MurderVanPartType.Guns:
					SelectPart(vanGunToUse);
					break;
				case E_MurderVanPartType.Wheels:
					SelectPart(vanTiresToUse);
					break;
				default:
					Debug.LogError("invalid part of type" + newType + "was there a mistake or a new type added?");
					break;
			}
		}

		public void UpdateVan()
		{
			// Turns the character camera off, finds the previewed part of the current category,
			// and shows either the select panel or the panel for its price type. It then asks for
			// the van to be rebuilt with the stored parts.
			if(camera != null)
			{
				camera.enabled = false;
			}

			UdPlayerData prefs = KoSingletonPrefab<UdPlayerData>.Instance;

			bool itemIsOwned = true;
			UdMurderVanPart currentlyEquiped = null;

			//would have made a method for this but c# out param works a bit differently than java so this needs to be done :(
			switch(carouselVanType)
			{
				// The match uses the stored equipped ID, so the part SelectPart just previewed is
				// the one described here, not necessarily the confirmed part.
				case E_MurderVanPartType.Armour:
					for(int i = 0; i < vanArmour.Count; i++)
					{
						if(vanArmour[i].PartID == KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor)
						{
							currentlyEquiped = vanArmour[i];
							break;
						}
					}

					break;
				case E_MurderVanPartType.Guns:
					for(int i = 0; i < vanGuns.Count; i++)
					{						
						if(vanGuns[i].PartID == KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanGuns)
						{
							currentlyEquiped = vanGuns[i];
							break;
						}
					}

					break;
				case E_MurderVanPartType.Wheels:
					for(int i = 0; i < vanTires.Count; i++)
					{							
						if(vanTires[i].PartID == KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanWheels)
						{
							currentlyEquiped = vanTires[i];
							break;
						}
					}
					break;
				default:
					Debug.LogError("invalid part of type" + carouselVanType + "was there a mistake or a new type added?");
					break;
			}

			// Stock parts have a null ID and always count as owned, so they always show the select
			// panel.
			if(currentlyEquiped.PartID != null)
			{
				itemIsOwned = prefs.NumItem(currentlyEquiped.PartID) > 0;
			}

			// The cost component is optional and is only updated when assigned.
			if(vanCost != null)
			{
				vanCost.SetCost(currentlyEquiped.PriceType, currentlyEquiped.PriceAmount, currentlyEquiped.PartID);
			}

			if(!itemIsOwned)
			{
				// All four panels are hidden first, and then at most one is turned back on. An
				// unowned part priced NONE keeps all four hidden with the button usable.
				vanSelectButton.interactable = true;
				vanSelectPanel.SetActive(false);
				vanPurchasePanel.SetActive(false);
				vanIapPanel.SetActive(false);
				vanUnavailablePanel.SetActive(false);
					
				if(currentlyEquiped.PriceType == UdCharacterSettings.CharacterPriceType.COINS)
				{
					vanPurchasePanel.SetActive(true);
				}
				else if(currentlyEquiped.PriceType == UdCharacterSettings.CharacterPriceType.TOKENS)
				{
					vanPurchasePanel.SetActive(true);
				}
				else if(currentlyEquiped.PriceType == UdCharacterSettings.CharacterPriceType.IAP)
				{
					purchasePack = null;

					// Takes the first store entry whose group equals the part's IAP ID and asks
					// the store manager for that product. When nothing matches, purchasePack stays
					// null.
					EsStoreProductDatabase storeDB = EsStaticData.Get.StoreDB;
					for(int i = 0; i < storeDB.Count; ++i)
					{
						EsStoreProduct storeProduct = storeDB.StoreProduct(i);
						if(storeProduct.group == currentlyEquiped.IAPId)
						{
							purchasePack = Ko_StoreManager.Get.GetProduct(storeProduct.iapId);
							break;
						}
					}

					vanIapPanel.SetActive(true);
						
					Sprite iapImage = KoAssetLoader.LoadSpriteFromAtlas(MAIN_ATLAS_PATH, currentlyEquiped.IAPSprite);
					if(iapImage != null)
					{	
						vanPackImage.sprite = iapImage;
					}

					if(purchasePack != null)
					{
						vanCostText.text = purchasePack.price;
					}
					else
					{
						// Without a store product there is no price to show, so the text becomes
						// "?" and the select button is disabled.
						vanCostText.text = "?";
						vanSelectButton.interactable = false;
					}
				}					
				else if(currentlyEquiped.PriceType == UdCharacterSettings.CharacterPriceType.UNAVAILABLE)
				{
					vanUnavailablePanel.SetActive(true);
					vanSelectButton.interactable = false;
				}
			}
			else
			{
				vanSelectPanel.SetActive(true);
				vanPurchasePanel.SetActive(false);
				vanIapPanel.SetActive(false);
				vanUnavailablePanel.SetActive(false);
				vanSelectButton.interactable = true;
			}

			// If RecacheVan calls back later, vanObject is still null below, so the van object
			// cached now is shown at the display position in the meantime.
			vanObject = null;
			
			UdMurderVan.RecacheVan(() =>
			{
				vanObject = UdMurderVan._vanObject;
				vanObject.transform.position = new Vector3(52,0,0);
				vanObject.SetActive(true);
			});


			if(vanObject == null)
			{	
				vanObject = UdMurderVan._vanObject;

				if(vanObject != null)
				{
					vanObject.SetActive(true);
					vanObject.transform.position = new Vector3(52,0,0);
				}
			}
		}

		/// <summary>
		/// Turns the character camera on and, when the character panel is showing, redraws
		/// everything for the previewed character. When centerCarouselOnSelected is true, it also
		/// asks LateUpdate to center the carousel on the confirmed character's button.
		/// </summary>
		public void UpdateCharacter(bool centerCarouselOnSelected = false)
		{
			if(camera != null)
			{
				camera.enabled = true;
			}

			// Does nothing beyond turning on the camera when the van panel is showing.
			if(panels[0].activeSelf)
			{
				UdPlayerData prefs = KoSingletonPrefab<UdPlayerData>.Instance;

				// Uses the same ownership rule as SelectButton: the character's own item or the
				// "all characters" item.
				bool itemIsOwned = (prefs.NumItem(selector.CurrentCharacter.Name) > 0)  || prefs.NumItem("all characters") > 0;
				
				if(cost != null)
				{
					cost.SetCost(selector.CurrentCharacter.PriceType, selector.CurrentCharacter.Price, selector.CurrentCharacter.Name);
				}
				characterName.text = KoLocalizationManager.Instance.Translate(CHARACTER_PREFIX + selector.CurrentCharacter.Name.ToLower()).ToUpper();

				ability1.text = KoLocalizationManager.Instance.TranslateWithReplacements(selector.CurrentCharacter.BonusLoc, "amount", selector.CurrentCharacter.BonusAmount.ToString());
				Sprite icon = KoAssetLoader.LoadSpriteFromAtlas(MAIN_ATLAS_PATH, selector.CurrentCharacter.BonusIcon);
				if(icon != null)
				{	
					ability1Icon.sprite = icon;
				}

				// The container holding selectPanel is hidden while the previewed character is the
				// confirmed one, so no select button is offered for it.
				selectPanel.transform.parent.gameObject.SetActive(!(currentIndex == selector.CurrentCharacter.Index));

				string gun = selector.CurrentCharacter.Gun;
				// Weapon icon and name update only when the character's gun key exists in gun
				// settings; otherwise the previous weapon stays on screen.
				if(KoSingletonPrefab<UdGameManager>.Instance.Settings.GunSettings.ContainsKey(gun))
				{
					UdGunSettings gunSetting = KoSingletonPrefab<UdGameManager>.Instance.Settings.GunSettings[gun];

					Sprite gunImage = KoAssetLoader.LoadSpriteFromAtlas(MAIN_ATLAS_PATH, gunSetting.LocId);
					if(gunImage != null)
					{
						weaponIcon.sprite = gunImage;
					}
					else
					{
						Debug.LogError("WEAPON AT Art/Atlas/MainAtlas IS NULL");
					}
					weapon.text = KoLocalizationManager.Instance.Translate(gunSetting.LocId).ToUpper();
				}
					
				// The check mark follows the confirmed currentIndex, not the previewed character.
				for(int i = 0; i < buttons.Count; i++)
				{
					buttons[i].ChangeCheckMark(i == currentIndex);
					
					// Only sets the flag; the actual centering happens in LateUpdate.
					if(centerCarouselOnSelected && i == currentIndex)
					{
						currentSelectedIndex = i;
						center = true;
					}
				}

				if(!itemIsOwned)
				{
					// All price panels are reset first, and then the one matching the price type
					// is shown. Coins and tokens share purchasePanel.
					selectButton.interactable = true;

					selectPanel.SetActive(false);
					purchasePanel.SetActive(false);
					iapPanel.SetActive(false);
					unavailablePanel.SetActive(false);
					packText.gameObject.SetActive(false);
					
					if(selector.CurrentCharacter.PriceType == UdCharacterSettings.CharacterPriceType.COINS)
					{
						purchasePanel.SetActive(true);
					}
					else if(selector.CurrentCharacter.PriceType == UdCharacterSettings.CharacterPriceType.TOKENS)
					{
						purchasePanel.SetActive(true);
						
						// Token progress reads as owned over needed; for example, 4 tokens against
						// a price of 10 fills the label with 4 and 10.
						tokenImage.sprite = cost.FindTokenPair(selector.CurrentCharacter.Name).tokenSprite;
						
						int numberOwned = KoSingletonPrefab<UdPlayerData>.Instance.NumItem(string.Format("{0}_token", selector.CurrentCharacter.Name));
						int priceForCharacter = selector.CurrentCharacter.Price;
						
						tokenCount.text = KoLocalizationManager.Instance.TranslateWithReplacements("cost_token_label", "owned", numberOwned.ToString(), "needed", priceForCharacter.ToString());
					}
					else if (selector.CurrentCharacter.PriceType == UdCharacterSettings.CharacterPriceType.IAP)
					{
						// Finds the IAP product the same way as UpdateVan, but also shows the pack
						// description text.
						purchasePack = null;

						EsStoreProductDatabase storeDB = EsStaticData.Get.StoreDB;
						for(int i = 0; i < storeDB.Count; ++i)
						{
							EsStoreProduct storeProduct = storeDB.StoreProduct(i);
							if(storeProduct.group == selector.CurrentCharacter.IAPId)
							{
								purchasePack = Ko_StoreManager.Get.GetProduct(storeProduct.iapId);
								break;
							}
						}

						iapPanel.SetActive(true);
						
						packText.text	= KoLocalizationManager.Instance.Translate(selector.CurrentCharacter.IAPLoc);
						packText.gameObject.SetActive(true);
						
						Sprite iapImage = KoAssetLoader.LoadSpriteFromAtlas(MAIN_ATLAS_PATH, selector.CurrentCharacter.IAPSprite);
						if(iapImage != null)
						{	
							packIcon.sprite = iapImage;
						}

						if(purchasePack != null)
						{
							packCostText.text = purchasePack.price;
						}
						else
						{
							packCostText.text = "?";
							selectButton.interactable = false;
						}

						packText.gameObject.SetActive(true);
					}
					else if(selector.CurrentCharacter.PriceType == UdCharacterSettings.CharacterPriceType.UNAVAILABLE)
						{
							unavailablePanel.SetActive(true);
							selectButton.interactable = false;
						}
				}
				else
				{
					selectPanel.SetActive(true);
					purchasePanel.SetActive(false);
					iapPanel.SetActive(false);
					unavailablePanel.SetActive(false);
					packText.gameObject.SetActive(false);
					selectButton.interactable = true;
				}

				// The token counter shows for unowned token-priced characters, and always for the
				// character whose Name equals the literal tested here.
				tokenContainer.SetActive((selector.CurrentCharacter.PriceType == UdCharacterSettings.CharacterPriceType.TOKENS && !itemIsOwned) || selector.CurrentCharacter.Name == "John");
				
				// For that same character, the loop takes the first progression settings entry, if
				// any exist, because the condition does not depend on i.
				UdCharacterProgressionSettings settings = null;
				for(int i = 0; i < KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings.Count; i++)
				{
					if(selector.CurrentCharacter.Name == "John")
					{
						settings = KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings[i];
						break;
					}
				}

				int entryIndex = 0;

				if(settings != null)
				{
					// Stops at the first entry whose unlock count is above the tokens owned. For
					// example, with entries at 5, 10 and 20 and 7 tokens owned, entryIndex ends at
					// 1.
					for(; entryIndex < settings.Entries.Count; ++entryIndex)
					{
						if (KoSingletonPrefab<UdPlayerData>.Instance.NumItem(string.Format("{0}_token", settings.ProgressionFamilyName)) < settings.Entries[entryIndex].TokenUnlockCount)
						{
							break;
						}
					}

					int numberOwned = KoSingletonPrefab<UdPlayerData>.Instance.NumItem(string.Format("{0}_token", settings.ProgressionFamilyName));

					tokenImage.sprite = settings.TokenSettings.Icon;

					// Below the maximum, the label shows owned against the next unlock count, such
					// as 7 and 10. At or above it, both numbers show the maximum.
					if (numberOwned < settings.MaxTokenCount())
					{
						string tokenText = KoLocalizationManager.Instance.TranslateWithReplacements("cost_token_label", "owned", numberOwned.ToString(), "needed", settings.Entries[entryIndex].TokenUnlockCount.ToString());
						tokenCount.text = tokenText;
					}
					else
					{
						string tokenText = KoLocalizationManager.Instance.TranslateWithReplacements("cost_token_label", "owned", settings.MaxTokenCount().ToString(), "needed", settings.MaxTokenCount().ToString());
						tokenCount.text = tokenText;
					}
				}

				// The selected marker shows exactly when the select button is not active,
				// including when its parent container was hidden above for the confirmed
				// character.
				selectedPanel.SetActive(!selectButton.IsActive());				
			}
		}
		#endregion

		/// <summary>
		/// Leaves the screen. When player art is loaded, it reselects the confirmed character on
		/// the "Player" layer and switches the listed objects. Then it writes the confirmed parts
		/// into player data, dropping any unbought preview, and rebuilds the van at the display
		/// position.
		/// </summary>
		public void Close()
		{
			if (KoSingletonPrefab<UdGameManager>.Instance.PlayerArtIsLoaded)
			{
				SelectCharacter(currentIndex, "Player");

				for (int i = 0; i < objectsToTurnOn.Count; ++i)
				{
					objectsToTurnOn[i].SetActive(true);
				}

				for (int i = 0; i < objectsToTurnOff.Count; ++i)
				{
					objectsToTurnOff[i].SetActive(false);
				}
			}

			if(vanObject != null)
			{
				vanObject.SetActive(false);
			}
				
			// The indices come from InitVan and ChangePartEquiped, so they are valid positions in
			// each list once the screen has been enabled.
			KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor = vanArmour[vanArmourToUse].PartID;
			KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanGuns = vanGuns[vanGunToUse].PartID;
			KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanWheels = vanTires[vanTiresToUse].PartID;

			vanObject = null;

			// The callback sets the new van object and shows it at x = 52.
			UdMurderVan.RecacheVan(() =>
			{
				vanObject = UdMurderVan._vanObject;
				vanObject.transform.position = new Vector3(52,0,0);
				vanObject.SetActive(true);
			} );
		}

		/// <summary>
		/// Puts the confirmed character back on the "Player" layer when this screen is destroyed.
		/// </summary>
		public void OnDestroy()
		{
			SelectCharacter(currentIndex, "Player");
		}

		/// <summary>
		/// Same as Close, but it opens the store and character container instead of turning on
		/// objectsToTurnOn, and the rebuilt van is left hidden at the origin.
		/// </summary>
		public void CloseToStore()
		{
			if (KoSingletonPrefab<UdGameManager>.Instance.PlayerArtIsLoaded)
			{
				SelectCharacter(currentIndex, "Player");
				characterContainer.SetActive(true);
				store.SetActive(true);
					
				for (int i = 0; i < objectsToTurnOff.Count; ++i)
				{
					objectsToTurnOff[i].SetActive(false);
				}
			}

			if(vanObject != null)
			{
				vanObject.SetActive(false);
			}
				
			KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor = vanArmour[vanArmourToUse].PartID;
			KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanGuns = vanGuns[vanGunToUse].PartID;
			KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanWheels = vanTires[vanTiresToUse].PartID;

			vanObject = null;
			
			// Unlike Close, the callback leaves the rebuilt van at the origin and inactive.
			UdMurderVan.RecacheVan(() =>
			{
				vanObject = UdMurderVan._vanObject;
				vanObject.transform.position = new Vector3(0,0,0);
				vanObject.SetActive(false);
			} );
		}

		/// <summary>
		/// Callback for purchases started from SelectButton. On success it confirms the previewed
		/// character and makes it the last played one.
		/// </summary>
		public void OnIAPPurchase(bool successful)
		{
			if(successful)
			{
				KoEvents.DispatchEvent("BUTTON_AUDIO", gameObject, UdAudioManager.ButtonSound.Purchase);

				currentIndex = selector.CurrentCharacter.Index;

				KoSingletonPrefab<UdPlayerData>.Instance.setLastZombieModePlaytime(selector.CurrentCharacter.IdName, DateTime.MinValue);

				currentIndex = selector.CurrentCharacter.Index;
				characterScreenFace.sprite = KoAssetLoader.LoadSpriteFromAtlas(ATLAS_PATH, FACE_PREFIX+selector.CurrentCharacter.Name.ToLower());

				KoSingletonPrefab<UdPlayerData>.Instance.LastPlayedCharacter = KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacter;
			}
			// Runs whether or not the purchase succeeded, so the price panels reflect the current
			// ownership either way.
			UpdateUI();
		}
	}
}
