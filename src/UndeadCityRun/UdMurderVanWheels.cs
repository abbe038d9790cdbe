/*
 * Holds the van's front left and front right wheel transforms, assigned in the Inspector, and
 * exposes them through read-only properties.
 */
using UnityEngine;

namespace UndeadCityRun {
    public class UdMurderVanWheels : MonoBehaviour {

        [SerializeField]
        private Transform _frontLeftWheel;
        [SerializeField]
        private Transform _frontRightWheel;

        public UdMurderVanWheels() {

        }

        public Transform FrontLeftWheel {
            get {return _frontLeftWheel;}
        }
        
        public Transform FrontRightWheel {
            get {return _frontRightWheel;}
        }
    }
}
