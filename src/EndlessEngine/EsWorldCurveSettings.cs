/*
 * Copies six serialized values, a bend size and a bias for each of the X, Y and Z axes, onto the
 * Curved World controller returned by CurvedWorld_Controller.get whenever ApplySettings is called.
 */
using UnityEngine;

namespace EndlessEngine
{
    public class EsWorldCurveSettings : MonoBehaviour, EsIRenderSettings
    {
        #region Fields
        /// <summary>
        /// Every bend and bias value defaults to 0 unless set in the inspector.
        /// </summary>
        [SerializeField] private float _xAxisBendSize;
        [SerializeField] private float _xBias;

        [SerializeField] private float _yAxisBendSize;
        [SerializeField] private float _yBias;

        [SerializeField] private float _zAxisBendSize;
        [SerializeField] private float _zBias;
        #endregion
        
        #region Methods
        public void ApplySettings()
        {
             // The controller is looked up on every call instead of being cached, so the values go
             // to whichever controller the library returns at that moment.
             VacuumShaders.CurvedWorld.CurvedWorld_Controller curvedWorldController = VacuumShaders.CurvedWorld.CurvedWorld_Controller.get;
            
                curvedWorldController._V_CW_Bend_X = _xAxisBendSize;
                curvedWorldController._V_CW_Bias_X = _xBias;
                 
                curvedWorldController._V_CW_Bend_Y = _yAxisBendSize;
                curvedWorldController._V_CW_Bias_Y = _yBias;
                 
                curvedWorldController._V_CW_Bend_Z = _zAxisBendSize;
                curvedWorldController._V_CW_Bias_Z = _zBias;
        }
        #endregion
    }
}
