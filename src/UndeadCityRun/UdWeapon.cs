/*
 * Melee weapon that sits as a pickup until collected, then counts down its hits in the player's
 * hand. A spawner calls Init to store the settings and the highlight effect and to hook the
 * titanium events, then calls ApplyTier, which overwrites the hit total. OnPicked turns the total
 * into usable hits and hands the weapon to the character, and Hit spends one hit per use unless
 * the character has titanium. ReturnToPool detaches the event handlers and the effect, and
 * subclasses override the virtual members to change upgrades, special status and killing rules.
 */
using UnityEngine;
using System.Collections;
using PrideLin;

namespace UndeadCityRun
{
	public class UdWeapon : EndlessEngine.EsPickUp
	{
		#region Attributes

		[SerializeField]
		protected RuntimeAnimatorController _animatorController;
		
		[SerializeField]
		protected Transform _handParent;

		[SerializeField]
		protected Transform _pickUpParent;

		[SerializeField]
		protected Transform _weapon;

		[SerializeField]
		protected E_WeaponSound _weaponAudio;
		
		[SerializeField]
		protected TrailRenderer _attackFx;
		
		[SerializeField]
		protected float _attackFxTime;
		
		[SerializeField]
		protected float _attackFxDuration;

		[SerializeField]
		protected Renderer[] _renderers;
		
		protected KoCoroutine _attackFxCoroutine;

		/// <summary>
		/// Base hit total; Init sets it and ApplyTier then replaces it.
		/// </summary>
		protected int _totalHits = 1;
		/// <summary>
		/// Hits left; IsBroken becomes true at 0 or below.
		/// </summary>
		protected int _hits;

		protected int _damages = 1;

		protected int _weaponType;

		protected KoPooledObject _highlight;
		
		#endregion
		
		#region Properties

		public RuntimeAnimatorController AnimatorController { get { return _animatorController; } }
		
		public GameObject WeaponGO { get { return _weapon.gameObject; } }

		public E_WeaponSound WeaponAudio
		{
			get
			{
				return _weaponAudio;
			}
		}

		public int Damages { get { return _damages; } }
		
		public int WeaponType
		{
			get
			{
				return _weaponType;
			}
		}
		
		public virtual int DeathBlend { get { return -1; } }
		
		public bool IsBroken { get { return _hits <= 0; } }

		public virtual bool IsSpecial { get { return false; } }

		public virtual bool PlayAttackAnimation { get { return true; } }
		#endregion
		
		#region Methods

		protected virtual void Awake()
		{
			_attackFxCoroutine = new KoCoroutine(this);
		}
		
		public virtual void Init(UdWeaponSettings pWeaponSettings, KoPooledObject pFxs, int pWeaponType)
		{
            _totalHits = pWeaponSettings.TotalHits;
			_damages = pWeaponSettings.Damages;
			_weaponType = pWeaponType;

			var gameManager = KoSingletonPrefab<UdGameManager>.Instance;

			// Picks the titanium or normal material now; the two event handlers keep it up to date
			// afterwards.
			var hasTitanium = gameManager.Character.HasTitanium;
			var material = hasTitanium ? gameManager.TitaniumMaterial : gameManager.WeaponMaterial;

			ApplyMaterial( material, hasTitanium );

			// Paired with the removals in ReturnToPool, so a pooled weapon stops reacting to
			// titanium changes.
			gameManager.OnPickTitanium += ApplyMaterial;
			gameManager.OnDropTitanium += ApplyMaterial;

			_highlight = pFxs;
		}

		public virtual void ApplyTier( E_MeleeWeaponTier tier )
		{
			switch( tier )
			{
			// Replaces the total set by Init; tiers not listed leave it unchanged.
			case E_MeleeWeaponTier.BRONZE: _totalHits = 1; break;
			case E_MeleeWeaponTier.SILVER: _totalHits = 2; break;
			case E_MeleeWeaponTier.GOLD: _totalHits = 3; break; 
			}
		}

		private void ApplyMaterial(Material pMaterial, bool pIsTitanium)
		{
			// Special weapons keep their own materials and attack trail.
			if ( IsSpecial ) return;

			foreach( var renderer_ in _renderers )
			{
				if ( renderer_ == null ) continue;
				renderer_.sharedMaterial = pMaterial;
			}

			if (_attackFx != null)
			{
				// The attack trail is hidden while titanium is applied.
				_attackFx.enabled = !pIsTitanium;
			}
		}
		
		protected override void OnPicked( Collider pCollider )
		{
			// Adds to the stored total, so each pick raises it again unless ApplyTier reset it
			// first.
			_totalHits += GetUpgradeValue();
			int hitsAdd = 0;
			if ( KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusType == UdCharacterSettings.CharacterBonusType.MELEE_HIT_ADDITION )
			{
				hitsAdd += Mathf.RoundToInt( KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusAmount );
			}
		    // Example: SILVER gives 2, upgrade level 1 makes 3, a melee hit bonus of 1.4 rounds to
		    // 1, and an active weapon_hits bonus of 2 brings the total to 6 hits.
		    _hits = _totalHits + hitsAdd + System.Convert.ToInt32(KoSingletonComponent<UdRunBonusManager>.Instance.GetBonusValueIfActive("weapon_hits"));

			KoSingletonPrefab<UdGameManager>.Instance.Character.PickUpWeapon( this );
			WeaponGO.SetActive( true );
			// The weapon model moves to the hand parent; ReturnToPool puts it back under the
			// pickup parent.
			_weapon.SetParentAndResetTransform( _handParent );

			if ( _highlight != null )
			{
				_highlight.ReturnToPool();
				_highlight = null;
			}
		}
		
		protected virtual int GetUpgradeValue()
		{
			return KoSingletonPrefab<UdPlayerData>.Instance.GetItemUpgradeLevel( E_StoreItem.Weapon.ToString() );			
		}
		
		protected virtual void ApplySettings()
		{}
		
		public virtual void Activate()
		{
			// Shows the current hit count without animation.
			UpdateHud( false );
		}

		public virtual void DeActivate()
		{
			if ( _attackFx != null )
			{
				EndAttackFx();
			}
		}
		
		public virtual void Wear( UdCharacterInfo pCharacterInfo )
		{
			transform.SetParentAndResetTransform( pCharacterInfo.Hand );
		}

		public override void ReturnToPool()
		{
			// Ends any attack trail before the model is reparented.
			DeActivate();
			_weapon.SetParentAndResetTransform( _pickUpParent );

			var gameManager = KoSingletonPrefab<UdGameManager>.Instance;
			gameManager.OnPickTitanium -= ApplyMaterial;
			gameManager.OnDropTitanium -= ApplyMaterial;

			if ( _highlight != null )
			{
				_highlight.ReturnToPool();
				_highlight = null;
			}

			base.ReturnToPool();
		}

		public virtual void Hit()
		{
			// With titanium, a hit costs nothing and the HUD is not updated.
			if ( KoSingletonPrefab<UdGameManager>.Instance.Character.HasTitanium ) return;
			_hits--;
			
			UpdateHud( true );
		}

		public virtual void Drop()
		{
			ReturnToPool();
		}

		private void UpdateHud( bool pAnimate )
		{
			KoSingletonComponent<UdHudManager>.Instance.UpdateWeapon( _hits, pAnimate );
		}
		
		public virtual bool CanBeKilledBy( Collider pCollider )
		{
			return true;
		}
		
		public override string ToString()
		{
			// Example: "Axe(Clone)" with 2 hits prints "Axe: 2".
			return name.Replace( "(Clone)", string.Empty ) + ": "  + _hits;
		}

		public void BeginAttackFx()
		{
			if ( _attackFx != null )
			{
				// The trail runs only on weapons that have one.
				_attackFxCoroutine.Start( UpdateFx() );
			}
		}

		protected IEnumerator UpdateFx()
		{
			// The trail time is set for the attack, then negated and cleared after
			// _attackFxDuration seconds.
			_attackFx.time = _attackFxTime;
			yield return new WaitForSeconds( _attackFxDuration );
			EndAttackFx();
		}

		protected void EndAttackFx()
		{
			_attackFx.time = - _attackFxTime;
			_attackFx.Clear();
			// Also stops the coroutine, so an early call from DeActivate cancels the pending end.
			_attackFxCoroutine.Stop();
		}
		#endregion
	}
}
