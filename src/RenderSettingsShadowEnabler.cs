/*
 * At Start, if the sun has a Light and shadows are judged unsupported, turns its shadows off,
 * restores the platform's default frame rate and drops to quality level 0.
 */
using UnityEngine;

public class RenderSettingsShadowEnabler : MonoBehaviour
{
    public RenderSettingsShadowEnabler()
    {
    }

    private void Start()
    {
        if (PrideLin.KoSingletonPrefab<UndeadCityRun.UdGameManager>.Instance.Sun.GetComponent<Light>() && !DeviceSupportsRealTimeShadows())
        {
            PrideLin.KoSingletonPrefab<UndeadCityRun.UdGameManager>.Instance.Sun.GetComponent<Light>().shadows = LightShadows.None;
            Application.targetFrameRate = -1;
            QualitySettings.SetQualityLevel(0);
        }
    }


    /// <summary>
    /// Returns false in every case, so Start applies the low settings whenever the sun has a Light.
    /// </summary>
    public static bool DeviceSupportsRealTimeShadows()
    {
        return false;
    }

}
