/*
 * A zombie that never rotates. On Init it turns its pole pivot 180 degrees about the up axis when
 * its spline index is negative, and it clears the throw-away flag.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
    public class UdHangZombie : UdZombie {
        [SerializeField]
        private Transform _polePivot;

        public override bool RotateOnStart => false;
        public override bool Rotate => false;
        public override void Init(int pSplineIndex, E_ZombieType pZombieType, int pHealth)
        {
            base.Init(pSplineIndex, pZombieType, pHealth);

            if(pSplineIndex < 0){
                _polePivot.localEulerAngles = Vector3.up * 180f;
            }else{
                _polePivot.localEulerAngles = Vector3.zero;
            }

            _throwAway = false;
        }
    }
}
