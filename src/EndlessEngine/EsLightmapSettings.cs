/*
 * Replaces the scene's lightmaps, lightmap mode and light probes with serialized values when
 * ApplySettings is called, so baked lighting held on this component can be swapped in at runtime.
 */
using UnityEngine;

namespace EndlessEngine
{
    public class EsLightmapSettings : MonoBehaviour, EsIRenderSettings
    {
        #region Fields
        [SerializeField]
        private LightmapData[] _lightMaps;
        [SerializeField]
        private LightProbes _lightProbes;
        [SerializeField]
        private LightmapsMode _lightmapsMode = LightmapsMode.SeparateDirectional;
        #endregion
        
        #region Methods
        public void ApplySettings()
        {
            LightmapSettings.lightmaps = _lightMaps;
            LightmapSettings.lightmapsMode = _lightmapsMode;
            LightmapSettings.lightProbes = _lightProbes;
        }
        #endregion
    }
}
