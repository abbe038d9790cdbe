/*
 * Places one special human when it starts. It takes a meat object from the spawner manager and
 * initialises it at this transform with the global speed factor and this spawner's own sight and
 * stationary values.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
	public class UdSpecialHumanMeatSpawner : UnityEngine.MonoBehaviour, PrideLin.KoINestedComponent
	{
        [SerializeField]
        private float _sight = 0;

        [SerializeField]
        private bool _stationary = false;

     	//-----------------
 

        //-----------------
 
        //-----------------

	 	public void CopyValues(KoINestedComponent pOriginal)
		{
			UdSpecialHumanMeatSpawner original = pOriginal as UdSpecialHumanMeatSpawner;

            // Both _sight and _stationary are copied from the original.
            _sight = original._sight;
            _stationary = original._stationary;
		}

        void Start()
        {
            // The manager's Awake must already have run, since SpawnMeat uses the playlist built
            // there.
            UdHumanMeat humanMeat = UdHumanMeatSpawnerManager.Instance.SpawnMeat();

            UdHumanMeatSettings settings = KoSingletonPrefab<UdGameManager>.Instance.Settings.HumanMeatSettings;

            humanMeat.Init(this.transform, settings.SpeedFactor, _sight, _stationary);
        }
    
    }
}
