/*
 * Wraps the base animator controller with shoot and death triggers, hashed once with StringToHash
 * so calls pass ints instead of strings.
 */
using UnityEngine;
using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
    public class UdShooterAnimator : KoAnimatorController
    {
        public static readonly int TRIGGER_SHOOT = Animator.StringToHash("Shoot");
        public static readonly int TRIGGER_DEATH = Animator.StringToHash("Death");

        //---

        //-----------------

        public void Shoot()
        {
            SetTrigger(TRIGGER_SHOOT);
        }

        public void Die()
        {
            SetTrigger(TRIGGER_DEATH);
        }
    }
}
