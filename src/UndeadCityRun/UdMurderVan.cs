/*
 * Murder van power-up. It assembles a van from the player's equipped armour, guns and wheels
 * prefabs, which are loaded asynchronously, and keeps one shared van instance in the static
 * _vanObject for reuse across pickups and for caching elsewhere. LoadVanParts must load the body
 * first, because every other part is parented under a child of the body through the static
 * cacheVanPartsParent. Activating the power-up switches the game into the van state with tilt
 * steering, a box collider and a speed modifier. End undoes each of these and parks the van,
 * inactive, under the world parent.
 */
using UnityEngine;
using UndeadCityRun;
using PrideLin;
using EndlessEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace UndeadCityRun
{
    public class UdMurderVan : UdWeaponPowerUp, KoEventListener
    {
		// Our van object paths
		private const string VAN_PARTS_PARENT_PATH		= "MainJoint/Chassis/VanJoint";

        private const string VAN_BACK_TIRE_PATH			= "MainJoint/Chassis";

		private const string VAN_FRONT_LEFT_TIRE_PATH	= "MainJoint/Chassis/FL_Tire";

		private const string VAN_FRONT_RIGHT_TIRE_PATH	= "MainJoint/Chassis/FR_Tire";

		/// <summary>
		/// These offsets and the yaw below are applied to every part loaded with addOffset left
		/// true. That covers every part except the body.
		/// </summary>
		private const float VAN_PARTS_POSITION_OFFSET_X = -0.8941774f;

		private const float VAN_PARTS_POSITION_OFFSET_Y = -0.6036634f;

		private const float VAN_PARTS_ROTATION_OFFSET_Y = 270;

		/// <summary>
		/// Set only in BuildVan's load callback. TurnOnHeadlights searches it for the headlights
		/// component, so when BuildVan reuses an existing van it keeps its serialized value.
		/// </summary>
		[SerializeField]
		private Transform vanPartsParent;

		/// <summary>
		/// Parent given to each part as it is instantiated. While the body loads it holds the world
		/// parent; afterwards it holds the body's VanJoint child.
		/// </summary>
		private static Transform cacheVanPartsParent;

		private GameObject vanHeadlights;

		/// <summary>
		/// The single shared van. Null means no van has been loaded yet or RecacheVan has just
		/// destroyed it.
		/// </summary>
		public static GameObject _vanObject = null;

		public override E_PowerUpType PowerUpType { get { return E_PowerUpType.MurderVan; } }

		public override bool KillZombies { get { return true; } }

		public override bool AutoPickPath { get { return true; } }

		/// <summary>
		/// Each power-up instance attaches the van under its own PowerUpGO when it starts.
		/// </summary>
		private void Start()
		{
			BuildVan();
		}

		/// <summary>
		/// Linear search by PartID that returns the first match. A null or empty id, or an id with
		/// no match, yields null.
		/// </summary>
		public static UdMurderVanPart GetPartForID(string id)
		{
			UdMurderVanPart part = null;

			if (!string.IsNullOrEmpty(id))
			{
				UdMurderVanSettings vanSettings = KoSingletonPrefab<UdGameManager>.Instance.Settings.MurderVanSettings;
				for (int i = 0; i < vanSettings.MurderVanParts.Count; i++)
				{
					if (vanSettings.MurderVanParts[i].PartID == id)
					{
						part = vanSettings.MurderVanParts[i];
						break;
					}
				}
			}

			return part;
		}

		/// <summary>
		/// Returns an empty string for an unknown id, and LoadVanParts then skips that part.
		/// </summary>
		private static string GetPrefabForID(string id)
		{
			UdMurderVanPart part = GetPartForID(id);
			string vanPartName = string.Empty;
			if (part != null)
			{
				vanPartName = part.PartGOName;
			}
			return vanPartName;
		}

		/// <summary>
		/// Does nothing if a van already exists, and in that case cacheCompleted is not invoked.
		/// Loading with isCaching true leaves the van inactive, so it can be changed before use.
		/// </summary>
		public static void CacheVan(Action cacheCompleted = null)
		{
			if (_vanObject == null)
			{
				cacheVanPartsParent = KoSingletonComponent<EsLevelManager>.Instance.WorldParent;
				KoSingletonPrefab<UdGameManager>.Instance.StartCoroutine(LoadVanParts(true, cacheCompleted));
			}
		}

		/// <summary>
		/// Acts only when a van exists. Otherwise nothing is loaded and the callback is not
		/// invoked.
		/// </summary>
		public static void RecacheVan(Action cacheCompleted = null)
		{
			// To show changes we need to destroy the old one and recache.
			if (_vanObject != null)
			{
				UnityEngine.Object.Destroy(_vanObject);
				_vanObject = null;
				CacheVan(cacheCompleted);
			}
		}


		public void BuildVan()
		{
			if (_vanObject == null)
			{
				// When there is no cached van, the parts load into the shared parent
				// asynchronously and the van is moved under PowerUpGO once the body has loaded.
				cacheVanPartsParent = KoSingletonComponent<EsLevelManager>.Instance.WorldParent;
				KoSingletonPrefab<UdGameManager>.Instance.StartCoroutine(LoadVanParts(false, () =>
				{
					// By the time this callback runs, LoadVanParts has already pointed
					// cacheVanPartsParent at the body's VanJoint child.
					vanPartsParent = cacheVanPartsParent;
					KoTransformExtension.SetParentAndResetTransform(_vanObject.transform, PowerUpGO.transform);
					_vanObject.SetActive(true);
				}));
			}
			else
			{
				// A cached van is reused directly: it is moved under this power-up and shown.
				KoTransformExtension.SetParentAndResetTransform(_vanObject.transform, PowerUpGO.transform);
				_vanObject.SetActive(true);
			}
		}

		// We want to do this all at once so the cache has all final parts, important with class param isCaching as we don't want to 
		// inc on any stuffs in the pickup if this is not really a pickup but chaching for garage and other places.
		private static IEnumerator LoadVanParts(bool isCaching = false, Action cacheCompleted = null)
		{
			// The equipped IDs are read once, at the start. Changes made later need RecacheVan to
			// take effect.
			UdPlayerData playerData = KoSingletonPrefab<UdPlayerData>.Instance;
			string vanArmourID = playerData.EquippedVanArmor;
			string vanGunsID = playerData.EquippedVanGuns;
			string vanWheelsID = playerData.EquippedVanWheels;
			string vanArmourPrefabName = GetPrefabForID(vanArmourID);
			string vanGunsPrefabName = GetPrefabForID(vanGunsID);
			string vanWheelsPrefabName = String.Empty; 
			
			// make sure we have wheels, if not default to base price level
			if (!String.IsNullOrEmpty(vanWheelsID)){
				vanWheelsPrefabName = GetPrefabForID(vanWheelsID);
			} else {
				// An empty wheels ID falls back to the part with ID "basic".
				vanWheelsPrefabName = GetPrefabForID("basic");	//basic
			}
			
			// Wait for the van body, then load the other parts
			bool wait = true;
			string vanPath = EsUtils.CreatePath("Assets/Prefabs/Van Parts/", "Van", ".prefab");
			// The body is loaded with no offset and as the root, so it becomes _vanObject at an
			// identity local transform under the world parent. It is the only load that passes
			// isCaching.
			KoSingletonPrefab<KoAssetLoader>.Instance.LoadAsset<GameObject>("vanparts", vanPath, (pPartGo, pIsNewAsset, pBundle, pIsNewBundle) => { VanPartLoaded(pPartGo, pIsNewAsset, pBundle, pIsNewBundle, false, true, isCaching); wait = false;});
			while(wait)
			{
				yield return new WaitForEndOfFrame();
			}
			
			// From here on, parts are parented under the body. WheelsLoaded also relies on
			// _vanObject being set by this point.
			cacheVanPartsParent = _vanObject.transform.FindChild(VAN_PARTS_PARENT_PATH);

			if (cacheVanPartsParent == null)
			{
				Debug.LogError("VanPartsParent is null");
			}

			// Load the bits of van that are selected
			if (!String.IsNullOrEmpty(vanArmourPrefabName))
			{
				Debug.Log("Loading Van Part: " + vanArmourID);
				string armourPath = EsUtils.CreatePath("Assets/Prefabs/Van Parts/", vanArmourPrefabName, ".prefab");
				// Armour, guns and wheels are requested without waiting, so cacheCompleted at the
				// end may run before their callbacks have.
				KoSingletonPrefab<KoAssetLoader>.Instance.LoadAsset<GameObject>("vanparts", armourPath, (pPartGo, pIsNewAsset, pBundle, pIsNewBundle) => VanPartLoaded(pPartGo, pIsNewAsset, pBundle, pIsNewBundle));
			}

			if (!String.IsNullOrEmpty(vanGunsPrefabName))
			{
				// Load the bits of van that are selected
				Debug.Log("Loading Van Part: " + vanGunsPrefabName);
				// Guns come from the "vanguns" bundle and the Guns subfolder. The other parts use
				// "vanparts".
				string gunsPath = EsUtils.CreatePath("Assets/Prefabs/Van Parts/Guns/", vanGunsPrefabName, ".prefab");
				KoSingletonPrefab<KoAssetLoader>.Instance.LoadAsset<GameObject>("vanguns", gunsPath, (pPartGo, pIsNewAsset, pBundle, pIsNewBundle) => VanPartLoaded(pPartGo, pIsNewAsset, pBundle, pIsNewBundle));
			}

			if (!String.IsNullOrEmpty(vanWheelsPrefabName))
			{
				// Load the bits of van that are selected
				Debug.Log("Loading Van Part: " + vanWheelsPrefabName);
				string wheelsPath = EsUtils.CreatePath("Assets/Prefabs/Van Parts/", vanWheelsPrefabName, ".prefab");
				KoSingletonPrefab<KoAssetLoader>.Instance.LoadAsset<GameObject>("vanparts", wheelsPath, WheelsLoaded);
			}

			if (cacheCompleted != null)
			{
				cacheCompleted();
			}
		}

		/// <summary>
		/// Instantiates a loaded prefab and places it under cacheVanPartsParent at unit scale. The
		/// root gets an identity pose and every other part gets the fixed offset. All renderers are
		/// switched on. Only the body is deactivated when caching, and the other parts are children
		/// of it, so they are hidden with it.
		/// </summary>
		private static GameObject VanPartLoaded(GameObject pPartGo, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle, bool addOffset=true, bool isVanRoot=false, bool isCaching=false)
		{
			// Do shader thing
			KoAssetBundleLoader.LoadShaders(pPartGo);

			// Instantiate the van part
			GameObject vanPart = UnityEngine.Object.Instantiate(pPartGo);

			if (isVanRoot)
			{
				_vanObject = vanPart;
			}

			// Strips the 7-character "(Clone)" suffix Unity adds to instantiated objects, e.g.
			// "Van(Clone)" becomes "Van".
			vanPart.name = vanPart.name.Substring(0, vanPart.name.Length - 7);

			Transform vanPartTransform = vanPart.transform;
			KoTransformExtension.SetParentAndResetTransform(vanPartTransform, cacheVanPartsParent.transform);
			vanPartTransform.localScale = Vector3.one;

			if (!addOffset)
			{
				vanPartTransform.localPosition = Vector3.zero;
				vanPartTransform.localRotation = Quaternion.identity;
			}
			else
			{
				vanPartTransform.localPosition = new Vector3(VAN_PARTS_POSITION_OFFSET_X, VAN_PARTS_POSITION_OFFSET_Y, 0);
				vanPartTransform.localRotation = Quaternion.Euler(0, VAN_PARTS_ROTATION_OFFSET_Y, 0);
			}

			Renderer[] renderers = vanPart.GetComponentsInChildren<Renderer>();
			for (int i = 0; i < renderers.Length; i++)
			{
				renderers[i].enabled = true;
			}

			// We want car cached then activated later so we can make changes before its use in game.
			if (isCaching)
			{
				vanPart.SetActive(false);
			}

			return vanPart;
		}

		/// <summary>
		/// The wheels object carries UdMurderVanWheels. Its front-left and front-right wheel
		/// transforms are moved onto the body's tyre joints, and the object itself is moved under
		/// the chassis for the back wheels.
		/// </summary>
		private static void WheelsLoaded(GameObject pPartGo, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle)
		{
			// Wheels are special because we need to attach 4 wheels
			GameObject wheels = VanPartLoaded(pPartGo, pIsNewAsset, pBundle, pIsNewBundle);
			UdMurderVanWheels script = wheels.GetComponent<UdMurderVanWheels>();

			Transform fl_wheel = _vanObject.transform.FindChild(VAN_FRONT_LEFT_TIRE_PATH);
			Transform fr_wheel = _vanObject.transform.FindChild(VAN_FRONT_RIGHT_TIRE_PATH);
			script.FrontLeftWheel.parent = fl_wheel;
			script.FrontRightWheel.parent = fr_wheel;

			script.transform.parent = _vanObject.transform.FindChild(VAN_BACK_TIRE_PATH);
		}

		/// <summary>
		/// Left empty. The inherited Begin runs inside DelayedMurderVanStartUp instead.
		/// </summary>
		public override void Begin()
		{
		}

		public override void Activate()
		{
		}

		public override void Deactivate()
		{
		}

		public override void End()
		{
			TurnOnHeadlights(false);
			// Move the _vanObject out of harms way
			_vanObject.transform.parent = KoSingletonComponent<EsLevelManager>.Instance.WorldParent;
			_vanObject.transform.localPosition = Vector3.zero;
			_vanObject.transform.localRotation = Quaternion.identity;
			_vanObject.gameObject.SetActive(false);
			
			// Stop the van sounds
			KoEvents.DispatchEvent("END_MURDER_VAN_SOUND");			
            
			UdGameManager gameManager = KoSingletonPrefab<UdGameManager>.Instance;
			gameManager.ShowMurderVanParticles(false);
			gameManager.StartCoroutine(gameManager.ResetFromMurdervan());

			EsInputManager inputManager = KoSingleton<EsInputManager>.Instance;
			// Restores the inputs DelayedMurderVanStartUp disabled. tiltInput, which it enabled,
			// is not touched here.
			inputManager.EnableInput("swipe");
			inputManager.EnableInput("swipe_jump");
			inputManager.EnableInput("keyboard");

			KoSingletonPrefab<UdGameManager>.Instance.Character.SetRendererEnabled(true);

			// Removes the same settings value that DelayedMurderVanStartUp added. Both sides read
			// MurderVanSpeedIncrease.
			KoSingletonComponent<EsLevelManager>.Instance.SplineMover.RemoveSpeedModifier(KoSingletonPrefab<UdGameManager>.Instance.Settings.MurderVanSettings.MurderVanSpeedIncrease);

			((UdPlayerPhysic)KoSingletonComponent<EsLevelManager>.Instance.PlayerPhysic).UseSphereCollider();

			base.End();			
            // The inherited End runs first, then this power-up object is destroyed. The shared van
            // survives because it was reparented above.
            Destroy(gameObject);
		}


		/// <summary>
		/// Replaces the default activation, so the power-up manager is only told once the
		/// coroutine's delay is over. Headlights come on at once.
		/// </summary>
		protected override void ActivatePowerUp()
		{
			ChasingZombiesManager.Instance.DisableZombiesCamera();
			StartCoroutine(DelayedMurderVanStartUp());

			TurnOnHeadlights(true);
		}

		/// <summary>
		/// Van state, inputs, speed and the box collider all take effect at once. The duration is
		/// only handed to the manager 3 seconds later, so the van runs that long before its timer
		/// starts.
		/// </summary>
		private IEnumerator DelayedMurderVanStartUp()
		{
			base.Begin();
			KoSingletonPrefab<UdGameManager>.Instance.ChangeGameState(E_GameState.MurderVan);

			EsInputManager inputManager = KoSingleton<EsInputManager>.Instance;
			inputManager.DisableInput("swipe");
			inputManager.DisableInput("swipe_jump");
			inputManager.DisableInput("keyboard");
			inputManager.EnableInput("tiltInput");

			KoSingletonComponent<EsLevelManager>.Instance.SplineMover.AddSpeedModifier(KoSingletonPrefab<UdGameManager>.Instance.Settings.MurderVanSettings.MurderVanSpeedIncrease);

			((UdPlayerPhysic)KoSingletonComponent<EsLevelManager>.Instance.PlayerPhysic).UseBoxCollider();

			yield return new WaitForSeconds(3.0f);

			// Unlike the other timed power-ups, no upgrade duration is added. The equipped
			// armour's BonusAmount is added instead.
			float baseDuration = KoSingletonComponent<UdPowerUpManager>.Instance.GetBaseDuration(PowerUpType);
			float bonusDuration = 0.0f;

			if (!String.IsNullOrEmpty(KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor))
			{
				bonusDuration += GetPartForID(KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor).BonusAmount;
			}

			if (KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings != null)
			{
				if (KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusType == UdCharacterSettings.CharacterBonusType.MURDER_VAN_DURATION)
				{
					bonusDuration += KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusAmount;
				}
			}

			else
			{
				Debug.LogError("UdGameManager.currentCharacterSettings is null");
			}

			// Example: base 20 + armour 5 + character bonus 5 = 30, and a run-bonus factor of 1.2
			// gives 36.
			float totalDuration = (baseDuration + bonusDuration) * KoSingletonComponent<UdRunBonusManager>.Instance.GetBonusValueIfActive("murder_van_duration");
			KoSingletonComponent<UdPowerUpManager>.Instance.ActivatePowerUp(PowerUpType, this, totalDuration);
		}

        /// <summary>
        /// Returns false for every collider.
        /// </summary>
        public override bool CanBeKilledBy(Collider pCollider)
        {
            return false;
        }

        protected override void OnTriggerEnter(Collider collider)
        {
            // The trigger collider is disabled on first contact, so the pickup can fire only once
            // before the inherited handling runs.
            GetComponent<Collider>().enabled = false;
            base.OnTriggerEnter(collider);
        }

		/// <summary>
		/// Does nothing if no UdMurderVanHeadlights with headlights exists under vanPartsParent.
		/// Armours 4 to 6 always keep the lights off, whatever active is.
		/// </summary>
		public void TurnOnHeadlights(bool active)
		{
			if (vanPartsParent.GetComponentInChildren<UdMurderVanHeadlights>() != null && vanPartsParent.GetComponentInChildren<UdMurderVanHeadlights>().headlights != null)
			{
				string vanArmourID = KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor;

				vanHeadlights = vanPartsParent.GetComponentInChildren<UdMurderVanHeadlights>().headlights;

				// These armours don't use the headlights from the prefab, so keep them disabled.
				if (vanArmourID == "armour_4" || vanArmourID == "armour_5" || vanArmourID == "armour_6") {
					vanHeadlights.gameObject.SetActive(false);
				}
				else {
					
					// as a last minute hack for ios, move this lights as our zombie car lights don't work so well with apple static batching feature.
					if (vanArmourID == "armour_3") {					
						vanHeadlights.transform.SetLocalPositionX(-3.03f);
						vanHeadlights.transform.SetLocalPositionY(0.27f);
					}

					vanHeadlights.gameObject.SetActive(active);				
				}
			}
		}
	}
}
