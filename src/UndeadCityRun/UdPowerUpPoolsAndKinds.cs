/*
 * Connects per-type object pools to a spawner and defines how shield, titanium and hand-held
 * weapon power-ups behave when started and ended. Each pool registers itself under its power-up
 * type when it starts, and the spawner hands out pooled instances by that type. Weapon power-ups
 * attach their model to the character's hand in Begin and call Activate unless the game is
 * shopping. Their End drops the model if it is still held, then calls Deactivate. The shield adds
 * input locking, extra speed and zombie pullback to that cycle, while titanium skips it and
 * notifies the game manager directly.
 */
using UnityEngine;
using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
    public class UdPowerUpPool : KoPool
    {
        [SerializeField]
        private E_PowerUpType _powerUpType;

        /// <summary>
        /// The null check covers the spawner already being gone when this pool is destroyed.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();

            UdPowerUpSpawnerManager powerUpSpawnerManager = KoSingleton<UdPowerUpSpawnerManager>.Instance;
			if(powerUpSpawnerManager!=null)
				powerUpSpawnerManager.Unregister(_powerUpType);
        }

        void Start()
        {
            KoSingleton<UdPowerUpSpawnerManager>.Instance.Register(_powerUpType, this);
        }
    }

    public class UdPowerUpSpawnerManager : KoEntityManager<UdPowerUpSpawnerManager, E_PowerUpType, UdPowerUpPool>
    {
        /// <summary>
        /// Any exception, including a type with no registered pool, is logged and turned into a
        /// null return, so callers must handle null.
        /// </summary>
        public UdPowerUp Spawn(E_PowerUpType pPowerUpType, Transform pParent, KoPooledObject pFxs)
        {
            try
            {
                UdPowerUp newspawnedpowerUp = _entities[pPowerUpType].Spawn<UdPowerUp>();

                Transform powerUpTransform = newspawnedpowerUp.transform;

                powerUpTransform.SetParentAndResetTransform(pParent);

                KoAssetBundleLoader.LoadShaders(powerUpTransform.gameObject);
                newspawnedpowerUp.Init(pFxs);

                return newspawnedpowerUp;
            }
			catch(System.Exception)
			{ 
				Debug.LogError("Exception Spawning Powerup of type: " + pPowerUpType + " Gameobject:" + pParent.gameObject.name);
			}

            return null;
        }

        /// <summary>
        /// Hands out an instance kept inactive, with no reparenting or Init; an unregistered type
        /// throws here because there is no try block.
        /// </summary>
        public UdPowerUp PickPowerUp(E_PowerUpType pPowerUpType)
        {
            UdPowerUp newspawnedpowerUp = _entities[pPowerUpType].Spawn<UdPowerUp>();
            newspawnedpowerUp.gameObject.SetActive(false);
            return newspawnedpowerUp;
        }
    }

    public class UdShield : UdWeaponPowerUp
    {
        public override E_PowerUpType PowerUpType
        {
            get
            {
                return E_PowerUpType.Shield;
            }
        }

        public override bool KillZombies
        {
            get
            {
                return true;
            }
        }

        public override bool AutoPickPath
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Input from swipe, swipe_jump and keyboard stays off for the whole shield, from the end
        /// of Begin until End turns it back on.
        /// </summary>
        public override void Begin()
        {
            base.Begin();

			EsInputManager inputManager = KoSingleton<EsInputManager>.Instance;
			inputManager.DisableInput("swipe");
			inputManager.DisableInput("swipe_jump");
			inputManager.DisableInput("keyboard");
        }

        public override void Activate()
        {
            ChasingZombiesManager.Instance.PullbackZombies();
            UdGameManager gamemanager = UdGameManager.Instance;
            float shieldincrease = gamemanager.Settings.GameplaySettings.ShieldSpeedIncrease;
			KoEvents.DispatchEvent("BEGIN_SPEED_SOUND");
            gamemanager.BeginIncreaseSpeed(shieldincrease, true);
            gamemanager.Character.HasShield = true;
        }

        public override void Deactivate()
        {
            var gameManager = UdGameManager.Instance;
            gameManager.Character.HasShield = false; 
            UdGameManager.Instance.EndIncreaseSpeed(true);
			KoEvents.DispatchEvent("END_SPEED_SOUND");
        }

        /// <summary>
        /// Input is re-enabled before base.End, which drops the model if held, calls Deactivate and
        /// finishes the base cycle.
        /// </summary>
        public override void End()
        {
			EsInputManager inputManager = KoSingleton<EsInputManager>.Instance;
			inputManager.EnableInput("swipe");
			inputManager.EnableInput("swipe_jump");
			inputManager.EnableInput("keyboard");
            base.End();
        }

        public override bool CanBeKilledBy(Collider pCollider)
        {
            //A shield can't be killed by anything. It is killed after a certain duration
            return false;
        }

        /// <summary>
        /// Builds the full duration here and calls the three-argument overload: (base + upgrade +
        /// the character bonus when the current character's bonus is SHIELD_DURATION) times the
        /// "shield_duration" run bonus value. Base 10, upgrade 3, bonus 5 and a value of 1.5 give
        /// 27 seconds.
        /// </summary>
        protected override void ActivatePowerUp()
        {
            float duration = UdPowerUpManager.Instance.GetBaseDuration(PowerUpType) + UdPowerUpManager.Instance.GetUpgradeDuration(PowerUpType);
            float additionalDuration = 0.0f;

            if (UdGameManager.Instance.currentCharacterSettings.BonusType == UdCharacterSettings.CharacterBonusType.SHIELD_DURATION)
            {
                additionalDuration += UdGameManager.Instance.currentCharacterSettings.BonusAmount;
            }
			UdPowerUpManager.Instance.ActivatePowerUp(PowerUpType, this, (duration + additionalDuration) * UdRunBonusManager.Instance.GetBonusValueIfActive("shield_duration"));
        }
    }

    /// <summary>
    /// Reports E_PowerUpType.Boombox, so it shares that type's timer slot, duration and HUD entry.
    /// Begin does not call base.Begin; it moves the object under the level's world parent and has
    /// the game manager pick titanium.
    /// </summary>
    public class UdTitanium : UdPowerUp
    {
        public override E_PowerUpType PowerUpType
        {
            get
            {
                return E_PowerUpType.Boombox;
            }
        }

        public override void Begin()
        {
            //Set parent as world
            transform.SetParent(EsLevelManager.Instance.WorldParent);

            UdGameManager.Instance.PickTitanium();
        }

        public override void End()
        {
            UdGameManager.Instance.DropTitanium();
            
            base.End();
        }
    }

    public abstract class UdWeaponPowerUp : UdPowerUp
    {
        [SerializeField]
        protected RuntimeAnimatorController _animatorController;

        [SerializeField]
        protected Transform _powerup;

        [SerializeField]
        protected Transform _handParent;

        [SerializeField]
        protected Transform _pickupParent;

        [SerializeField]
        protected bool _isVehicleWeapon;

        public RuntimeAnimatorController AnimatorController
        {
            get { return _animatorController; }
        }

        public GameObject PowerUpGO
        {
            get { return _powerup.gameObject; }
        }

        public bool isVehicleWeapon
        {
            get { return _isVehicleWeapon; }
        }

        /// <summary>
        /// Set by Drop so that End does not ask the character to drop a power-up that has already
        /// left its hand; Begin clears it for each new use.
        /// </summary>
        bool _hasBeenDropped;

        public virtual bool KillZombies
        {
            get
            {
                return false;
            }
        }

        public virtual bool AutoPickPath
        {
            get
            {
                return false;
            }
        }

        public override void Begin()
        {
            _hasBeenDropped = false;
            _powerup.SetParentAndResetTransform(_handParent);

            UdGameManager gameManager = UdGameManager.Instance;
            gameManager.Character.PickWeaponPowerUp(this);

            // While shopping, the power-up is held without Activate, yet End still calls
            // Deactivate.
            if (!gameManager.IsShopping)
            {
                Activate();
            }
        }

        public override void End()
        {
            UdGameManager gameManager = UdGameManager.Instance;
            UdPlayerCharacter character = gameManager.Character;

            if (!_hasBeenDropped)
            {
                character.DropWeaponPowerUp(true, true);
            }

            Deactivate();

            base.End();
        }

        /// <summary>
        /// Passing true routes through the manager, which stops this type's timer and reaches End
        /// through its teardown. Passing false calls End directly and leaves the manager's timer
        /// and record for this type untouched.
        /// </summary>
        public void Drop(bool pDeactivate)
        {
            _hasBeenDropped = true;

            if (pDeactivate)
            {
                UdPowerUpManager.Instance.DeactivatePowerUp(PowerUpType, this);
            }
            else
            {
                End();
            }
        }

        /// <summary>
        /// Puts the model back under the pickup parent before pooling, so the next spawned instance
        /// starts there rather than at the hand.
        /// </summary>
        public override void ReturnToPool()
        {
            _powerup.SetParentAndResetTransform(_pickupParent);
            base.ReturnToPool();
        }

        public abstract void Activate();
        public abstract void Deactivate();

        /// <summary>
        /// By default any collider can end the weapon; UdShield overrides this to refuse all of
        /// them.
        /// </summary>
        public virtual bool CanBeKilledBy(Collider pCollider)
        {
            return true;
        }
    }
}
