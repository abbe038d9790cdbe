/*
 * Behaviour of a special weapon that knocks obstacles aside instead of dying on them. On each
 * collision it hides the struck object and drops the weapon once it counts as broken. While it is
 * active, the swipe-jump input is switched off, and it is switched back on when the weapon is
 * deactivated.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
    public class UdPusher : UdSpecialWeapon
    {
        /// <summary>
        /// A fixed blend value of 5 is used for this weapon's death transition.
        /// </summary>
        public override int DeathBlend { get { return 5; } }

        /// <summary>
        /// Always returns false, so the collision never kills the player. Instead the struck object
        /// is disabled and the weapon may be dropped.
        /// </summary>
        public override bool CanBeKilledBy(Collider pCollider)
        {
            GameObject go = pCollider.gameObject;
            // Hitting an object tagged "Unbreackable" resets the hit counter before Hit() runs.
            if (go.CompareTag("Unbreackable")) {
                _hits = 0;
            }
            go.SetActive(false);

            Hit();
            if (IsBroken)
            {
                
                KoSingletonPrefab<UdGameManager>.Instance.Character.DropWeapon(true);
            }

            return false;
        }
        
		public override bool PlayAttackAnimation { get { return false; } }
		
        public override void Activate()
        {
			base.Activate();
            // This disable must be matched by the EnableInput call in DeActivate, or jumping stays
            // locked after the weapon ends.
            KoSingleton<EndlessEngine.EsInputManager>.Instance.DisableInput("swipe_jump");
        }

        public override void DeActivate()
        {
			base.DeActivate();
            KoSingleton<EndlessEngine.EsInputManager>.Instance.EnableInput("swipe_jump");
        }
    }
}
