/*
 * Writes the serialized fog switch, color, mode, density and start and end distances into Unity's
 * global RenderSettings when ApplySettings is called.
 */
using UnityEngine;

namespace EndlessEngine
{
    public class EsFogSettings : MonoBehaviour, EsIRenderSettings
    {
        #region Fields
        [SerializeField]
        private float _fogStartDistance;
        [SerializeField]
        private bool _fog = true;
        [SerializeField]
        private Color _fogColor = Color.white;
        [SerializeField]
        private FogMode _fogMode = FogMode.Linear;
        [SerializeField]
        private float _fogDensity = 0.01f;
        [SerializeField]
        private float _fogEndDistance = 100f;
        #endregion
        
        #region Methods
        public void ApplySettings()
        {
            RenderSettings.fog = _fog;
            RenderSettings.fogColor = _fogColor;
            RenderSettings.fogMode = _fogMode;
            
            // All three values are written whatever the mode. Unity reads density only in the
            // exponential modes and the start and end distances only in Linear, so the others are
            // stored without visible effect.
            RenderSettings.fogDensity = _fogDensity;
            RenderSettings.fogStartDistance = _fogStartDistance;
            RenderSettings.fogEndDistance = _fogEndDistance;
        }
        #endregion
    }
}
