/*
 * Button target that resolves one prototype from the assigned manager at Start, then opens it or
 * closes live entities sharing its ID or category.
 */
using UnityEngine;

namespace Quavarel.UI {
    public class UITabButton : KoBaseMonoBehaviour {
        [SerializeField]
        protected string prototypeID;
        [SerializeField]
        protected UIManager manager;

        protected IUIPrototype prototype;

        protected override void Start() {
            base.Start();

            if (manager != null) {
                prototype = manager.GetPrototype(prototypeID);

                // A failed lookup leaves prototype null, so every later action only logs.
                if (prototype == null) {
                    Debug.LogErrorFormat("[UITabButton] Start: Could not find prototype \"{0}\"", prototypeID);
                }
            }
        }

        public void CloseByID() {
            if (prototype != null && manager != null) {
                manager.DespawnID(prototype.ID);
            }
            else {
                Debug.LogError("[UITabButton] CloseByID: Prototype or UIManager is null");
            }
        }

        public void CloseByCategory() {
            if (prototype != null && manager != null) {
                manager.DespawnCategory(prototype.Category);
            }
            else {
                Debug.LogError("[UITabButton] CloseByCategory: Prototype or UIManager is null");
            }
        }

        /// <summary>
        /// Closing the prototype's whole category first, across all entity types, removes any live
        /// entity of that category before the new one is spawned immediately.
        /// </summary>
        public void Spawn() {
            if (prototype != null && manager != null) {
                CloseByCategory();

                manager.Spawn(prototype);
            }
            else {
                Debug.LogError("[UITabButton] CloseByCategory: Prototype or UIManager is null");
            }
        }
    }
}
