/*
 * Defines the ScriptableObject asset that gathers the game's tuning blocks: gameplay, player, van,
 * speed curves, camera, explosions and upgrades. It also holds string-keyed dictionaries for
 * characters, tokens, weapons, guns, shooters, zombie enemies and weapon tiers. Most properties
 * are read-only but return the stored object itself, so callers edit the asset's data in place;
 * only WeaponSettings and SpecialWeaponSettings can be replaced. Save and Load forward to each
 * keyed collection's own Save and Load. GetCharacterSettings looks a character up by numeric
 * index, first in the character dictionary and then in the progression list.
 */
using System.Collections.Generic;
using UnityEngine;
using EndlessEngine;

namespace UndeadCityRun
{
	public class UdSettings : ScriptableObject
	{
		/// <summary>
		/// Most fields start as new, empty objects, so a freshly created asset has each of these
		/// blocks present before the inspector fills them.
		/// </summary>
		[SerializeField]
		private UdGameplaySettings				_gameplaySettings				= new UdGameplaySettings();
		[SerializeField]
		private UdPlayerSettings				_playerSettings					= new UdPlayerSettings();
		[SerializeField]
		private UdMurderVanSettings				_murderVanSettings				= new UdMurderVanSettings();
		/// <summary>
		/// Run speed and zombie-mode speed use separate curve settings of the same type.
		/// </summary>
		[SerializeField]
		private EsCurveIncreaserSettings		_speedSettings					= new EsCurveIncreaserSettings();
		[SerializeField]
		private EsCurveIncreaserSettings		_zombieSpeedSettings			= new EsCurveIncreaserSettings();
		[SerializeField]
		private UdCharacterTokenSettingsDictionary	_characterTokenSettings			= new UdCharacterTokenSettingsDictionary();
		[SerializeField]
		private UdCharacterSettingsDictionary	_characterSettings				= new UdCharacterSettingsDictionary();
		/// <summary>
		/// Both dictionary arrays start with no elements. Save and Load walk every element, so an
		/// empty array adds no work.
		/// </summary>
		[SerializeField]
		private UdWeaponSettingsDictionary[]	_weaponSettings					= new UdWeaponSettingsDictionary[0];
		[SerializeField]
		private UdSpecialWeaponSettingsDictionary[] _specialWeaponSettings		= new UdSpecialWeaponSettingsDictionary[0];
		[SerializeField]
		private UdExplosionSettings				_explosionSettings				= new UdExplosionSettings();
		[SerializeField]
		private UdExplosionSettings				_arrowExplosionSettings			= new UdExplosionSettings();
		[SerializeField]
		private UdGunSettingsDictionary			_gunSettings					= new UdGunSettingsDictionary();
		[SerializeField]
		private UdMurderVanGunSettingsDictionary _murderVanGunSettings			= new UdMurderVanGunSettingsDictionary();
		[SerializeField]
		private UdZombieSettings				_zombieSettings					= new UdZombieSettings();
		[SerializeField]
		private UdShooterSettingsDictionary		_shooterSettings				= new UdShooterSettingsDictionary();
		[SerializeField]
		private EsCameraSettings				_cameraSettings					= new EsCameraSettings();
		[SerializeField]
		private UdCharacterSelectSettings		_characterSelectSettings			= new UdCharacterSelectSettings();
		/// <summary>
		/// Each upgrade array starts with five null slots, because UdUpgradeSettings is a class.
		/// The entries exist only once the asset's data fills them.
		/// </summary>
		[SerializeField]
		private UdUpgradeSettings[]				_weaponUpgradeSettings			= new UdUpgradeSettings[5];
		[SerializeField]
		private UdUpgradeSettings[]				_oneHandedUpgradeSettings		= new UdUpgradeSettings[5];
		[SerializeField]
		private UdUpgradeSettings[]				_twoHandedUpgradeSettings		= new UdUpgradeSettings[5];
		[SerializeField]
		private UdUpgradeSettings[]				_powerUpsUpgradeSettings		= new UdUpgradeSettings[5];
		[SerializeField]
		private UdZombieGameModeSettings			_zombieGameModeSettings		= new UdZombieGameModeSettings();
		[SerializeField]
		private UdHumanMeatSettings				_humanMeatSettings				= new UdHumanMeatSettings();
		[SerializeField]
		private UdZombieEnemiesSettingsDictionary _zombieEnemiesSettings		= new UdZombieEnemiesSettingsDictionary();
		/// <summary>
		/// Searched by GetCharacterSettings only when _characterSettings has no matching index.
		/// </summary>
		[SerializeField]
		private List<UdCharacterProgressionSettings> _progressionSettings		= new List<UdCharacterProgressionSettings>();
		[SerializeField]
		private UdWeaponTierSettingsDictionary		_weaponTierSettings			= new UdWeaponTierSettingsDictionary();
		
		public UdGameplaySettings GameplaySettings
		{
			get { return _gameplaySettings; }
		}
		
		public UdPlayerSettings PlayerSettings
		{
			get { return _playerSettings; }
		}

		public UdMurderVanSettings MurderVanSettings
		{
			get { return _murderVanSettings; }
		}

		public EsCurveIncreaserSettings SpeedSettings
		{
			get { return _speedSettings; }
		}

		public EsCurveIncreaserSettings ZombieSpeedSettings
		{
			get { return _zombieSpeedSettings; }
		}

		public UdCharacterTokenSettingsDictionary CharacterTokenSettings
		{
			get { return _characterTokenSettings; }
		}

		public UdCharacterSettingsDictionary CharacterSettings
		{
			get { return _characterSettings; }
		}

		public UdWeaponSettingsDictionary[] WeaponSettings
		{
			get { return _weaponSettings; }
			set { _weaponSettings = value; }
		}

		public UdSpecialWeaponSettingsDictionary[] SpecialWeaponSettings
		{
			get { return _specialWeaponSettings; }
			set { _specialWeaponSettings = value; }
		}

		public UdExplosionSettings ExplosionSettings
		{
			get { return _explosionSettings; }
		}

		public UdExplosionSettings ArrowExplosionSettings
		{
			get { return _arrowExplosionSettings; }
		}

		public UdGunSettingsDictionary GunSettings
		{
			get { return _gunSettings; }
		}

		public UdMurderVanGunSettingsDictionary MurderVanGunSettings
		{
			get { return _murderVanGunSettings; }
		}

		public UdZombieSettings ZombieSettings
		{
			get { return _zombieSettings; }
		}

		public UdShooterSettingsDictionary ShooterSettings
		{
			get { return _shooterSettings; }
		}

		public EsCameraSettings CameraSettings
		{
			get { return _cameraSettings; }
		}

		public UdCharacterSelectSettings characterSelectSettings
		{
			get { return _characterSelectSettings; }
		}

		public UdUpgradeSettings[] WeaponUpgradeSettings
		{
			get { return _weaponUpgradeSettings; }
		}

		public UdUpgradeSettings[] OneHandedUpgradeSettings
		{
			get { return _oneHandedUpgradeSettings; }
		}

		public UdUpgradeSettings[] TwoHandedUpgradeSettings
		{
			get { return _twoHandedUpgradeSettings; }
		}

		public UdUpgradeSettings[] PowerUpsUpgradeSettings
		{
			get { return _powerUpsUpgradeSettings; }
		}

		public UdZombieGameModeSettings ZombieGameModeSettings
		{
			get { return _zombieGameModeSettings; }
		}

		public UdHumanMeatSettings HumanMeatSettings
		{
			get { return _humanMeatSettings; }
		}

		public UdZombieEnemiesSettingsDictionary ZombieEnemiesSettings
		{
			get { return _zombieEnemiesSettings; }
		}

		public List<UdCharacterProgressionSettings> ProgressionSettings
		{
			get { return _progressionSettings; }
		}

		public UdWeaponTierSettingsDictionary WeaponTierSettings
		{
			get { return _weaponTierSettings; }
		}

		/// <summary>
		/// Calls Save on the keyed collections in a fixed order. The plain settings blocks, such as
		/// gameplay, player, van and camera, have no save step here.
		/// </summary>
		public void Save()
		{
			_characterSettings.Save();
			foreach ( var weaponSetting in _weaponSettings )
				weaponSetting.Save();
			foreach ( var specialWeaponSetting in _specialWeaponSettings )
				specialWeaponSetting.Save();
			_shooterSettings.Save();
			_gunSettings.Save();
			_murderVanGunSettings.Save();
			_characterTokenSettings.Save();
			_zombieEnemiesSettings.Save();
			_weaponTierSettings.Save();
		}

		public void Load()
		{
			// Character settings load first so that the loop below can stamp each value's IdName
			// with its dictionary key. That way a settings object can report the key it is stored
			// under.
			_characterSettings.Load();
			foreach ( var pair in _characterSettings )
			{
				pair.Value.IdName = pair.Key;
			}
			foreach ( var weaponSetting in _weaponSettings )
				weaponSetting.Load();
			foreach ( var specialWeaponSetting in _specialWeaponSettings )
				specialWeaponSetting.Load();
			_shooterSettings.Load();
			_gunSettings.Load();
			_murderVanGunSettings.Load();
			_characterSettings.Load();
			_characterTokenSettings.Load();
			_zombieEnemiesSettings.Load();
			_weaponTierSettings.Load();
		}

		/// <summary>
		/// Returns the first character whose Index equals characterIndex, or null if none matches.
		/// The dictionary is searched first, in its enumeration order, and the progression list
		/// only if nothing matched. For example, if a dictionary entry and a progression entry both
		/// have Index 3, the dictionary entry is returned. Null collections and null entries are
		/// skipped.
		/// </summary>
		public UdCharacterSettings GetCharacterSettings(int characterIndex)
		{
			UdCharacterSettings output = null;
			if ( _characterSettings != null )
			{
				foreach ( var pair in _characterSettings )
				{
					var settings = pair.Value;
					if ( settings != null && settings.Index == characterIndex )
					{
						output = settings;
						break;
					}
				}
			}
			if ( _progressionSettings != null && output == null )
			{
				for ( var i = 0; i < _progressionSettings.Count; ++i )
				{
					// Progression entries are assignable to UdCharacterSettings, so either source
					// fills the same output variable.
					var settings = _progressionSettings[i];
					if ( settings != null && settings.Index == characterIndex )
					{
						output = settings;
						break;
					}
				}
			}
			
			return output;
		}
	}
}
