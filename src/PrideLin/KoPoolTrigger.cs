/*
 * Sends the assigned pooled object back to its pool as soon as a trigger enters.
 */
using UnityEngine;

namespace PrideLin
{
    public class KoPoolTrigger : MonoBehaviour
    {
        [SerializeField] private KoPooledObject _pooledObject;

        private void OnTriggerEnter()
        {
            _pooledObject.ReturnToPool();
        }
    }
}
