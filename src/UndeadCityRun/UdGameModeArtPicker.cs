/*
 * Creates this object's art when asked. InstantiateArt clones the zombie prefab in Zombie game
 * mode and the human prefab otherwise, parents the clone to this transform with zero local
 * position and identity rotation, and passes it to OnArtCreated if a handler is set.
 */
using EndlessEngine;
using PrideLin;
using UnityEngine;

namespace UndeadCityRun
{
   public class UdGameModeArtPicker : MonoBehaviour, EsIArtCreator
   {
        [SerializeField]
        private GameObject _humanArt;
        [SerializeField]
        private GameObject _zombieArt;
        public int ArtCount
        {
            get { return 1; }
        }
        public System.Action<GameObject> OnArtCreated { get; set; }
        public void InstantiateArt()
        {
            var e = Instantiate(KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Zombie ? _zombieArt : _humanArt);

            var t = e.transform;
            t.SetParent(transform);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;

            if(OnArtCreated != null)
            {
                OnArtCreated(e);
            }
        }
    }
}
