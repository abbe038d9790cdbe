/*
 * Base for components that take a run of pooled objects, parent them under this transform and lay
 * them out along its forward axis. Start finds the pool by name through the pool manager singleton
 * and, if one is found and _spawnOnStart is set, calls Spawn. Spawn draws _numberOfInstances
 * objects and passes the list to the subclass's abstract Spawn, which places them over index
 * ranges with the protected helper. OnDestroy sends pooled children back to the pool.
 */
namespace EndlessEngine {
    using System;
    using System.Collections.Generic;
    using PrideLin;
    using UnityEngine;
    public abstract class EsSpawnerBase : MonoBehaviour, KoINestedComponent {
        [SerializeField] protected string _poolName;
        protected KoPool _pool;
        protected List<GameObject> _pawns;
        [SerializeField] protected bool _spawnOnStart = true;
        [SerializeField] protected int _numberOfInstances = 1;
        [SerializeField] protected float _step = 2f;
        [SerializeField] protected Vector3 _rotationToAdd = Vector3.zero;
        [SerializeField] protected Vector3 _offset = Vector3.zero;
        protected Action<GameObject> _onSpawnPawn;
        protected abstract void Spawn(List<GameObject> pPawns);
        protected virtual void OnDestroy() {
            if (_pawns != null) {
                // Walks every child that has a KoPooledObject, not only those in _pawns, and does
                // so only after a spawn has set _pawns.
                foreach (Transform child in transform) {
                    KoPooledObject childPooledObject = child.GetComponent<KoPooledObject>();
                    if (childPooledObject != null)
                        childPooledObject.ReturnToPool();
                }
            }
        }
        protected virtual void Start() {
            _pool = KoSingleton<EsPoolManager>.Instance[_poolName];
            if (_pool == null) {
                return;
            }
            if (_spawnOnStart) {
                Spawn();
            }
        }
        #region INTERFACE
        public int NumberOfInstances { get { return _numberOfInstances; } }
        public Vector3 Offset { get { return _offset; } }
        public string PoolName { get { return _poolName; } set { _poolName = value; } }
        public Action<GameObject> OnSpawnPawn { 
            get { return _onSpawnPawn; } 
            set { _onSpawnPawn = value; } 
        }
        public virtual void Spawn() {
            _pawns = _pool.SpawnMultiple(_numberOfInstances, transform, false);
            Spawn(_pawns);
        }
        protected void Spawn(List<GameObject> pPawns, Vector3 pPosition, int pFrom, int pTo) {
            // The offset is converted with InverseTransformVector before it is added to the world
            // position.
            pPosition += transform.InverseTransformVector(_offset);
            Vector3 o = transform.eulerAngles;
            Vector3 z = transform.forward;
            for (int i = pFrom; i < pTo; i++) {
                GameObject p = pPawns[i];
                Transform t = p.transform;
                // The index is absolute, not relative to pFrom: with _step 2, pawn 3 sits 6 units
                // ahead, even in a range that starts at 3.
                t.position = pPosition + (float) i * z * _step;
                // Rotation builds up per index, so pawn 2 gets twice _rotationToAdd.
                t.eulerAngles = o + (float) i * _rotationToAdd;
                if (_onSpawnPawn != null) {
                    _onSpawnPawn(p);
                }
            }
        }
        protected void DrawGizmos(Vector3 pPosition, int pFrom, int pTo, float pRadius) {
            // Shows the same positions as Spawn, raised half a unit.
            pPosition += Vector3.up * 0.5f + transform.InverseTransformVector(_offset);
            Vector3 z = transform.forward;
            for (int i = pFrom; i < pTo; i++) {
                Gizmos.DrawSphere(pPosition + (float) i * z * _step, pRadius);
            }
        }
        /// <summary>
        /// Copies only the serialized settings; the pool, the pawns and the callback stay as they
        /// are, and a component that is not an EsSpawnerBase is ignored.
        /// </summary>
        public virtual void CopyValues(KoINestedComponent pOriginal) {
            EsSpawnerBase original = pOriginal as EsSpawnerBase;
            if (original == null) {
                return;
            }
            _spawnOnStart = original._spawnOnStart;
            _poolName = original._poolName;
            _numberOfInstances = original._numberOfInstances;
            _step = original._step;
            _rotationToAdd = original._rotationToAdd;
            _offset = original._offset;
        }
        #endregion
    }
}
