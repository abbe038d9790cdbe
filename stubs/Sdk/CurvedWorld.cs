// Stand-in for the Curved World shader controller: keeps the bend and bias values; nothing is bent here, so points map to themselves.
using UnityEngine;

namespace VacuumShaders.CurvedWorld
{
    public class CurvedWorld_Controller : MonoBehaviour
    {
        public Transform pivotPoint;
        public float _V_CW_Bend_X;
        public float _V_CW_Bend_Y;
        public float _V_CW_Bend_Z;
        public float _V_CW_Bias_X;
        public float _V_CW_Bias_Y;
        public float _V_CW_Bias_Z;

        /// <summary>
        /// The controller in the scene; null when there is none.
        /// </summary>
        public static CurvedWorld_Controller get { get; private set; }

        private void Awake()
        {
            get = this;
        }

        private void OnDestroy()
        {
            if (get == this)
            {
                get = null;
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return point;
        }
    }
}
