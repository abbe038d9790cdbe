/*
 * Describes one gun: display data (icon, name, localisation id, description), ammo and ammo pack
 * counts, damage, range, cooldown, bullet speed, and auto-shoot and auto-drop flags. Each field
 * sits behind a get/set property with no validation. Instances are stored by string key in
 * UdGunSettingsDictionary and UdMurderVanGunSettingsDictionary, both held by UdSettings.
 */
using System;
using UnityEngine;

namespace UndeadCityRun
{
	[Serializable]
	public class UdGunSettings
	{
		/// <summary>
		/// Starts null, so any code that shows Icon needs a sprite assigned in the asset.
		/// </summary>
		[SerializeField]
		protected Sprite	_icon				= null;
		[SerializeField]
		private string		_name;
		[SerializeField]
		private string		_locId;
		[SerializeField]
		private string		_description;
		[SerializeField]
		private int			_ammo				= 1;
		[SerializeField]
		private int			_ammoPack			= 1;
		[SerializeField]
		private int			_damages			= 1;
		[SerializeField]
		private float		_range				= 10f;
		[SerializeField]
		private bool		_autoShoot			= false;
		[SerializeField]
		private bool		_autoDrop			= true;
		[SerializeField]
		private float		_cooldown			= 1f;
		[SerializeField]
		private float		_bulletSpeed		= 20f;
		/// <summary>
		/// These three direction flags are for handed mode, and the defaults enable only straight
		/// shots. Being protected, like _icon, they can be read by subclasses without going through
		/// the properties.
		/// </summary>
		[SerializeField]
		protected bool		_shootLeft			= false;
		[SerializeField]
		protected bool		_shootStraight		= true;
		[SerializeField]
		protected bool		_shootRight			= false;
		
		public Sprite Icon
		{
			get { return _icon; }
			set { _icon = value; }
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		
		public string LocId
		{
			get { return _locId; }
			set { _locId = value; }
		}

		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		public int Ammo
		{
			get { return _ammo; }
			set { _ammo = value; }
		}
		
		public int AmmoPack
		{
			get { return _ammoPack; }
			set { _ammoPack = value; }
		}

		public int Damages
		{
			get { return _damages; }
			set { _damages = value; }
		}
		
		public float Range
		{
			get { return _range; }
			set { _range = value; }
		}

		public bool AutoShoot
		{
			get { return _autoShoot; }
			set { _autoShoot = value; }
		}

		public bool AutoDrop
		{
			get { return _autoDrop; }
			set { _autoDrop = value; }
		}

		public float Cooldown
		{
			get { return _cooldown; }
			set { _cooldown = value; }
		}

		public float BulletSpeed
		{
			get { return _bulletSpeed; }
			set { _bulletSpeed = value; }
		}

		// Handed mode buttons
		public bool ShootLeft
		{
			get { return _shootLeft; }
			set { _shootLeft = value; }
		}
		
		public bool ShootStraight
		{
			get { return _shootStraight; }
			set { _shootStraight = value; }
		}
		
		public bool ShootRight
		{
			get { return _shootRight; }
			set { _shootRight = value; }
		}
	}
}
