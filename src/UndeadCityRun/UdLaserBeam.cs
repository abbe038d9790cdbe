/*
 * A stationary bullet that lasts half its cooldown and then returns to the pool; a shot from the
 * center position also makes the character's gun drop.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun{
	public class UdLaserBeam : UdBulletBase {
		private KoCoroutine _laserCoroutine;
		
		private void Awake(){
			_laserCoroutine = new KoCoroutine(this);
		}

		public override void Shoot(bool pUnParent, int pDamages, float pSpeed, float pReach, float pCooldown, E_BulletPosition pBulletPosition, Transform pTarget, bool pisStaticTarget){
			base.Shoot(pUnParent, pDamages, pSpeed, pReach, pCooldown, pBulletPosition, pTarget, pisStaticTarget);
			// With a cooldown of 1 s, the beam stays for 0.5 s.
			_laserCoroutine.Start(ShootBeam(pCooldown/2, pBulletPosition));
        }

		private System.Collections.IEnumerator ShootBeam(float pDuration, E_BulletPosition pBulletPosition){
			yield return new WaitForSeconds(pDuration);
			// The bullet goes back to the pool before the drop coroutine is started on the gun
			// itself.
			ReturnToPool();
            if (pBulletPosition == E_BulletPosition.Center) {
                UdGun gun = KoSingletonPrefab<UdGameManager>.Instance.Character.Gun;
                gun.StartCoroutine(gun.Drop());
            }
        }

    }
}
