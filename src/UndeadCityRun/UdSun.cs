/*
 * When render settings are applied, clones the assigned sun prefab and stores the clone as the
 * game manager's Sun.
 */
using System;
using EndlessEngine;
using PrideLin;
using UnityEngine;
using Random = UnityEngine.Random;

namespace UndeadCityRun
{
    public class UdSun : MonoBehaviour, EsIRenderSettings
    {
        [SerializeField]
        private GameObject _sun;

        public void ApplySettings()
        {
            KoSingletonPrefab<UdGameManager>.Instance.Sun = Instantiate(_sun);
        }
    }
}
