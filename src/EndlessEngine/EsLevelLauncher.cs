/*
 * Passes its inspector settings to the level manager's InitLevel on Start, then destroys its own
 * GameObject so the launch happens once.
 */
using UnityEngine;
using PrideLin;

namespace EndlessEngine
{
	public class EsLevelLauncher : MonoBehaviour
	{
		[Range(0.0f, 2.0f)]
		[SerializeField]
		int _startDifficulty;
		[SerializeField]
        protected GameObject _playerPrefab;

		[SerializeField]
		protected EsLevelData _levelData;

		[SerializeField]
		bool _autoStartevel = true;

		void Start()
		{
			KoSingletonComponent<EsLevelManager>.Instance.InitLevel(_playerPrefab, _levelData, _autoStartevel, _startDifficulty);
			Destroy(gameObject);
		}
	}
}
