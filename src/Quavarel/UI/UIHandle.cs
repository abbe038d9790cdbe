using UnityEngine;

namespace Quavarel.UI {
    /// <summary>
    /// A class omplementing custom yield instruction but also containing the entity as well as important information on the entity
    /// </summary>
    public class UIHandle : CustomYieldInstruction {
        public IUIPrototype prototype { get; internal set; }
        public IUIEntity entity;
        public object instance;
        public bool hasBeenSpawned;
        public bool isAlive;

        public int layerZ;

        /// <summary>
        /// Stamped when the handle is constructed, not when it is spawned.
        /// </summary>
        protected System.DateTime spawnedTime = System.DateTime.Now;

        public System.DateTime SpawnedTime {
            get {
                return spawnedTime;
            }
        }

        /// <summary>
        /// True before spawning, so a coroutine yielding on this handle waits for the spawn and
        /// then for the entity to stop being alive.
        /// </summary>
        public bool IsAliveOrWaiting {
            get {
                return isAlive || !hasBeenSpawned;
            }
        }

        /// <summary>
        /// YieldInstruction interface : The object is alive or yet not spawned
        /// </summary>
        public override bool keepWaiting {
            get {
                return IsAliveOrWaiting;
            }
        }
    }

    /// <summary>
    /// A handle wholding a specific type instead of a generic IUIEntity
    /// </summary>
    public class UITHandle<T> : UIHandle where T : class, IUIEntity {
        public T Entity {
            get {
                // Returns null when the stored entity is not a T.
                return entity as T;
            }
            set {
                entity = value;
            }
        }
    }
}
