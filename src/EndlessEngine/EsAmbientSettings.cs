/*
 * Copies three serialized ambient values, the mode, color and intensity, into Unity's global
 * RenderSettings when ApplySettings is called. Nothing is applied on enable or load, so whoever
 * calls it through EsIRenderSettings decides when the scene's ambient light changes.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace EndlessEngine
{
    public class EsAmbientSettings : MonoBehaviour, EsIRenderSettings
    {
        #region Fields
        [SerializeField]
        private AmbientMode _ambientMode = AmbientMode.Flat;
        [SerializeField]
        private Color _ambientColor = Color.white;
        [SerializeField, Range(0f, 1f)]
        private float _ambientIntensity = 1f;
        #endregion
        
        #region Methods
        public void ApplySettings()
        {
            RenderSettings.ambientMode = _ambientMode;
            RenderSettings.ambientLight = _ambientColor;
            
            RenderSettings.ambientIntensity = _ambientIntensity;
        }
        #endregion
    }
}
