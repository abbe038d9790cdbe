/*
 * An Animator state behaviour for the attack state. Entering the state starts the character's
 * attack effects, and leaving it makes the character check its weapon, both through the
 * UdGameManager singleton.
 */
using UnityEngine;

namespace UndeadCityRun {
    public class UdPlayerAttackSM : StateMachineBehaviour {
        public override void OnStateEnter (Animator pAnimator, AnimatorStateInfo pStateInfo, int pLayerIndex) {
            base.OnStateEnter (pAnimator, pStateInfo, pLayerIndex);
            UdGameManager.Instance.Character.BeginAttackFx ();
        }

        public override void OnStateExit (Animator pAnimator, AnimatorStateInfo pStateInfo, int pLayerIndex) {
            base.OnStateExit (pAnimator, pStateInfo, pLayerIndex);
            UdGameManager.Instance.Character.CheckWeapon();
        }
    }
}
