/*
 * Loads the current character's art prefab, attaches it under a parent transform and hooks it to
 * the player animator controller. Awake calls SpawnCharacterArt, which stores a layer and starts a
 * coroutine. The coroutine waits for a character id, destroys any existing art, picks a prefab
 * folder by settings type and asks the asset loader. The loader's callback instantiates the prefab
 * and parents it. In Zombie mode it also swaps the animator controller. It then initializes the
 * animator controller and puts every renderer on the stored layer. That layer is shared state that
 * the callback reads only when the load finishes.
 */
using System.Collections;
using EndlessEngine;
using PrideLin;
using UnityEngine;

namespace UndeadCityRun
{
    public class UdCharacter : MonoBehaviour
    {
        [KoAssetName("Assets/Prefabs/Characters/", new string[] { ".prefab" })]
        [SerializeField]
        protected string _character;
        [SerializeField]
        protected Transform _characterParent;
        [SerializeField]
        protected UdPlayerAnimatorController _playerAnimatorController;

        protected Transform _characterTransform;
        protected GameObject _characterArtGo;
        #region Atributes
        /// <summary>
        /// Written by SpawnCharacterArt(int) and read when a load completes. If a second spawn
        /// starts before an earlier load returns, the earlier load's art is placed on the newer
        /// layer.
        /// </summary>
        private int _layerOverride;
        #endregion

        #region Properties
        public Transform CharacterTransform { get { return _characterTransform; } }
        public GameObject CharacterGO { get { return _characterArtGo; } }
        #endregion

        #region MonoBehaviour

        protected virtual void Awake()
        {
            SpawnCharacterArt();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Matches the loader's callback signature. It prepares shaders on the loaded asset,
        /// replaces any existing art with a fresh instance and hands that instance to the overload
        /// below.
        /// </summary>
        private void OnCharacterLoaded(GameObject pCharacterGO, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle)
        {
            KoAssetBundleLoader.LoadShaders(pCharacterGO);
            if (_characterArtGo != null)
            {
                Destroy(_characterArtGo);
            }
            _characterArtGo = Instantiate(pCharacterGO);
            OnCharacterLoaded(_characterArtGo);
        }

        /// <summary>
        /// Virtual so subclasses can extend setup. In Zombie mode the controller is swapped and
        /// "Start" is triggered before Init, so _playerAnimatorController is initialized with the
        /// zombie controller in place.
        /// </summary>
        protected virtual void OnCharacterLoaded(GameObject pCharacterGO)
        {
            _characterTransform = pCharacterGO.transform;
            _characterTransform.SetParentAndResetTransform(_characterParent);
            Animator characterAnimator = pCharacterGO.GetComponent<Animator>();
            UdGameManager gameManager = KoSingletonPrefab<UdGameManager>.Instance;
            if (gameManager.GameMode == E_GameMode.Zombie)
            {
                characterAnimator.runtimeAnimatorController = gameManager.ZombieController;
                characterAnimator.SetTrigger("Start");
            }
            _playerAnimatorController.Init(characterAnimator);
            _playerAnimatorController.RegisterStateMachines(characterAnimator);
            SetCharacterLayer(pCharacterGO, _layerOverride);
        }

        /// <summary>
        /// Recurses depth-first, handling children before their parent. Only objects that carry a
        /// Renderer change layer; other objects keep the layer they already had.
        /// </summary>
        private void SetCharacterLayer(GameObject character, int layer)
        {
            for (int i = 0; i < character.transform.childCount; i++)
            {
                SetCharacterLayer(character.transform.GetChild(i).gameObject, layer);
            }
            if(character.GetComponent<Renderer>() != null)
				character.layer = layer;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Default spawn puts the art on the layer named "Player".
        /// </summary>
        public void SpawnCharacterArt()
        {
            SpawnCharacterArt(LayerMask.NameToLayer("Player"));
        }

		/// <summary>
		/// Each call starts a new load. The previous art is destroyed when the new load begins
		/// and when new art is instantiated.
		/// </summary>
		public void SpawnCharacterArt(int layer)
        {
            _layerOverride = layer;
            StartCoroutine(SpawnCharacterArtCoroutine());
        }

        private IEnumerator SpawnCharacterArtCoroutine()
        {
            // Polls once per end of frame until a character id is set. If the id never gets set,
            // the coroutine keeps waiting and nothing is loaded.
            while (string.IsNullOrEmpty(KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId))
            {
                yield return new WaitForEndOfFrame();
            }
            if (_characterArtGo != null)
            {
                Destroy(_characterArtGo);
            }
            _character = KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId;
            string characterPath = string.Empty;

            // The prefab folder depends on the runtime type of the current character settings:
            // progression settings load from CharacterProgressions, anything else from Characters.
            if (KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings is UdCharacterProgressionSettings)
            {
                characterPath = EsUtils.CreatePath("Assets/Prefabs/CharacterProgressions/", _character, ".prefab");
            }
            else
            {
                characterPath = EsUtils.CreatePath("Assets/Prefabs/Characters/", _character, ".prefab");
            }
            
            // The load completes later through OnCharacterLoaded(GameObject, bool, AssetBundle,
            // bool), which destroys any art that has been spawned in the meantime.
            KoSingletonPrefab<KoAssetLoader>.Instance.LoadAsset<GameObject>("characters", characterPath, OnCharacterLoaded);
        }
        #endregion
    }
}
