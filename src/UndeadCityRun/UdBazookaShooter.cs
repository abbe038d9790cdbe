/*
 * Extends UdShooter with an army animator and the ability to be eaten. Each shot also plays the
 * shoot animation. BeEaten plays the death animation, disables the sight, stops the shooting
 * coroutine and spawns one splash effect at every transform in _splashs.
 */
using UnityEngine;
using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
	public class UdBazookaShooter : UdShooter, UdIEtableMeat
	{
		#region Attributes

		[SerializeField]
		protected UdShooterAnimator _armyAnimator;

		[SerializeField]
		protected Transform[] _splashs;
		
		#endregion
		#region Properties
	
		/// <summary>
		/// Fixed value 2 reported through UdIEtableMeat; UdHumanMeat reports 1.
		/// </summary>
		public int Count { get { return 2; } }
	
		#endregion
		#region Methods

		public void BeEaten()
		{
			_armyAnimator.Die();
			_sight.enabled = false;
			_shootCoroutine.Stop();

			foreach( var splash in _splashs )
			{
				KoSingletonComponent<UdFxManager>.Instance.SpawnSplashFx( splash.position, splash.eulerAngles );
			}
		}

		protected override void ShootBullet()
		{
			// The base shot runs first, then the animation.
			base.ShootBullet();
			_armyAnimator.Shoot();
		}

		#endregion
	}
}
