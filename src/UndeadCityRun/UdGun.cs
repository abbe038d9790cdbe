/*
 * Ranged weapon controller that turns ammo into pooled bullets. It fires straight ahead and, when
 * enabled, one lane width to the left and right of the cannon. Pick arms the gun: auto guns fire
 * at once, while the others run WaitForTarget, which raycasts every frame until a targetable
 * zombie is in a lane and then calls Shoot. Each Shoot spends one ammo, then Cooldown blocks
 * shooting for the cooldown time before handing back to another shot or another search. Cooldown,
 * WaitForTarget and the auto drop all run through the single _behaviourCoroutine.
 */
using System.Collections;
using Quavarel.Managers;
using EndlessEngine;
using PrideLin;
using UnityEngine;

namespace UndeadCityRun
{
	public class UdGun : MonoBehaviour
	{
	    [SerializeField]
		protected RuntimeAnimatorController _animatorController;
		[SerializeField]
		protected ParticleSystem _fxShot;
		[SerializeField]
		protected bool _playShotAnimation = true;
		[SerializeField]
		protected KoPool	_bulletPool;
		protected bool      _autoShoot;
		protected bool		_shootLeft;
		protected bool		_shootRight;
		[SerializeField]
		protected Sprite    _bigIcon;
		protected bool      _autoDrop;
		protected int		_currentAmmo;
	    protected KoCoroutine _behaviourCoroutine;

	    public Sprite BigIcon	{ get { return _bigIcon; } }
	    public int Ammo			{ get { return _ammo; } }
	    public int Damages		{ get { return _damages; } }
		public int CurrentAmmo	{ get { return _currentAmmo; } }
	    public bool IsFull		{ get { return _currentAmmo == _ammo; } }

		protected Transform _gunCanon;

		/// <summary>
		/// Targets found by WaitForTarget for each lane; Shoot aims at their heads and clears each
		/// one after firing that lane.
		/// </summary>
		protected UdZombie _leftShotTarget;
		protected UdZombie _straighShotTarget;
		protected UdZombie _rightShotTarget;
		
	    protected int _ammo = 1;
	    protected int _ammoPack = 1;
	    protected int _damages = 1;
	    protected float _range = 10;
	    protected float _bulletSpeed = 20;
	    protected float _cooldown = 20;
	    protected bool _shootStraight = true;
	    protected bool _canShoot = true;

	    protected virtual void Awake()
	    {
		    _behaviourCoroutine = new KoCoroutine(this);
		}

	    public override string ToString()
        {
            // Strips the suffix Unity adds to instantiated objects, so a clone named
            // "Shotgun(Clone)" holding 3 rounds prints "Shotgun: 3".
            return name.Replace("(Clone)", "") + ": " + _currentAmmo.ToString();
        }

        public void Reload(bool pAnimate = true)
		{
	        Reload(_ammo, pAnimate);
		}

		public void Reload(int pAmmo, bool pAnimate)
		{
			var bonusActive = System.Convert.ToInt32(KoSingletonComponent<UdRunBonusManager>.Instance.GetBonusValueIfActive("ranged_bullets"));
			// The active ranged-bullet bonus is added and also raises the cap. With 5 max ammo, 3
			// held, a reload of 1 and a bonus of 2, ammo becomes 4 and then Min(6, 7) = 6.
			_currentAmmo += pAmmo;
			// can't have more ammo than max
			_currentAmmo = Mathf.Min(_currentAmmo + bonusActive, _ammo + bonusActive);
			UpdateHud(pAnimate);
		}

		public void PickAmmoPack()
		{
			Reload(_ammoPack, true);
		}

		public void Init(UdGunSettings pGunSettings)
		{
			_ammo = pGunSettings.Ammo;
			_damages = pGunSettings.Damages;
			_range = pGunSettings.Range;
			_autoShoot = pGunSettings.AutoShoot;
			_cooldown = pGunSettings.Cooldown;
			_bulletSpeed = pGunSettings.BulletSpeed;
			_shootLeft = pGunSettings.ShootLeft;
			_shootStraight = pGunSettings.ShootStraight;
			_shootRight = pGunSettings.ShootRight;
			_autoDrop = pGunSettings.AutoDrop;
			_ammoPack = pGunSettings.AmmoPack;

			_leftShotTarget = null;
		    _straighShotTarget = null;
			_rightShotTarget = null;
		}

	    public virtual RuntimeAnimatorController Pick(Transform pGunCanon)
		{
			_canShoot = true;
            _gunCanon = pGunCanon;
	        // Manual guns wait for a target; auto guns fire immediately and chain further shots
	        // through Cooldown.
	        if (!_autoShoot)
			{
				_behaviourCoroutine.Start(WaitForTarget());
			}
			else
			{
				Shoot();
			}
			return _animatorController;
		}

		public void Activate()
		{
			if (_autoShoot)
			{
				_canShoot = true;
				Shoot();
			}
		}

	    public void Deactivate()
	    {
			if (_autoShoot)
			{
				if (_fxShot != null)
					_fxShot.Stop();

				_behaviourCoroutine.Stop();
			}
	    }

		public virtual IEnumerator Drop()
		{
			_canShoot = false;
			// Shooting is blocked at once, but the character only drops the gun half a second
			// later.
			yield return new WaitForSeconds(0.5f);
			KoSingletonPrefab<UdGameManager>.Instance.Character.DropGun(true);

			_leftShotTarget = null;
			_straighShotTarget = null;
			_rightShotTarget = null;
		}

		public void Shoot()
		{
			if (!_canShoot || _currentAmmo <= 0)
			{
				return;
			}
			// At a checkpoint no bullet is fired and no ammo is spent; an auto gun just restarts
			// its cooldown so that it tries again afterwards.
			if (KoSingletonPrefab<UdGameManager>.Instance.currentGameState != E_GameState.Checkpoint)
			{
				if (_fxShot != null)
				{
					_fxShot.Play();
				}

				KoEvents.DispatchEvent("WEAPON_FIRES", this, KoSingletonPrefab<UdGameManager>.Instance.Character);

			    if (_playShotAnimation)
			    {
			        KoSingletonPrefab<UdGameManager>.Instance.Character.Shoot();
			    }
			    var splineMover = KoSingletonComponent<EsLevelManager>.Instance.SplineMover;
				if (_shootStraight)
				{
					ShootBullet(_gunCanon, E_BulletPosition.Center, _straighShotTarget == null ? null : _straighShotTarget.Head);
					_straighShotTarget = null;
				}
				float width = splineMover.CurrentSpline.Width;
				if (_shootLeft)
				{
					// The cannon moves one lane width sideways for the spawn and then moves back,
					// so the other lanes and later raycasts keep the original position.
					_gunCanon.position -= _gunCanon.right*width;
					ShootBullet(_gunCanon, E_BulletPosition.Left, _leftShotTarget == null ? null : _leftShotTarget.Head);
					_leftShotTarget = null;
					_gunCanon.position += _gunCanon.right * width;
				}
				if (_shootRight)
				{
					_gunCanon.position += _gunCanon.right*width;
					ShootBullet(_gunCanon, E_BulletPosition.Right, _rightShotTarget == null ? null : _rightShotTarget.Head);
					_rightShotTarget = null;
					_gunCanon.position -= _gunCanon.right*width;
				}
				
				_behaviourCoroutine.Start(Cooldown());
				// One ammo is spent per trigger, even when three lanes fire.
				_currentAmmo--;

				UpdateHud(true);
			}
			else if (_autoShoot)
			{
				_behaviourCoroutine.Start(Cooldown());
			}

			if (_currentAmmo <= 0 && _autoDrop)
			{
				_behaviourCoroutine.Start(Drop());
			}
		}

		private void UpdateHud(bool pAnimate)
		{
			KoSingletonComponent<UdHudManager>.Instance.UpdateAmmo(_currentAmmo, pAnimate);
		}

		protected void ShootBullet(Transform pCanon, E_BulletPosition pBulletPosition, Transform pTarget)
		{
			UdBulletBase bullet = _bulletPool.Spawn<UdBulletBase>();
			// The bullet first takes the cannon's pose; Shoot with pUnParent set to true then
			// moves it under the world parent, which by default keeps its world position.
			bullet.transform.SetParentAndResetTransform(pCanon);

			bullet.Shoot(true, _damages, _bulletSpeed, _range, _cooldown, pBulletPosition, pTarget, false);
		}

		protected IEnumerator Cooldown()
		{
			_canShoot = false;
			yield return new WaitForSeconds(_cooldown);
            // After the cooldown, shooting stays blocked for as long as the game is paused or at a
            // checkpoint.
            while (KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.Paused || KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.Checkpoint)
                yield return new WaitForEndOfFrame();
            _canShoot = true;
            if (_autoShoot)
		    {
		        Shoot();
		    }
		    else
		    {
                _behaviourCoroutine.Start(WaitForTarget());
			}
		}

		protected IEnumerator WaitForTarget()
		{
			while (KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.Checkpoint || KoSingletonComponent<EsLevelManager>.Instance.SplineMover.IsChangingLane)
			{
				yield return new WaitForEndOfFrame();
			}

			int zombieLayer = LayerMask.NameToLayer("Zombie");
			bool hasTargetZombie = false;
			EsSplineMover splineMover = KoSingletonComponent<EsLevelManager>.Instance.SplineMover;
			while (!hasTargetZombie)
			{
				// Rays start 0.3 units below the cannon and also hit trigger colliders; an
				// obstacle nearer than any zombie blocks that lane.
				var gunPosition = _gunCanon.position - _gunCanon.up*0.3f;
				float width = splineMover.CurrentSpline.Width;
				int mask = LayerMask.GetMask("Zombie", "Obstacle");
				RaycastHit hit;
				if (_shootStraight && Physics.Raycast(gunPosition, _gunCanon.forward, out hit, _range, mask, QueryTriggerInteraction.Collide))
				{
					UdZombie zombie = null;
					hasTargetZombie = CanShootAt(hit.collider.gameObject, zombieLayer, ref zombie);
					// The lane target is overwritten on every scan, either with null or with a
					// zombie that CanBeTargeted rejected, so Shoot uses only the latest scan.
					_straighShotTarget = zombie;
				}
				// Side lanes are probed only while no target has been found in this frame, in the
				// order straight, left, right.
				if (!hasTargetZombie && _shootLeft && Physics.Raycast(gunPosition - _gunCanon.right*width, _gunCanon.forward, out hit, _range, mask, QueryTriggerInteraction.Collide))
				{
					UdZombie zombie = null;
					hasTargetZombie = hasTargetZombie || CanShootAt(hit.collider.gameObject, zombieLayer, ref zombie);
					_leftShotTarget = zombie;
				}
				if (!hasTargetZombie && _shootRight && Physics.Raycast(gunPosition + _gunCanon.right*width, _gunCanon.forward, out hit, _range, mask, QueryTriggerInteraction.Collide))
				{
					UdZombie zombie = null;
					hasTargetZombie = hasTargetZombie || CanShootAt(hit.collider.gameObject, zombieLayer, ref zombie);
					_rightShotTarget = zombie;
				}

				yield return new WaitForEndOfFrame();
			}

			Shoot();
		}

		/// <summary>
		/// Returns true only for an object on the Zombie layer that has a UdZombie accepting the
		/// character's position and the bullet speed; rpZombie is still set when that last check
		/// fails.
		/// </summary>
		private bool CanShootAt(GameObject pHitGO, int pZombieLayer, ref UdZombie rpZombie)
		{
			if (pHitGO.layer != pZombieLayer)
			{
				return false;
			}
			rpZombie = pHitGO.GetComponent<UdZombie>();
			if (rpZombie == null)
			{
				return false;
			}

			bool bCanTarget = rpZombie.CanBeTargeted(KoSingletonPrefab<UdGameManager>.Instance.Character.transform.position,_bulletSpeed);
			return bCanTarget;
		}
	}
}
