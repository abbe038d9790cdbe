/*
 * Returns every pooled object under this world, inactive ones included, to its pool.
 */
using UnityEngine;
using PrideLin;

namespace EndlessEngine
{
    public class EsWorld : MonoBehaviour
    {
        public void CleanWorld()
        {
            KoPooledObject[] pooledObjects = GetComponentsInChildren<KoPooledObject>(true);
            foreach (KoPooledObject iPooledGO in pooledObjects)
            {
                iPooledGO.ReturnToPool();
            }
        }
    }
}
