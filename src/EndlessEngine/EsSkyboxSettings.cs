/*
 * Sets the scene skybox to the serialized material when ApplySettings is called, passing the
 * material to KoAssetBundleLoader.LoadShader before assigning it.
 */
using PrideLin;
using UnityEngine;

namespace EndlessEngine
{
    public class EsSkyboxSettings : MonoBehaviour, EsIRenderSettings
    {
        #region Fields
        [SerializeField]
        private Material _skybox;
        #endregion
        
        #region Methods
        public void ApplySettings()
        {
            KoAssetBundleLoader.LoadShader(_skybox);
            RenderSettings.skybox = _skybox;
        }
        #endregion
    }
}
