/*
 * Requests one more tile when something enters the trigger, then disables its collider so it fires
 * once.
 */
using UnityEngine;
using PrideLin;

namespace EndlessEngine
{
    public class EsTileSpawnerTrigger : MonoBehaviour
    {
        void OnTriggerEnter(Collider pCollider)
        {
            EsLevelManager.Instance.SpawnTile();
            GetComponent<Collider>().enabled = false;
        }
    }
}
